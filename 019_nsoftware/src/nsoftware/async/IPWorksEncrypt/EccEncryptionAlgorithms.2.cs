/*
 * Symmetric ciphers that can be chosen for ECC encryption, numbered 0 to 2 in the order declared.
 */
using nsoftware.@async.IPWorksEncrypt;

namespace nsoftware.@async.IPWorksEncrypt {

	public enum EccEncryptionAlgorithms {
		iesAES,
		iesTripleDES,
		iesXOR
	}
}
