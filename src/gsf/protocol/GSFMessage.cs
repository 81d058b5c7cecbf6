/*
 * Encryption replaces body_ in place; hmac_ holds the HMAC-SHA256 tag.
 */
namespace marble.gsf.protocol
{
	public class GSFMessage
	{
		public int messageID_;
		public byte[] body_;
		public byte[] hmac_;
	}
}
