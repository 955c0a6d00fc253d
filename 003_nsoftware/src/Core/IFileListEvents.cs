// Written from its callers: the event sink WebDavClientComponent reports to; the WebDAVClient component
// implements it.
namespace Core {
    public interface IFileListEvents {
        void FireError(int ErrorCode, string Description);
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireListEntry(string Filename);
        void FireNotification(string EventID, string EventParam);
        void FireOperationError(string URL, string Status, string Error, string Description);
        void FireProgress(long Total, long Current, bool[] Cancel);
        void FireTLSCertNeeded(string Host, string CANames);
        void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);
        void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);
        void FireTLSHandshake(string Host, bool[] Abort);
        void FireTLSPSK(string Host, string Hint);
        void FireTLSShutdown(string Host);
    }
}
