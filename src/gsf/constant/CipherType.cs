/*
 * Selects the body cipher; None makes GsfCrypto skip encryption.
 */
namespace marble.gsf.constant
{
	public enum CipherType
	{
		None,
		RC4,
	}
}
