/*
 * Maps each HMAC type to its key, with one key per type.
 */
using System.Collections.Generic;

using marble.gsf.constant;

namespace marble.gsf.util
{
	public class HMACInfoList : Dictionary<HMACType, byte[]>
	{
	}
}
