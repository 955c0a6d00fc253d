/*
 * AES cipher modes numbered 0 to 9 in the order declared, so acm8CFB gets 7 without an explicit
 * value.
 */
using nsoftware.@async.IPWorksEncrypt;

namespace nsoftware.@async.IPWorksEncrypt {

	public enum AesCipherModes {
		acmCBC,
		acmECB,
		acmOFB,
		acmCFB,
		acmCTS,
		acm8OFB,
		acmGCM,
		acm8CFB,
		acmCTR,
		acmXTS
	}
}
