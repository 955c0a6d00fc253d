/*
 * Padding choices for AES, numbered 0 to 4 in the order declared.
 */
using nsoftware.@async.IPWorksEncrypt;

namespace nsoftware.@async.IPWorksEncrypt {

	public enum AesPaddingModes {
		pmPKCS7,
		pmZeros,
		pmNone,
		pmANSIX923,
		pmISO10126
	}
}
