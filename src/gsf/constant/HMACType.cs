/*
 * Selects the HMAC; None makes GsfCrypto skip signing and checking.
 */
namespace marble.gsf.constant
{
	public enum HMACType
	{
		None,
		SHA256,
	}
}
