/*
 * Declares callbacks raised while checking signatures, timestamps and their certificate chains,
 * with each found or validated event tagged by a signature or timestamp index. It also covers
 * chain element requests, downloads and progress, and the TLS connection steps. Writable arrays
 * carry the implementer's choices back.
 */
using Core;
using System;
using System.ComponentModel;

namespace CadesSigning
{
    public interface ISignatureChainEvents
    {


        void FireError(int ErrorCode, string Description);

        void FireNotification(string EventID, string EventParam);

        /// <summary>
        /// ValidateSig and ValidateChain arrays let the implementer set the checks for the
        /// signature at SigIndex.
        /// </summary>
        void FireSignatureFound(int SigIndex, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSig, bool[] ValidateChain);

        /// <summary>
        /// The Label attribute tags ValidationResult as SignatureValidity.
        /// </summary>
        void FireSignatureValidated(int SigIndex, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, [Label("SignatureValidity")] int ValidationResult);

        void FireTimestampFound(int Index, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);

        /// <summary>
        /// Time is passed as a string, and the two results are labelled SignatureValidity and
        /// ChainValidity.
        /// </summary>
        void FireTimestampValidated(int Index, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time, [Label("SignatureValidity")] int ValidationResult, [Label("ChainValidity")] int ChainValidationResult, int ChainValidationDetails);

        void FireChainValidated(int SigIndex, string SubjectRDN, [Label("ChainValidity")] int ValidationResult, int ValidationDetails);

        void FireChainElementNeeded(int ElementKind, string Cert, string CACert);

        /// <summary>
        /// Action is an int array the implementer writes to answer the download from Location.
        /// </summary>
        void FireChainElementDownload(int ElementKind, string Cert, string CACert, string Location, int[] Action);

        void FireChainValidationProgress(string ValidationEventType, string Cert, string CACert, int[] Action);

        void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);

        void FireTLSHandshake(string Host, bool[] Abort);

        void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnID, bool[] Abort);

        void FireTLSShutdown(string Host);

        void FireTLSCertNeeded(string Host, string CANames);
    }

};
