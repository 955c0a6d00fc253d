/*
 * Callbacks for an SMTP client: authentication start, failure and success, each command with its
 * data and reply, progress with a writable Cancel slot, external signing, and the TLS events.
 * FireAuthFailed passes the scheme, rejection count, host and realm, and takes a bool[] Retry that
 * the handler can set.
 */
namespace talvilin
{

public interface ISMTPClientEvents
{
	void FireAuthFailed(string scheme, int rejections, string host, string realm, bool[] Retry);
	void FireAuthStart(string scheme);
	void FireAuthSucceeded(string scheme);
	void FireCommand(string Command);
	void FireCommandData(string Command, string Data);
	void FireCommandReply(string Command, string ReplyCode);
	void FireError(int errorCode, string errorMessage);
	void FireProgress(long Current, long Total, bool[] Cancel);
	void FireExternalSign(string KeyId, string algorithm, string additionalInfo, string algorithmOID, string[] data);
	void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept);
	void FireTLSCertNeeded(string serverHost, string serverIP);
	void FireTLSPSK(string hint, string identity);
	void FireTLSHandshake(string hint, bool[] accept);
	void FireTLSEstablished(string version, string ciphersuite, string cipherStrength, byte[] pK, bool[] ok);
	void FireTLSShutdown(string serverHost);
	void FireNotification(string eventID, string eventParam);
}
}
