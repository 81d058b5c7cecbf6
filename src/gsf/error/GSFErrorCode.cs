/*
 * Failure codes that GsfCrypto writes on error; success never resets them to None.
 */
namespace marble.gsf.error
{
	public enum GSFErrorCode
	{
		None,
		CipherKeyNotFound,
		HMACKeyNotFound,
		InvalidHMAC,
	}
}
