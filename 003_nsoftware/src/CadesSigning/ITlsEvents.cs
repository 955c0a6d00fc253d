/*
 * Declares the common TLS callbacks for certificate validation, certificate need, handshake,
 * established and shutdown, together with error, notification and external signing.
 */
using System;
using System.ComponentModel;

namespace CadesSigning
{
    public interface ITlsEvents
    {

        void FireError(int ErrorCode, string Description);

        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

        void FireNotification(string EventID, string EventParam);


        void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);

        void FireTLSCertNeeded(string Host, string CANames);

        /// <summary>
        /// Abort arrays appear on both handshake and established, so the implementer can answer at
        /// either step.
        /// </summary>
        void FireTLSHandshake(string Host, bool[] Abort);

        void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);

        void FireTLSShutdown(string Host);

    }

};
