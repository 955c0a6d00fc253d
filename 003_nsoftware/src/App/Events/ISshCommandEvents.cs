/*
 * Callbacks for a command-driven client session. It shares most members with IMailClientEvents,
 * lacking CommandReplyData and MailboxStatus but adding ExternalSign.
 */
namespace App.Events
{
    public interface ISshCommandEvents
    {
        void FireCommand(string Cmd);
        void FireCommandData(string Cmd, string Data);
        void FireCommandReply(string Cmd, string Reply);
        void FireBeforeAuth();
        void FireError(int ErrorCode, string Description);
        void FireProgress(long Total, long Current, bool[] Cancel);
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);
        void FireTLSCertNeeded(string Host, string CANames);
        /// <summary>
        /// TLSPSK passes only the host and a hint; no array is offered for a reply.
        /// </summary>
        void FireTLSPSK(string Host, string Hint);
        void FireTLSHandshake(string Host, bool[] Abort);
        void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);
        void FireTLSShutdown(string Host);
        void FireNotification(string EventID, string EventParam);
    }
}
