/*
 * Callbacks for an SSH client. Host keys are reported either as known or as unknown, the second
 * with an int[] accept for the handler. Other calls cover authentication stages, banners, password
 * change and private key prompts, which take writable arrays. Command start and completion report
 * exit status and output text, alongside data sent and received counts, external signing and
 * notifications.
 */
namespace talvilin
{

public interface ISSHClientEvents
{
	void  FireError(int errorCode, string errorMessage);
	void  FireKnownKeyReceived(string fingerprint, int keyAlgorithm, string options);
	void  FireUnknownKeyReceived(string fingerprint, int keyAlgorithm, string keyOptions, int[] accept);
	void  FireAuthFailed(int stage);
	void  FireAuthSucceeded();
	void  FireAuthAttempt(int stage);
	void  FireBanner(byte[] language, byte[] message);
	void  FirePasswordChangeRequest(string prompt, string[] newPassword, bool[] accept);
	void  FirePrivateKeyNeeded(bool[] accept);
	void  FireConnect();
	void  FireDisconnect(int reason);
	void  FireCommandCompleted(string command, int exitStatus, string stdout, string stderr);
	void  FireCommandStart(string command);
	void  FireDataReceived(int dataType, int dataLen, int totalLen);
	void  FireDataSent(int dataLen, int totalLen);
	void  FireExternalSign(string KeyId, string algorithm, string additionalInfo, string algorithmOID, string[] data);
	void  FireNotification(string eventID, string eventParam);
}
}
