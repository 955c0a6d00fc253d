/*
 * Padding choices for DES, numbered 0 to 4 in the order declared.
 */
using nsoftware.@async.IPWorksEncrypt;

namespace nsoftware.@async.IPWorksEncrypt {

	public enum DesPaddingModes {
		pmPKCS7,
		pmZeros,
		pmNone,
		pmANSIX923,
		pmISO10126
	}
}
