/*
 * Callbacks for validating a timestamp token. The token's signature and the timestamp are each
 * announced with certificate identifiers and per-check switches, then reported as signature, chain
 * or timestamp results. Unlike ISignatureValidationEvents, nothing is indexed or labelled, and no
 * result report can be cancelled or overwritten.
 */
using System;
namespace App.OfficeEncryption {

public interface ITimestampEvents {
	void FireChainValidated(string SubjectRDN, int ValidationResult, int ValidationDetails);
	void FireError(int ErrorCode, string Description);
	void FireSignatureValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, int ValidationResult);
	/// <summary>
	/// ValidateSig and ValidateChain switch the two checks separately for the signature found.
	/// </summary>
	void FireSignatureFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSig, bool[] ValidateChain);
	/// <summary>
	/// TimestampFound has the same shape, so the timestamp and chain checks can be turned on or off
	/// independently.
	/// </summary>
	void FireTimestampFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSig, bool[] ValidateChain);
	/// <summary>
	/// Time arrives as a string, and both validity codes carry the same OptionName attributes as in
	/// ISignatureValidationEvents.
	/// </summary>
	void FireTimestampValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time, [OptionName("SignatureValidity")] int ValidationResult, [OptionName("ChainValidity")] int ChainValidationResult, int ChainValidationDetails);
	void FireNotification(string EventID, string EventParam);
	/// <summary>
	/// ChainElementNeeded only announces; the download and progress hooks take an Action code back.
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
