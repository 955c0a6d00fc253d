/*
 * Declares the callbacks of a command-based client session: authentication steps, each command
 * with its data and reply, progress, external signing and TLS events. TryAgain, Cancel, Accept and
 * Abort are bool arrays and SignedData is a string array, letting the implementer hand results
 * back from these void methods.
 */
using System;


namespace Collections {
	public interface IClientCommandEvents {
		void FireAuthFailed(string Auth, int ErrorCode, string ErrorMessage, string ServerReply, bool[] TryAgain);
		void FireAuthStart(string UsableAuths);
		void FireAuthSucceeded(string Auth);
		void FireCommand(string Cmd);
		void FireCommandData(string Cmd, string Data);
		void FireCommandReply(string Cmd, string Reply);
		void FireError(int ErrorCode, string Description);
		void FireProgress(long Total, long Current, bool[] Cancel);
		void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
		void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);
		void FireTLSCertNeeded(string Host, string CANames);
		void FireTLSPSK(string Host, string Hint);
		void FireTLSHandshake(string Host, bool[] Abort);
		void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);
		void FireTLSShutdown(string Host);
		void FireNotification(string EventID, string EventParam);
	}
}
