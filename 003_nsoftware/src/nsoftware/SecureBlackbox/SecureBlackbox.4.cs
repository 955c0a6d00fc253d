/*
 * Declares int-backed enums with explicit values for the XML decryptor, encryptor, signer and
 * verifier settings. The decryptor and encryptor key-encryption and key-transport enums repeat the
 * same names and numbers.
 */
namespace nsoftware.SecureBlackbox {
	public enum XmldecryptorKeyEncryptionTypes : int { cxetKeyTransport = 0, cxetKeyWrap = 1 }

	public enum XmldecryptorKeyTransportMethods : int { cxktRSA15 = 0, cxktRSAOAEP = 1 }

	public enum XmlencryptorEncryptedDataTypes : int { cxedtElement = 0, cxedtContent = 1, cxedtExternal = 2 }

	public enum XmlencryptorKeyEncryptionTypes : int { cxetKeyTransport = 0, cxetKeyWrap = 1 }

	public enum XmlencryptorKeyTransportMethods : int { cxktRSA15 = 0, cxktRSAOAEP = 1 }

	public enum XmlsignerCanonicalizationMethods : int { cxcmNone = 0, cxcmCanon = 1, cxcmCanonComment = 2, cxcmExclCanon = 3, cxcmExclCanonComment = 4, cxcmMinCanon = 5, cxcmCanon_v1_1 = 6, cxcmCanonComment_v1_1 = 7 }

	public enum XmlsignerDataTypes : int { cxdtXML = 0, cxdtBinary = 1, cxdtBase64 = 2 }

	/// <summary>
	/// Numbering starts at 1, not 0, so a default-initialised field of this type holds 0, which
	/// matches none of the three members.
	/// </summary>
	public enum XmlsignerSignatureTypes : int { cxstDetached = 1, cxstEnveloping = 2, cxstEnveloped = 4 }

	public enum XmlverifierDataTypes : int { cxdtXML = 0, cxdtBinary = 1, cxdtBase64 = 2 }
}
