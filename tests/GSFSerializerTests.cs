/*
 * Tests reassembly and the serialize-deserialize round trip against the static key lists of
 * GSFSerializer. ChangedMessageOrMissingKeyFails empties those lists, so Serialized reinstalls
 * keys {1} and {2} before each use.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Xunit;

using marble.crypto;
using marble.gsf;
using marble.gsf.protocol;
using marble.gsf.error;
using marble.gsf.constant;
using marble.gsf.util;

public class GSFSerializerTests
{
	static GSFMessage Serialized(string text, ref GSFErrorCode errorCode)
	{
		GSFSerializer.SetCipherKeyList(new CipherKeyList { { CipherType.RC4, new byte[] { 1 } } });
		GSFSerializer.SetHMACInfoList(new HMACInfoList { { HMACType.SHA256, new byte[] { 2 } } });
		GSFMessage message = new GSFMessage { messageID_ = 7, body_ = Encoding.UTF8.GetBytes(text) };
		Assert.True(GSFSerializer.SerializeGSFMessage(CipherType.RC4, HMACType.SHA256, ref message, ref errorCode));
		return message;
	}

	[Fact]
	public void RC4GivesPublishedVector()
	{
		byte[] ret = RC4.XORKeyStream(Encoding.ASCII.GetBytes("Key"), Encoding.ASCII.GetBytes("Plaintext"));
		Assert.Equal("BBF316E8D940AF0AD3", Convert.ToHexString(ret));
	}

	[Fact]
	public void CombineMessageJoinsChunks()
	{
		// Two frames back to back: prefix 3,0,0,0 then body 10,11,12, followed by prefix 1,0,0,0
		// then body 20.
		byte[] data = { 3, 0, 0, 0, 10, 11, 12, 1, 0, 0, 0, 20 };
		List<MessageBuffer> combinedMessages = new List<MessageBuffer>();
		MessageBuffer notCompletedMessage = null;
		// Three-byte chunks cut across frames as 3,0,0 | 0,10,11 | 12,1,0 | 0,0,20, so headers and
		// bodies both span calls and the second header starts mid-chunk.
		for(int pos = 0; pos < data.Length; pos += 3)
		{
			byte[] chunk = data[pos..(pos + 3)];
			Assert.True(GSFSerializer.CombineMessage(chunk, chunk.Length, ref combinedMessages, ref notCompletedMessage));
		}
		Assert.Equal(2, combinedMessages.Count);
		Assert.Equal(new byte[] { 10, 11, 12 }, combinedMessages[0].body_);
		Assert.Equal(new byte[] { 20 }, combinedMessages[1].body_);
		Assert.Null(notCompletedMessage);

		// FF FF FF FF reads as -1, which GetLength rejects.
		byte[] negative = { 0xFF, 0xFF, 0xFF, 0xFF, 1 };
		Assert.False(GSFSerializer.CombineMessage(negative, negative.Length, ref combinedMessages, ref notCompletedMessage));
	}

	[Fact]
	public void SerializeThenDeserializeGivesBodyBack()
	{
		GSFErrorCode errorCode = GSFErrorCode.None;
		GSFMessage message = Serialized("hello", ref errorCode);
		// Deserializing the same object uses the ciphertext body and the hmac_ that serialization
		// set.
		Assert.NotEqual(Encoding.UTF8.GetBytes("hello"), message.body_);
		Assert.True(GSFSerializer.DeserializeGSFMessage(CipherType.RC4, HMACType.SHA256, ref message, ref errorCode));
		Assert.Equal("hello", Encoding.UTF8.GetString(message.body_));
	}

	[Fact]
	public void ChangedMessageOrMissingKeyFails()
	{
		GSFErrorCode errorCode = GSFErrorCode.None;
		GSFMessage message = Serialized("hello", ref errorCode);
		// One flipped body bit changes the HMAC input.
		message.body_[0] ^= 1;
		Assert.False(GSFSerializer.DeserializeGSFMessage(CipherType.RC4, HMACType.SHA256, ref message, ref errorCode));
		Assert.Equal(GSFErrorCode.InvalidHMAC, errorCode);

		message = Serialized("hello", ref errorCode);
		// The ID is hashed too, so 8 instead of 7 fails even though the body is intact.
		message.messageID_ = 8;
		// Serialized left InvalidHMAC in errorCode; clearing it makes the assertion reflect this
		// call alone.
		errorCode = GSFErrorCode.None;
		Assert.False(GSFSerializer.DeserializeGSFMessage(CipherType.RC4, HMACType.SHA256, ref message, ref errorCode));
		Assert.Equal(GSFErrorCode.InvalidHMAC, errorCode);

		// An empty list misses the lookup just as a null list would, which gives
		// CipherKeyNotFound.
		GSFSerializer.SetCipherKeyList(new CipherKeyList());
		Assert.False(GSFSerializer.SerializeGSFMessage(CipherType.RC4, HMACType.None, ref message, ref errorCode));
		Assert.Equal(GSFErrorCode.CipherKeyNotFound, errorCode);

		// CipherType.None needs no cipher key, so the null HMAC list is what fails.
		GSFSerializer.SetHMACInfoList(null);
		Assert.False(GSFSerializer.DeserializeGSFMessage(CipherType.None, HMACType.SHA256, ref message, ref errorCode));
		Assert.Equal(GSFErrorCode.HMACKeyNotFound, errorCode);
	}
}
