/*
 * Option and result enums plus a raw public-key validation callback; each enum numbers from 0, so
 * a default value is its first member.
 */
using System;

namespace SBPublicKeyCrypto {

public enum TSBPublicKeyCryptoEncoding {
	pkeBinary,
	pkeBase64
}

public enum TSBPublicKeyOperation {
	pkoEncrypt,
	pkoDecrypt,
	pkoSign,
	pkoSignDetached,
	pkoVerify,
	pkoVerifyDetached,
	pkoDecryptKey,
	pkoKeyAgreement
}

/// <summary>
/// pkvrSuccess is 0, so a result left at its default value reads as success.
/// </summary>
public enum TSBPublicKeyVerificationResult {
	pkvrSuccess,
	pkvrInvalidSignature,
	pkvrKeyNotFound,
	pkvrFailure
}

public enum TSBRSAKeyFormat {
	rsaPKCS1,
	rsaOAEP,
	rsaPSS,
	rsaX509
}

/// <summary>
/// Matches TSBRSAKeyFormat only at ordinals 0 to 2; a cast maps rsaX509 (3) to rsapktSSL3.
/// </summary>
public enum TSBRSAPublicKeyCryptoType {
	rsapktPKCS1,
	rsapktOAEP,
	rsapktPSS,
	rsapktSSL3
}

public delegate void TSBRawPublicKeyValidateEvent(System.Object Sender, SBPublicKeyCrypto.TElPublicKeyMaterial PublicKey, ref bool Validate);

public enum TSBRemoteSignatureType {
	rstPKCS1,
	rstCMS
}
}
