/*
 * Hash algorithms that can be chosen for ECC, numbered 0 to 9 in the order declared, with MD5SHA1
 * as one combined entry.
 */
using nsoftware.@async.IPWorksEncrypt;

namespace nsoftware.@async.IPWorksEncrypt {

	public enum EccHashAlgorithms {
		ehaSHA1,
		ehaSHA224,
		ehaSHA256,
		ehaSHA384,
		ehaSHA512,
		ehaMD2,
		ehaMD4,
		ehaMD5,
		ehaMD5SHA1,
		ehaRIPEMD160
	}
}
