// Written from its callers (issue 21): the members CrlManager/OCSPManager2 and the CRLManager/OCSPManager components use;
// the same interface as the unbuilt App/Events/ITlsServerEvents.cs, in the Core namespace the callers name.
namespace Core
{
    /// <summary>
    /// Same TLS members as ITlsClientEvents.
    /// </summary>
    public interface ITlsServerEvents
    {
        void FireError(int ErrorCode, string Description);
        /// <summary>
        /// The signature is returned in SignedData[0].
        /// </summary>
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        /// <summary>
        /// Accept[0] decides on the peer certificate.
        /// </summary>
        void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);
        void FireTLSCertNeeded(string Host, string CANames);
        void FireTLSPSK(string Host, string Hint);
        /// <summary>
        /// Abort[0] stops the handshake.
        /// </summary>
        void FireTLSHandshake(string Host, bool[] Abort);
        void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);
        void FireTLSShutdown(string Host);
        void FireNotification(string EventID, string EventParam);
    }
}
