/*
 * Gathers callbacks for chain, signature and timestamp validation together with TLS connection
 * events. Results arrive by value in the Validated callbacks. The Found, Download, Progress and
 * TLS callbacks instead receive bool or int arrays the implementer writes to, such as ValidateSig,
 * ValidateChain, Action, Accept or Abort.
 */
using System;


namespace Collections {
	public interface IChainValidationEvents {
		void FireChainValidated(string SubjectRDN, int ValidationResult, int ValidationDetails);
		void FireError(int ErrorCode, string Description);
		void FireSignatureValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, int ValidationResult);
		void FireSignatureFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSig, bool[] ValidateChain);
		void FireTimestampFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSig, bool[] ValidateChain);
		/// <summary>
		/// ValidationResult is tagged ElementName "SignatureValidity" and ChainValidationResult is
		/// tagged "ChainValidity", so these labels differ from the parameter names themselves.
		/// </summary>
		void FireTimestampValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time, [ElementName("SignatureValidity")] int ValidationResult, [ElementName("ChainValidity")] int ChainValidationResult, int ChainValidationDetails);
		void FireNotification(string EventID, string EventParam);
		void FireChainElementNeeded(int ElementKind, string Cert, string CACert);
		void FireChainElementDownload(int ElementKind, string Cert, string CACert, string Location, int[] Action);
		void FireChainValidationProgress(string ValidationEventType, string Cert, string CACert, int[] Action);
		/// <summary>
		/// Accept is an array, so the implementer's decision on the server certificate is visible
		/// to the caller after this void call.
		/// </summary>
		void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);
		void FireTLSHandshake(string Host, bool[] Abort);
		void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnID, bool[] Abort);
		void FireTLSShutdown(string Host);
		void FireTLSCertNeeded(string Host, string CANames);
	}
}
