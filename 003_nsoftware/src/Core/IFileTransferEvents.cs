/*
 * Lists the callbacks a file-transfer client raises: progress, each file operation and its result,
 * listing entries, host-key checks, authentication steps, banners, password changes, private-key
 * requests, disconnects, external signing and file-name changes. Arrays such as Cancel, Skip,
 * Action, NewPassword and FileName are reference types, so whatever the implementer writes into
 * them is visible to the raiser after the call returns. Many signatures here are identical to
 * those in ISshClientEvents, so a class implementing both can satisfy each pair with one public
 * method.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace Core {
	 public interface IFileTransferEvents {
		void FireError(int ErrorCode, string Description);
		void FireProgress(long Total, long Current, bool[] Cancel);
		void FireFileOperation(int Operation, string RemotePath, string LocalPath, bool[] Skip, bool[] Cancel);
		void FireFileOperationResult(int Operation, string RemotePath, string LocalPath, int ErrorCode, string Comment, bool[] Cancel);
		void FireListEntry(string Filename);
		void FireKnownKeyReceived(string Algorithm, int Bits, string FingerprintSHA256);
		void FireUnknownKeyReceived(string Algorithm, int Bits, string FingerprintSHA256, int[] Action);
		void FireAuthFailed(int AuthenticationType);
		void FireAuthSucceeded();
		void FireAuthAttempt(int AuthType);
		void FireBanner(byte[] Text, byte[] Language);
		void FirePasswordChangeRequest(string Prompt, string[] NewPassword, bool[] Cancel);
		void FirePrivateKeyNeeded(bool[] Skip);
		void FireDisconnect(int CloseReason);
		void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
		void FireNotification(string EventID, string EventParam);
		void FireFileNameChangeNeeded(string[] FileName, bool[] Force);
	}
}
