/*
 * Callbacks for verifying a signed and possibly encrypted document: loading, encryption details,
 * finding and validating signatures and timestamps, chain validation with element retrieval and
 * progress, and TLS stages. The members match IFullDocumentEvents without external signing,
 * decryption, timestamp requests or widget rendering.
 */
namespace App.Events
{
    public interface ISignatureVerificationEvents
    {
        void FireError(int ErrorCode, string Description);
        void FireDocumentLoaded(bool[] Cancel);
        void FireEncrypted(bool CertUsed, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CredentialNeeded, bool[] SkipThis);
        /// <summary>
        /// Index parameters link the found and validated reports of one signature or timestamp
        /// together.
        /// </summary>
        void FireSignatureFound(int SigIndex, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);
        void FireSignatureValidated(int SigIndex, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, int ValidationResult);
        void FireChainValidated(int SigIndex, string SubjectRDN, int ValidationResult, int ValidationDetails);
        void FireTimestampFound(int Index, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateTimestamp, bool[] ValidateChain);
        /// <summary>
        /// TimestampValidated reports the timestamp's own result separately from its chain result
        /// and chain details.
        /// </summary>
        void FireTimestampValidated(int Index, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time, int ValidationResult, int ChainValidationResult, int ChainValidationDetails);
        void FireNotification(string EventID, string EventParam);
        void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);
        void FireTLSHandshake(string Host, bool[] Abort);
        void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnID, bool[] Abort);
        void FireTLSShutdown(string Host);
        void FireTLSCertNeeded(string Host, string CANames);
        void FireChainElementNeeded(int ElementKind, string Cert, string CACert);
        /// <summary>
        /// ChainElementDownload passes a Location, and the implementer writes an Action code back.
        /// </summary>
        void FireChainElementDownload(int ElementKind, string Cert, string CACert, string Location, int[] Action);
        void FireChainValidationProgress(string ValidationEventType, string Cert, string CACert, int[] Action);
    }
}
