/*
 * Thirteen symmetric algorithms that can be chosen for Ezcrypt, numbered 0 to 12 in the order
 * declared.
 */
using nsoftware.@async.IPWorksEncrypt;

namespace nsoftware.@async.IPWorksEncrypt {

	public enum EzcryptAlgorithms {
		ezAES,
		ezBlowfish,
		ezCAST,
		ezDES,
		ezIDEA,
		ezRC2,
		ezRC4,
		ezTEA,
		ezTripleDES,
		ezTwofish,
		ezRijndael,
		ezChaCha,
		ezXSalsa20
	}
}
