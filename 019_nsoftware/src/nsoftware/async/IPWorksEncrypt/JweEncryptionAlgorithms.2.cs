/*
 * JWE key management choices, numbered 0 to 16 in the order declared: RSA forms, AES key wrap,
 * direct, ECDH-ES forms, GCM key wrap, then PBES2 forms.
 */
using nsoftware.@async.IPWorksEncrypt;

namespace nsoftware.@async.IPWorksEncrypt {

	public enum JweEncryptionAlgorithms {
		eaRSA1_5,
		eaRSA_OAEP,
		eaRSA_OAEP_256,
		eaA128KW,
		eaA192KW,
		eaA256KW,
		eaDir,
		eaECDH_ES,
		eaECDH_ES_A128KW,
		eaECDH_ES_A192KW,
		eaECDH_ES_A256KW,
		eaA128GCMKW,
		eaA192GCMKW,
		eaA256GCMKW,
		eaPBES2_HS256_A128KW,
		eaPBES2_HS384_A192KW,
		eaPBES2_HS512_A256KW
	}
}
