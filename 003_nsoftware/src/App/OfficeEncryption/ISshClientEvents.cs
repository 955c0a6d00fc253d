/*
 * Callbacks for an SSH client session. Server host keys are reported as known or unknown by
 * algorithm, size and SHA-256 fingerprint, authentication attempts and outcomes are reported, and
 * commands, data transfer and disconnects are traced.
 */
using System;
namespace App.OfficeEncryption {

public interface ISshClientEvents {
	void FireError(int ErrorCode, string Description);
	void FireKnownKeyReceived(string Algorithm, int Bits, string FingerprintSHA256);
	/// <summary>
	/// Only an unknown key takes an Action code back from the implementer.
	/// </summary>
	void FireUnknownKeyReceived(string Algorithm, int Bits, string FingerprintSHA256, int[] Action);
	void FireAuthFailed(int AuthenticationType);
	void FireAuthSucceeded();
	void FireAuthAttempt(int AuthType);
	void FireBanner(byte[] Text, byte[] Language);
	/// <summary>
	/// A password change prompt can receive NewPassword or be cancelled, and PrivateKeyNeeded can
	/// be skipped.
	/// </summary>
	void FirePasswordChangeRequest(string Prompt, string[] NewPassword, bool[] Cancel);
	void FirePrivateKeyNeeded(bool[] Skip);
	void FireConnect();
	void FireDisconnect(int CloseReason);
	void FireCommandCompleted(string Command, int ExitStatus, string ExitMessage, string ExitSignal);
	void FireCommandStart(string Command);
	void FireDataReceived(int Channel, int BytesReceived, int TotalBytesPending);
	void FireDataSent(int BytesSent, int BytesPending);
	void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
	void FireNotification(string EventID, string EventParam);
}

} // end of namespace App.OfficeEncryption
