/*
 * Server-style callbacks for each connection. Most members carry a long ConnectionId so the
 * implementer can tell connections apart, and they cover connect, the TLS stages, received data,
 * external signing and disconnect.
 */
namespace App.Events
{
    public interface IConnectionEvents
    {
        /// <summary>
        /// Accept identifies the peer by address and port rather than by a ConnectionId, and the
        /// implementer answers through the Accept array.
        /// </summary>
        void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
        void FireError(long ConnectionId, int ErrorCode, string Description);
        void FireConnect(long ConnectionId, string RemoteAddress, int Port);
        void FireDisconnect(long ConnectionId);
        void FireTLSHandshake(long ConnectionID, string ServerName, bool[] Abort);
        void FireTLSEstablished(long ConnectionId);
        void FireTLSPSK(long ConnectionId, string Identity, string[] PSK, string[] CipherSuite);
        void FireTLSShutdown(long ConnectionId);
        void FireTLSCertValidate(long ConnectionId, bool[] Accept);
        void FireData(long ConnectionId, byte[] Buffer);
        void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireNotification(string EventID, string EventParam);
    }
}
