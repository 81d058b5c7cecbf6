/*
 * Reassembles complete messages from receive-buffer chunks and runs the crypto steps on each
 * message. CombineMessage fills a fixed-size header, reads the body length from it, then fills the
 * body. The partial message is kept in notCompletedMessage between calls, so one message may span
 * any number of chunks. SerializeGSFMessage encrypts and then sets the HMAC; DeserializeGSFMessage
 * verifies the HMAC and then decrypts. Both read the static key and HMAC lists, so
 * SetCipherKeyList and SetHMACInfoList are called first.
 */
using System;
using System.Collections.Generic;

using marble.gsf.protocol;
using marble.gsf.error;
using marble.gsf.constant;
using marble.gsf.util;
using marble.crypto;


namespace marble.gsf
{
	public class GSFSerializer
	{
        /// <summary>
        /// Static, so one key list is shared by every caller and read by both serialize and
        /// deserialize.
        /// </summary>
        private static CipherKeyList cipherKeyList_;
        private static HMACInfoList hmacInfoList_;


        /*
		 * メッセージのバイト列を結合して完全なメッセージを組み立てる
		 */
		public static bool CombineMessage(byte[] receiveBuffer, int bytesTransferred, ref List<MessageBuffer> combinedMessages, ref MessageBuffer notCompletedMessage)
		{
			int recvBytesCount = bytesTransferred;
			int readPos = 0;

			// Each pass does one of three things: starts a message, advances its header, or
			// advances its body. This repeats until the chunk is used up.
			while(recvBytesCount > 0)
			{
                if (notCompletedMessage == null)
                {
                    notCompletedMessage = new MessageBuffer();
                }
                else if (!notCompletedMessage.IsValidHeader())
				{
					int remainHeaderLength = notCompletedMessage.header_.Length - notCompletedMessage.headerWritePos_;
					// Too few bytes to finish the header. For example, if 3 header bytes remain
					// and 2 arrive, both are stored and the method returns to wait for the next
					// chunk.
					if(recvBytesCount < remainHeaderLength)
					{
						Array.Copy(receiveBuffer, readPos, notCompletedMessage.header_, notCompletedMessage.headerWritePos_, recvBytesCount);
						notCompletedMessage.headerWritePos_ += recvBytesCount;
						readPos += recvBytesCount;
						recvBytesCount -= recvBytesCount;
						return true;
					} 
					else
					{
						Array.Copy(receiveBuffer, readPos, notCompletedMessage.header_, notCompletedMessage.headerWritePos_, remainHeaderLength);
						notCompletedMessage.headerWritePos_ += remainHeaderLength;
						readPos += remainHeaderLength;
						recvBytesCount -= remainHeaderLength;
					}
				} 
				else
				{
					int bodyLength = 0;
					// If the length cannot be read, the method returns false and leaves the
					// partial message in place.
					if(notCompletedMessage.GetLength(ref bodyLength) == false)
					{
						return false;
					}
					
					if(notCompletedMessage.body_ == null)
					{
						notCompletedMessage.body_ = new Byte[bodyLength];
						notCompletedMessage.bodyWritePos_ = 0;
					}
					
					int remainBodyLength = notCompletedMessage.body_.Length - notCompletedMessage.bodyWritePos_;
					if(recvBytesCount < remainBodyLength)
					{
						Array.Copy(receiveBuffer, readPos, notCompletedMessage.body_, notCompletedMessage.bodyWritePos_, recvBytesCount);
						notCompletedMessage.bodyWritePos_ += recvBytesCount;
						readPos += recvBytesCount;
						recvBytesCount -= recvBytesCount;
						return true;
					}
					else
					{
						Array.Copy(receiveBuffer, readPos, notCompletedMessage.body_, notCompletedMessage.bodyWritePos_, remainBodyLength);
						notCompletedMessage.bodyWritePos_ += remainBodyLength;
						readPos += remainBodyLength;
						recvBytesCount -= remainBodyLength;
						// Finished messages go to the output. Clearing the holder makes the next
						// pass start a fresh message from any leftover bytes.
						combinedMessages.Add(notCompletedMessage);
						notCompletedMessage = null;
					}
				}
			}
			return true;
		}
        public static bool SerializeGSFMessage(CipherType cipherType, HMACType hmacType, ref GSFMessage message, ref GSFErrorCode errorCode)
        {
            if (GsfCrypto.EncryptGSFMessage(cipherType, cipherKeyList_, ref message, ref errorCode) == false)
            {
                return false;
            }

            // GSFプロトコルのシリアライザを生成
            GSFProtocolSerializer serializer = new GSFProtocolSerializer();

            if (GsfCrypto.SetGSFMessageHMAC(hmacType, hmacInfoList_, ref message, ref serializer, ref errorCode) == false)
            {
                return false;
            }

            return true;
        }
        public static bool DeserializeGSFMessage(CipherType cipherType, HMACType hmacType, ref GSFMessage message, ref GSFErrorCode errorCode)
        {
            // GSFプロトコルのシリアライザを生成
            GSFProtocolSerializer serializer = new GSFProtocolSerializer();

            // Verification comes first, and any failure returns before decryption, with errorCode
            // passed through.
            if (GsfCrypto.VerifyGSFMessageHMAC(hmacType, hmacInfoList_, ref message, ref serializer, ref errorCode) == false)
            {
                return false;
            }

			if(GsfCrypto.DecryptGSFMessage(cipherType, cipherKeyList_, ref message, ref errorCode) == false)
			{
				return false;
			}
			
			return true;
        }

        /// <summary>
        /// Replaces the shared list for all later calls.
        /// </summary>
        public static void SetCipherKeyList(CipherKeyList cipherKeyList)
        {
            cipherKeyList_ = cipherKeyList;
        }

        public static void SetHMACInfoList(HMACInfoList hmacInfoList)
        {
            hmacInfoList_ = hmacInfoList;
        }
	}
}
