/*
 * Declares callbacks for directory-style operations: progress with cancel, list entries, per-URL
 * operation errors, external signing, and the TLS steps including certificate validation,
 * certificate need, PSK, handshake, established and shutdown.
 */
using System;
using System.ComponentModel;

namespace CadesSigning
{
    public interface IDirectoryEvents
    {

        void FireError(int ErrorCode, string Description);

        /// <summary>
        /// Cancel is an array so the implementer can request cancellation by setting its element.
        /// </summary>
        void FireProgress(long Total, long Current, bool[] Cancel);

        void FireListEntry(string Filename);

        void FireOperationError(string URL, string Status, string Error, string Description);

        /// <summary>
        /// SignedData is the only channel through which the implementer returns the signed result.
        /// </summary>
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

        void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);

        void FireTLSCertNeeded(string Host, string CANames);

        void FireTLSPSK(string Host, string Hint);

        void FireTLSHandshake(string Host, bool[] Abort);

        void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);

        void FireTLSShutdown(string Host);

        void FireNotification(string EventID, string EventParam);
    }

};
