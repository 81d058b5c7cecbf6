/*
 * Tracks the filling of a four-byte length header and a body; GetLength reads native byte order
 * and rejects negative lengths.
 */
using System;

namespace marble.gsf.protocol
{
	public class MessageBuffer
	{
		public byte[] header_ = new byte[4];
		public int headerWritePos_;
		public byte[] body_;
		public int bodyWritePos_;

		public bool IsValidHeader()
		{
			return headerWritePos_ == header_.Length;
		}

		public bool GetLength(ref int length)
		{
			length = BitConverter.ToInt32(header_, 0);
			return length >= 0;
		}
	}
}
