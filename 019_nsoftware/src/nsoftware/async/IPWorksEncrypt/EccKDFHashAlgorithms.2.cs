/*
 * Hash algorithms for ECC key derivation, numbered 0 to 4 in the order declared.
 */
using nsoftware.@async.IPWorksEncrypt;

namespace nsoftware.@async.IPWorksEncrypt {

	public enum EccKDFHashAlgorithms {
		iesSHA1,
		iesSHA224,
		iesSHA256,
		iesSHA384,
		iesSHA512
	}
}
