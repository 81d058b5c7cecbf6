/*
 * Lays out the HMAC input: the ID as four little-endian bytes, then the body; a null body throws.
 */
using System.Buffers.Binary;

namespace marble.gsf.protocol
{
	public class GSFProtocolSerializer
	{
		public byte[] Serialize(GSFMessage message)
		{
			byte[] ret = new byte[4 + message.body_.Length];
			BinaryPrimitives.WriteInt32LittleEndian(ret, message.messageID_);
			message.body_.CopyTo(ret, 4);
			return ret;
		}
	}
}
