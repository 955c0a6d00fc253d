/*
 * Lists the callbacks an SSH client raises: host-key checks, authentication, banners,
 * password-change and private-key requests, connect and disconnect, command start and completion,
 * data sent and received, external signing, errors and notifications. Action, NewPassword, Cancel,
 * Skip and SignedData are arrays the implementer can write into.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace Core {
	 public interface ISshClientEvents {
		void FireError(int ErrorCode, string Description);
		void FireKnownKeyReceived(string Algorithm, int Bits, string FingerprintSHA256);
		void FireUnknownKeyReceived(string Algorithm, int Bits, string FingerprintSHA256, int[] Action);
		void FireAuthFailed(int AuthenticationType);
		void FireAuthSucceeded();
		void FireAuthAttempt(int AuthType);
		void FireBanner(byte[] Text, byte[] Language);
		void FirePasswordChangeRequest(string Prompt, string[] NewPassword, bool[] Cancel);
		void FirePrivateKeyNeeded(bool[] Skip);
		void FireConnect();
		void FireDisconnect(int CloseReason);
		void FireCommandCompleted(string Command, int ExitStatus, string ExitMessage, string ExitSignal);
		void FireCommandStart(string Command);
		/// <summary>
		/// DataReceived reports a channel number with the bytes received and the total pending;
		/// DataSent carries no channel.
		/// </summary>
		void FireDataReceived(int Channel, int BytesReceived, int TotalBytesPending);
		void FireDataSent(int BytesSent, int BytesPending);
		void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
		void FireNotification(string EventID, string EventParam);
	}
}
