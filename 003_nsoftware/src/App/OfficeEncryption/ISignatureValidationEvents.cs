/*
 * Validation callbacks keyed by a signature or timestamp index and an EntityLabel. Each signature
 * and timestamp is announced, the implementer chooses which checks run, and signature, timestamp
 * and chain results are reported with a Cancel array. Chain elements are requested and their
 * downloads offered for an Action code, and TLS callbacks are included.
 */
using System;
namespace App.OfficeEncryption {

public interface ISignatureValidationEvents {
	void FireError(int ErrorCode, string Description);
	void FireNotification(string EventID, string EventParam);
	/// <summary>
	/// ValidateSig and ValidateChain let the implementer run either check alone for this SigIndex.
	/// </summary>
	void FireSignatureFound(int SigIndex, string EntityLabel, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSig, bool[] ValidateChain);
	/// <summary>
	/// ValidationResult carries an OptionName attribute naming SignatureValidity, while chain
	/// results are tagged ChainValidity.
	/// </summary>
	void FireSignatureValidated(int SigIndex, string EntityLabel, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, [OptionName("SignatureValidity")] int ValidationResult, bool[] Cancel);
	void FireTimestampFound(int Index, string EntityLabel, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);
	void FireTimestampValidated(int Index, string EntityLabel, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time, [OptionName("SignatureValidity")] int ValidationResult, [OptionName("ChainValidity")] int ChainValidationResult, int ChainValidationDetails, bool[] Cancel);
	void FireChainValidated(int SigIndex, string EntityLabel, string SubjectRDN, [OptionName("ChainValidity")] int ValidationResult, int ValidationDetails, bool[] Cancel);
	/// <summary>
	/// ChainElementNeeded only announces; ChainElementDownload and ChainValidationProgress take an
	/// Action code back.
	/// </summary>
	void FireChainElementNeeded(int ElementKind, string Cert, string CACert);
	void FireChainElementDownload(int ElementKind, string Cert, string CACert, string Location, int[] Action);
	void FireChainValidationProgress(string ValidationEventType, string Cert, string CACert, int[] Action);
	void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);
	void FireTLSHandshake(string Host, bool[] Abort);
	void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnID, bool[] Abort);
	void FireTLSShutdown(string Host);
	void FireTLSCertNeeded(string Host, string CANames);
}

} // end of namespace App.OfficeEncryption
