/*
 * Key derivation choices for computing an ECC secret, numbered 0 to 13: plain hashes, then HMAC
 * forms, then TLS and Concat.
 */
using nsoftware.@async.IPWorksEncrypt;

namespace nsoftware.@async.IPWorksEncrypt {

	public enum EccComputeSecretKDFs {
		ekdSHA1,
		ekdSHA256,
		ekdSHA384,
		ekdSHA512,
		ekdMD2,
		ekdMD4,
		ekdMD5,
		ekdHMACSHA1,
		ekdHMACSHA256,
		ekdHMACSHA384,
		ekdHMACSHA512,
		ekdHMACMD5,
		ekdTLS,
		ekdConcat
	}
}
