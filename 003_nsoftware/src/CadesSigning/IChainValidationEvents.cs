/*
 * Gathers the events of signature and chain validation: found and validated notices for signatures
 * and timestamps, chain results, chain element requests, downloads and progress, and the TLS
 * connection steps. Array parameters (bool[] or int[]) are the channel through which an
 * implementer answers back, for example to set validation flags or request an abort. Unlike
 * ISignatureChainEvents, these members carry no signature index.
 */
using System;
using System.ComponentModel;

namespace CadesSigning
{
    public interface IChainValidationEvents
    {
        void FireChainValidated(string SubjectRDN, int ValidationResult, int ValidationDetails);

        void FireError(int ErrorCode, string Description);

        void FireSignatureValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, int ValidationResult);

        /// <summary>
        /// ValidateSig and ValidateChain are arrays so the implementer can set both flags for the
        /// signature just found.
        /// </summary>
        void FireSignatureFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSig, bool[] ValidateChain);

        void FireTimestampFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSig, bool[] ValidateChain);

        /// <summary>
        /// ElementName attributes tag the two result integers as SignatureValidity and
        /// ChainValidity.
        /// </summary>
        void FireTimestampValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time, [ElementName("SignatureValidity")] int ValidationResult, [ElementName("ChainValidity")] int ChainValidationResult, int ChainValidationDetails);

        void FireNotification(string EventID, string EventParam);

        void FireChainElementNeeded(int ElementKind, string Cert, string CACert);

        /// <summary>
        /// Action is an int array the implementer writes to answer the download of an element at
        /// Location.
        /// </summary>
        void FireChainElementDownload(int ElementKind, string Cert, string CACert, string Location, int[] Action);

        void FireChainValidationProgress(string ValidationEventType, string Cert, string CACert, int[] Action);

        void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);

        void FireTLSHandshake(string Host, bool[] Abort);

        /// <summary>
        /// ConnID arrives as raw bytes, and Abort is writable by the implementer.
        /// </summary>
        void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnID, bool[] Abort);

        void FireTLSShutdown(string Host);

        void FireTLSCertNeeded(string Host, string CANames);


    }

};
