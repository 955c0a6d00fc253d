/*
 * Declares callbacks for verifying signed and possibly encrypted data: document loaded, an
 * encryption notice with SkipThis, signature and timestamp found and validated notices keyed by
 * index, and chain results. It also covers chain element requests, downloads and progress, and the
 * TLS steps. Writable arrays carry the implementer's choices back.
 */
using System;
using System.ComponentModel;

namespace CadesSigning
{
    public interface IVerificationEvents
    {

        void FireError(int ErrorCode, string Description);

        void FireDocumentLoaded(bool[] Cancel);


        /// <summary>
        /// SkipThis is writable by the implementer for the key identified by IssuerRDN,
        /// SerialNumber or SubjectKeyID.
        /// </summary>
        void FireEncrypted(bool CertUsed, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CredentialNeeded, bool[] SkipThis);

        /// <summary>
        /// ValidateSignature and ValidateChain arrays return the implementer's choice for the
        /// signature at SigIndex.
        /// </summary>
        void FireSignatureFound(int SigIndex, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);

        void FireSignatureValidated(int SigIndex, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, int ValidationResult);

        void FireChainValidated(int SigIndex, string SubjectRDN, int ValidationResult, int ValidationDetails);

        /// <summary>
        /// Timestamps use the same pattern, with ValidateTimestamp in place of ValidateSignature.
        /// </summary>
        void FireTimestampFound(int Index, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateTimestamp, bool[] ValidateChain);

        /// <summary>
        /// Unlike ISignatureChainEvents, these result parameters carry no labels.
        /// </summary>
        void FireTimestampValidated(int Index, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time, int ValidationResult, int ChainValidationResult, int ChainValidationDetails);

        void FireNotification(string EventID, string EventParam);

        void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);

        void FireTLSHandshake(string Host, bool[] Abort);

        void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnID, bool[] Abort);

        void FireTLSShutdown(string Host);

        void FireTLSCertNeeded(string Host, string CANames);

        void FireChainElementNeeded(int ElementKind, string Cert, string CACert);

        void FireChainElementDownload(int ElementKind, string Cert, string CACert, string Location, int[] Action);

        void FireChainValidationProgress(string ValidationEventType, string Cert, string CACert, int[] Action);

    }

};
