/*
 * Declares the callbacks of a mail client session: authentication, commands with their data, reply
 * lines and reply data, mailbox listings and message counts, progress and TLS events. TryAgain,
 * Cancel, Accept and Abort are bool arrays the implementer sets to answer these void methods.
 */
using System;


namespace Collections {
	public interface IMailEvents {
		void FireAuthFailed(string Auth, int ErrorCode, string ErrorMessage, string ServerReply, bool[] TryAgain);
		void FireAuthStart(string UsableAuths);
		void FireAuthSucceeded(string Auth);
		void FireCommand(string Cmd);
		void FireCommandData(string Cmd, string Data);
		void FireCommandReply(string Cmd, string Reply);
		void FireCommandReplyData(string Cmd, string Data);
		void FireError(int ErrorCode, string Description);
		void FireMailboxFound(string Name, string Delimiter, int Attributes);
		/// <summary>
		/// The message counts, NextUID and UIDValidity all arrive by value as int; this callback
		/// returns nothing.
		/// </summary>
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
