/*
 * RC2 cipher-mode and padding-mode choices; cm8CFB is pinned to 7, so no cipher mode has the value
 * 6.
 */
using nsoftware.IPWorksEncrypt;

namespace nsoftware.IPWorksEncrypt {
	public enum Rc2CipherModes {
		cmCBC,
		cmECB,
		cmOFB,
		cmCFB,
		cmCTS,
		cm8OFB,
		cm8CFB = 7
	}

	public enum Rc2PaddingModes {
		pmPKCS7,
		pmZeros,
		pmNone,
		pmANSIX923,
		pmISO10126
	}
}
