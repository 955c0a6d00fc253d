/*
 * Declares per-connection server callbacks for authentication, accepting, connecting and
 * disconnecting, TLS setup and shutdown, timestamp requests and external signing. Every member is
 * keyed by a long connection id except FireAccept and FireNotification.
 */
using System.ComponentModel;

namespace CadesSigning
{
    public interface IConnectionEvents
    {

        void FireAuthAttempt(long ConnectionId, string HTTPMethod, string URI, string AuthMethod, string Username, string Password, bool[] Allow);

        void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);

        void FireError(long ConnectionId, int ErrorCode, string Description);

        void FireConnect(long ConnectionId, string RemoteAddress, int Port);

        void FireDisconnect(long ConnectionId);

        void FireTLSEstablished(long ConnectionId);

        /// <summary>
        /// PSK and CipherSuite are string arrays the implementer can write into for the given
        /// Identity.
        /// </summary>
        void FireTLSPSK(long ConnectionId, string Identity, string[] PSK, string[] CipherSuite);

        void FireTLSShutdown(long ConnectionId);

        void FireTLSCertValidate(long ConnectionId, bool[] Accept);

        /// <summary>
        /// The Time and Accept arrays let the implementer supply a time string and accept or refuse
        /// the request for MessageImprint.
        /// </summary>
        void FireTimestampRequest(long ConnectionId, string HashAlgorithm, byte[] MessageImprint, string[] Time, bool[] Accept);

        /// <summary>
        /// SignedData carries the implementer's signing result back to the caller.
        /// </summary>
        void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

        void FireTLSHandshake(long ConnectionID, string ServerName, bool[] Abort);

        void FireNotification(string EventID, string EventParam);
    }

};
