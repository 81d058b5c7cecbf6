/*
 * Encrypts bodies with an RC4 keystream and signs or checks them with HMAC-SHA256, finding each
 * key by type in the given list. The HMAC input is the output of GSFProtocolSerializer, so it
 * covers the message ID as well as the body. Failures return false and set errorCode; success
 * leaves errorCode as it was.
 */
using System.Security.Cryptography;

using marble.gsf.protocol;
using marble.gsf.error;
using marble.gsf.constant;
using marble.gsf.util;

namespace marble.crypto
{
	public class GsfCrypto
	{
		public static bool EncryptGSFMessage(CipherType cipherType, CipherKeyList cipherKeyList, ref GSFMessage message, ref GSFErrorCode errorCode)
		{
			if(cipherType == CipherType.None)
			{
				return true;
			}
			// Any non-None type uses RC4 with the key stored under that type; a null list or a
			// missing entry returns before the body is touched.
			if(cipherKeyList == null || cipherKeyList.TryGetValue(cipherType, out byte[] key) == false)
			{
				errorCode = GSFErrorCode.CipherKeyNotFound;
				return false;
			}
			message.body_ = RC4.XORKeyStream(key, message.body_);
			return true;
		}

		public static bool DecryptGSFMessage(CipherType cipherType, CipherKeyList cipherKeyList, ref GSFMessage message, ref GSFErrorCode errorCode)
		{
			// XOR with the same keystream undoes itself, so decryption repeats encryption.
			return EncryptGSFMessage(cipherType, cipherKeyList, ref message, ref errorCode);
		}

		public static bool SetGSFMessageHMAC(HMACType hmacType, HMACInfoList hmacInfoList, ref GSFMessage message, ref GSFProtocolSerializer serializer, ref GSFErrorCode errorCode)
		{
			if(hmacType == HMACType.None)
			{
				return true;
			}
			return ComputeHMAC(hmacType, hmacInfoList, message, serializer, ref message.hmac_, ref errorCode);
		}

		public static bool VerifyGSFMessageHMAC(HMACType hmacType, HMACInfoList hmacInfoList, ref GSFMessage message, ref GSFProtocolSerializer serializer, ref GSFErrorCode errorCode)
		{
			if(hmacType == HMACType.None)
			{
				return true;
			}
			byte[] hmac = null;
			if(ComputeHMAC(hmacType, hmacInfoList, message, serializer, ref hmac, ref errorCode) == false)
			{
				return false;
			}
			// FixedTimeEquals also returns false when the lengths differ.
			if(message.hmac_ == null || CryptographicOperations.FixedTimeEquals(hmac, message.hmac_) == false)
			{
				errorCode = GSFErrorCode.InvalidHMAC;
				return false;
			}
			return true;
		}

		private static bool ComputeHMAC(HMACType hmacType, HMACInfoList hmacInfoList, GSFMessage message, GSFProtocolSerializer serializer, ref byte[] hmac, ref GSFErrorCode errorCode)
		{
			if(hmacInfoList == null || hmacInfoList.TryGetValue(hmacType, out byte[] key) == false)
			{
				errorCode = GSFErrorCode.HMACKeyNotFound;
				return false;
			}
			// For ID 7 and body B, the hashed bytes are 07 00 00 00 followed by B.
			hmac = HMACSHA256.HashData(key, serializer.Serialize(message));
			return true;
		}
	}
}
