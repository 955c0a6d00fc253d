/*
 * Padding choices for RC2, numbered 0 to 4 in the order declared.
 */
using nsoftware.@async.IPWorksEncrypt;

namespace nsoftware.@async.IPWorksEncrypt {

	public enum Rc2PaddingModes {
		pmPKCS7,
		pmZeros,
		pmNone,
		pmANSIX923,
		pmISO10126
	}
}
