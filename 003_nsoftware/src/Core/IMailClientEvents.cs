/*
 * Lists the callbacks a mail client raises: authentication start and outcome, each command with
 * its data and reply, mailbox discovery and statistics, progress, the TLS lifecycle, errors and
 * notifications. TryAgain, Cancel, Accept and Abort are arrays the implementer can write for the
 * client to read. The TLS callbacks have the same signatures as in ITlsEvents2, whose FireError
 * takes more arguments.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace Core {
	 public interface IMailClientEvents {
		void FireAuthFailed(string Auth, int ErrorCode, string ErrorMessage, string ServerReply, bool[] TryAgain);
		void FireAuthStart(string UsableAuths);
		void FireAuthSucceeded(string Auth);
		void FireCommand(string Cmd);
		void FireCommandData(string Cmd, string Data);
		void FireCommandReply(string Cmd, string Reply);
		void FireCommandReplyData(string Cmd, string Data);
		void FireError(int ErrorCode, string Description);
		void FireMailboxFound(string Name, string Delimiter, int Attributes);
		void FireMailboxInfo(string Name, int TotalMessages, int RecentMessages, int UnseenMessages, int NextUID, int UIDValidity);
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
