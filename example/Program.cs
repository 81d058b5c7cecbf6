/*
 * Round-trips each argument after the first two, which supply the RC4 and HMAC keys: it serializes
 * the argument, frames the body behind a length prefix, feeds the frame back one byte at a time,
 * then deserializes and prints it.
 */
using System;
using System.Collections.Generic;
using System.Text;

using marble.gsf;
using marble.gsf.protocol;
using marble.gsf.error;
using marble.gsf.constant;
using marble.gsf.util;

public class Program
{
	public static void Main(string[] args)
	{
		// With fewer than two arguments, args[0] or args[1] throws IndexOutOfRangeException.
		GSFSerializer.SetCipherKeyList(new CipherKeyList { { CipherType.RC4, Encoding.UTF8.GetBytes(args[0]) } });
		GSFSerializer.SetHMACInfoList(new HMACInfoList { { HMACType.SHA256, Encoding.UTF8.GetBytes(args[1]) } });

		for(int i = 2; i < args.Length; i++)
		{
			GSFErrorCode errorCode = GSFErrorCode.None;
			GSFMessage message = new GSFMessage { messageID_ = i, body_ = Encoding.UTF8.GetBytes(args[i]) };
			GSFSerializer.SerializeGSFMessage(CipherType.RC4, HMACType.SHA256, ref message, ref errorCode);
			Console.WriteLine("sent {0}: body {1} hmac {2}", message.messageID_, Convert.ToHexString(message.body_), Convert.ToHexString(message.hmac_));

			byte[] frame = new byte[4 + message.body_.Length];
			// BitConverter writes native byte order, which matches what MessageBuffer.GetLength
			// reads.
			BitConverter.GetBytes(message.body_.Length).CopyTo(frame, 0);
			message.body_.CopyTo(frame, 4);
			List<MessageBuffer> combinedMessages = new List<MessageBuffer>();
			MessageBuffer notCompletedMessage = null;
			for(int pos = 0; pos < frame.Length; pos++)
			{
				GSFSerializer.CombineMessage(new byte[] { frame[pos] }, 1, ref combinedMessages, ref notCompletedMessage);
			}

			// Only the body travels in the frame; messageID_ and hmac_ stay on the same object for
			// the HMAC check.
			message.body_ = combinedMessages[0].body_;
			GSFSerializer.DeserializeGSFMessage(CipherType.RC4, HMACType.SHA256, ref message, ref errorCode);
			Console.WriteLine("received {0}: {1} ({2})", message.messageID_, Encoding.UTF8.GetString(message.body_), errorCode);
		}
	}
}
