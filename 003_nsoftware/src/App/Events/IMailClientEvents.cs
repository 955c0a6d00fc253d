/*
 * Callbacks for a mail client session: the point before authentication, each command with its data
 * and reply, mailbox status, errors, progress and each TLS stage.
 */
namespace App.Events
{
    public interface IMailClientEvents
    {
        void FireBeforeAuth();
        void FireCommand(string Cmd);
        void FireCommandData(string Cmd, string Data);
        void FireCommandReply(string Cmd, string Reply);
        void FireCommandReplyData(string Cmd, string Data);
        void FireError(int ErrorCode, string Description);
        /// <summary>
        /// MailboxStatus reports the message counts and UID values for the named mailbox as plain
        /// ints; nothing flows back.
        /// </summary>
        void FireMailboxStatus(string Name, int TotalMessages, int RecentMessages, int UnseenMessages, int NextUID, int UIDValidity);
        void FireProgress(long Total, long Current, bool[] Cancel);
        void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);
        void FireTLSCertNeeded(string Host, string CANames);
        void FireTLSPSK(string Host, string Hint);
        void FireTLSHandshake(string Host, bool[] Abort);
        void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);
        void FireTLSShutdown(string Host);
        void FireNotification(string EventID, string EventParam);
    }
}
