/*
 * TEA variant, cipher-mode and padding-mode choices; in TeaCipherModes, cm8CFB is pinned to 7, so
 * no member has the value 6.
 */
using nsoftware.IPWorksEncrypt;

namespace nsoftware.IPWorksEncrypt {
	public enum TeaAlgorithms {
		taXXTEA,
		taXTEA,
		taTEA
	}

	public enum TeaCipherModes {
		cmCBC,
		cmECB,
		cmOFB,
		cmCFB,
		cmCTS,
		cm8OFB,
		cm8CFB = 7
	}

	public enum TeaPaddingModes {
		pmPKCS7,
		pmZeros,
		pmNone,
		pmANSIX923,
		pmISO10126
	}
}
