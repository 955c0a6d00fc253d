/*
 * CAST cipher modes; cm8CFB is pinned to 7, so no member has the value 6.
 */
using nsoftware.@async.IPWorksEncrypt;

namespace nsoftware.@async.IPWorksEncrypt {

	public enum CastCipherModes {
		cmCBC,
		cmECB,
		cmOFB,
		cmCFB,
		cmCTS,
		cm8OFB,
		cm8CFB = 7
	}
}
