/*
 * Declares callbacks for a verification that begins with a Start event reporting specified and
 * actual checksums and a signed flag. Chain element handling, timestamp requests, external signing
 * and the TLS steps follow.
 */
using System;
using System.ComponentModel;

namespace CadesSigning
{
    public interface IVerificationStartEvents
    {

        void FireError(int ErrorCode, string Description);

        /// <summary>
        /// Cancel is an array the implementer can set after inspecting both checksum values and
        /// IsSigned.
        /// </summary>
        void FireStart(int SpecifiedChecksum, int ActualChecksum, bool IsSigned, bool[] Cancel);

        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

        void FireNotification(string EventID, string EventParam);

        void FireChainElementNeeded(int ElementKind, string Cert, string CACert);

        void FireChainElementDownload(int ElementKind, string Cert, string CACert, string Location, int[] Action);

        void FireChainValidationProgress(string ValidationEventType, string Cert, string CACert, int[] Action);

        /// <summary>
        /// TimestampResponse and SuppressDefault let the implementer supply its own response.
        /// </summary>
        void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);

        void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);

        void FireTLSHandshake(string Host, bool[] Abort);

        void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnID, bool[] Abort);

        void FireTLSShutdown(string Host);

        void FireTLSCertNeeded(string Host, string CANames);

    }

};
