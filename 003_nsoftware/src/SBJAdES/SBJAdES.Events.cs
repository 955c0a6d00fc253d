namespace SBJAdES
{
	// The four event types of TElJAdESSignatureProcessor absent from SBJAdES.pas.cs, written from their
	// invocations (TElJAdESSignatureInfo) and the component's handlers (Core.JadesSignatureComponent).
	public delegate void TSBJAdESBeforeCertificateValidateEvent(object Sender, TElJAdESSignatureInfo Signature, SBX509.TElX509Certificate Cert, SBCertValidator.TElX509CertificateValidator CertValidator);

	public delegate void TSBJAdESAfterCertificateValidateEvent(object Sender, TElJAdESSignatureInfo Signature, SBX509.TElX509Certificate Cert, SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TSBCertificateValidity Validity, int Reason);

	public delegate void TSBJAdESCertificateNeededEvent(object Sender, TElJAdESSignatureInfo Signature, SBCustomCertStorage.TElCertificateLookup Lookup, ref SBX509.TElX509Certificate Cert, ref bool ReleaseObj);

	public delegate void TSBJAdESFeedObjectEvent(object Sender, TElJAdESSignatureInfo Signature, string URI, string AContentType, bool b64, SBLists.ArrayList HashFuncs);
}
