using System;

namespace SBXMLSAMLCore {
public enum TSBSAMLAuthnContextChoice : int {
	sacV1 = 0,
	sacV2 = 1,
}

	/// <summary>
	/// Reason is a raw Int32 that goes with Validity. Its codes are not defined in this file.
	/// </summary>
	public delegate void TSBSAMLCertValidatorFinishedEvent(Object Sender, SBCertValidator.TElX509CertificateValidator CertValidator,
	  SBX509.TElX509Certificate Cert, SBX509.TSBCertificateValidity Validity, Int32 Reason);
	/// <summary>
	/// CertValidator is ref, so a handler may substitute a different validator instance for this
	/// Cert.
	/// </summary>
	public delegate void TSBSAMLCertValidatorPreparedEvent(Object Sender, ref SBCertValidator.TElX509CertificateValidator CertValidator,
	  SBX509.TElX509Certificate Cert);

public enum TSBSAMLDecision : int {
	sadnPermit = 0,
	sadnDeny = 1,
	sadnIndeterminate = 2,
}

	/// <summary>
	/// ProtectionMode tells which direction of work finished, applying protection or removing it.
	/// </summary>
	public delegate void TSBSAMLSecurityHandlerWorkCompletedEvent(Object Sender, bool ProtectionMode);
#if SB_SAML_DUPLICATE_DELEGATES
	public delegate void TSBSAMLXMLDecryptorPreparedEvent(Object Sender, ref SBXMLEnc.TElXMLDecryptor Decryptor);
	public delegate void TSBSAMLXMLEncryptorPreparedEvent(Object Sender, ref SBXMLEnc.TElXMLEncryptor Encryptor);
#endif
	/// <summary>
	/// The certificate is identified by issuer, serial and key ID. Any of these may be absent when
	/// CertFound is false.
	/// </summary>
	public delegate void TSBSAMLXMLSignatureFoundEvent(Object Sender, String IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound,
	  ref bool ValidateSignature, ref bool ValidateChain);
	public delegate void TSBSAMLXMLSignatureValidatedEvent(Object Sender, String IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID,
	  ref TSBSAMLXMLSignatureValidity ValidationResult);

/// <summary>
/// ssvValid is 0; every nonzero value means the signature did not validate cleanly.
/// </summary>
public enum TSBSAMLXMLSignatureValidity : int {
	ssvValid = 0,
	ssvUnknown = 1,
	ssvCorrupted = 2,
	ssvSignerNotFound = 3,
	ssvFailure = 4,
	ssvReferenceCorrupted = 5,
}

	public delegate void TSBSAMLXMLSignerPreparedEvent(Object Sender, ref SBXMLSig.TElXMLSigner Signer);
	public delegate void TSBSAMLXMLVerifierPreparedEvent(Object Sender, ref SBXMLSig.TElXMLVerifier Verifier);
}
