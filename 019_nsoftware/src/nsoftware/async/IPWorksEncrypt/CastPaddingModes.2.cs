/*
 * Padding choices for CAST, numbered 0 to 4 in the order declared.
 */
using nsoftware.@async.IPWorksEncrypt;

namespace nsoftware.@async.IPWorksEncrypt {

	public enum CastPaddingModes {
		pmPKCS7,
		pmZeros,
		pmNone,
		pmANSIX923,
		pmISO10126
	}
}
