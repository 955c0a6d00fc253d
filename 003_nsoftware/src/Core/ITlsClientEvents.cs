// Written from its callers (issue 21): the members CrlManager/OCSPManager2 and the CRLManager/OCSPManager components use;
// the same interface as the unbuilt App/Events/ITlsClientEvents.cs, in the Core namespace the callers name.
namespace Core
{
    public interface ITlsClientEvents
    {
        /// <summary>
        /// Reports a failure as a numeric code plus readable text; the code is the value to branch
        /// on.
        /// </summary>
        void FireError(int ErrorCode, string Description);
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        /// <summary>
        /// Accept is a one-element array so the handler can write a verdict back to the caller.
        /// </summary>
        void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);
        void FireTLSCertNeeded(string Host, string CANames);
        void FireTLSPSK(string Host, string Hint);
        /// <summary>
        /// Setting Abort[0] to true lets the handler stop the handshake.
        /// </summary>
        void FireTLSHandshake(string Host, bool[] Abort);
        /// <summary>
        /// ConnectionId may be empty; Abort[0] still lets the handler drop an established session.
        /// </summary>
        void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);
        void FireTLSShutdown(string Host);
        void FireNotification(string EventID, string EventParam);
    }
}
