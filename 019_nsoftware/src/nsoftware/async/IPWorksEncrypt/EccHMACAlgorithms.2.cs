/*
 * HMAC algorithms that can be chosen for ECC encryption, numbered 0 to 5 in the order declared.
 */
using nsoftware.@async.IPWorksEncrypt;

namespace nsoftware.@async.IPWorksEncrypt {

	public enum EccHMACAlgorithms {
		iesHMACSHA1,
		iesHMACSHA224,
		iesHMACSHA256,
		iesHMACSHA384,
		iesHMACSHA512,
		iesHMACRIPEMD160
	}
}
