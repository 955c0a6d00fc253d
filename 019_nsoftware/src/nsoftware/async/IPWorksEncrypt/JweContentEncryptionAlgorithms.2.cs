/*
 * JWE content encryption choices, numbered 0 to 5: three CBC-with-HMAC pairings, then three GCM
 * key sizes.
 */
using nsoftware.@async.IPWorksEncrypt;

namespace nsoftware.@async.IPWorksEncrypt {

	public enum JweContentEncryptionAlgorithms {
		ceaA128CBC_HS256,
		ceaA192CBC_HS384,
		ceaA256CBC_HS512,
		ceaA128GCM,
		ceaA192GCM,
		ceaA256GCM
	}
}
