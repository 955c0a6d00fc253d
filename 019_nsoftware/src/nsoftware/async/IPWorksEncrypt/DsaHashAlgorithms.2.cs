/*
 * Hash algorithms that can be chosen for DSA, numbered 0 to 5 in the order declared.
 */
using nsoftware.@async.IPWorksEncrypt;

namespace nsoftware.@async.IPWorksEncrypt {

	public enum DsaHashAlgorithms {
		dhaSHA1,
		dhaSHA224,
		dhaSHA256,
		dhaSHA384,
		dhaSHA512,
		dhaRIPEMD160
	}
}
