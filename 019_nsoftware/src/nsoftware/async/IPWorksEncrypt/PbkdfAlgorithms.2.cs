/*
 * PBKDF hash choices, numbered 0 to 9: seven HMAC forms first, then three plain hashes.
 */
using nsoftware.@async.IPWorksEncrypt;

namespace nsoftware.@async.IPWorksEncrypt {

	public enum PbkdfAlgorithms {
		pbHMACSHA1,
		pbHMACSHA224,
		pbHMACSHA256,
		pbHMACSHA384,
		pbHMACSHA512,
		pbHMACMD5,
		pbHMACRIPEMD160,
		pbSHA1,
		pbMD5,
		pbMD2
	}
}
