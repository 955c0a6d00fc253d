/*
 * Hash algorithms that can be chosen for RSA, numbered 0 to 8 in the order declared, with MD5SHA1
 * as one combined entry.
 */
using nsoftware.@async.IPWorksEncrypt;

namespace nsoftware.@async.IPWorksEncrypt {

	public enum RsaHashAlgorithms {
		rhaSHA1,
		rhaSHA224,
		rhaSHA256,
		rhaSHA384,
		rhaSHA512,
		rhaRIPEMD160,
		rhaMD2,
		rhaMD5,
		rhaMD5SHA1
	}
}
