/*
 * Declares callbacks for a mail protocol session: before authentication, commands with their data,
 * replies and reply data, mailbox status counters, progress, and the TLS steps.
 */
using System;
using System.ComponentModel;

namespace CadesSigning
{
    public interface IMailEvents
    {

        void FireBeforeAuth();

        void FireCommand(string Cmd);

        /// <summary>
        /// CommandData and CommandReplyData both pair a Data string with the Cmd it belongs to.
        /// </summary>
        void FireCommandData(string Cmd, string Data);

        void FireCommandReply(string Cmd, string Reply);

        void FireCommandReplyData(string Cmd, string Data);

        void FireError(int ErrorCode, string Description);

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

};
