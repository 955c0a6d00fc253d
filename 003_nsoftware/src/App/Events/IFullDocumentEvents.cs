/*
 * Callbacks for a document that may be encrypted, signed and timestamped. They cover loading,
 * decryption details, finding and validating signatures and timestamps, chain validation with
 * element download, external signing and decryption, TLS stages and widget rendering. Writable
 * arrays such as Cancel, SkipThis, ValidateSignature and Action carry the implementer's choices
 * back.
 */
namespace App.Events
{
    public interface IFullDocumentEvents
    {
        void FireError(int ErrorCode, string Description);
        /// <summary>
        /// Encrypted identifies a certificate by issuer RDN, serial number and subject key ID, and
        /// SkipThis can be written by the implementer.
        /// </summary>
        void FireEncrypted(bool CertUsed, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool NeedCredential, bool[] SkipThis);
        void FireDocumentLoaded(bool[] Cancel);
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        /// <summary>
        /// ExternalDecrypt has the same shape as ExternalSign: input arrives as EncryptedData, and
        /// the implementer writes the result into Data.
        /// </summary>
        void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);
        void FireNotification(string EventID, string EventParam);
        void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);
        void FireTLSHandshake(string Host, bool[] Abort);
        void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnID, bool[] Abort);
        void FireTLSShutdown(string Host);
        void FireTLSCertNeeded(string Host, string CANames);
        void FireChainElementNeeded(int ElementKind, string Cert, string CACert);
        void FireChainElementDownload(int ElementKind, string Cert, string CACert, string Location, int[] Action);
        void FireChainValidationProgress(string ValidationEventType, string Cert, string CACert, int[] Action);
        /// <summary>
        /// SigIndex links SignatureFound, SignatureValidated and ChainValidated to the same
        /// signature; ValidateSignature and ValidateChain can be written by the implementer.
        /// </summary>
        void FireSignatureFound(int SigIndex, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);
        void FireSignatureValidated(int SigIndex, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, int ValidationResult);
        void FireChainValidated(int SigIndex, string SubjectRDN, int ValidationResult, int ValidationDetails);
        void FireTimestampFound(int Index, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateTimestamp, bool[] ValidateChain);
        void FireTimestampValidated(int Index, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time, int ValidationResult, int ChainValidationResult, int ChainValidationDetails);
        void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
        /// <summary>
        /// PreRenderWidget gives the implementer two writable flags, AddAnother and ResetAnother.
        /// </summary>
        void FirePreRenderWidget(bool[] AddAnother, bool[] ResetAnother);
    }
}
