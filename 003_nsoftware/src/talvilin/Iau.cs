/*
 * Names its data call FireCommandReplyData and declares it after FireCommandReply. The error,
 * progress, signing, TLS and notification signatures match the SMTP ones, so one class can satisfy
 * both with shared methods.
 */
namespace talvilin
{

/// <summary>
/// Client callbacks for file transfer, the same in shape as ISMTPClientEvents.
/// </summary>
public interface Iau
{
	void  FireAuthFailed(string sType, int nFailures, string sHostName, string sRealm, bool[] Retry);
	void  FireAuthStart(string scheme);
	void  FireAuthSucceeded(string scheme);
	void  FireCommand(string Command);
	void  FireCommandReply(string Command, string ReplyCode);
	void  FireCommandReplyData(string Command, string Data);
	void  FireError(int errorCode, string errorMessage);
	void  FireProgress(long Current, long Total, bool[] Cancel);
	void  FireExternalSign(string KeyId, string algorithm, string additionalInfo, string algorithmOID, string[] data);
	void  FireTLSCertValidate(string serverHost, string serverIP, bool[] accept);
	void  FireTLSCertNeeded(string serverHost, string serverIP);
	void  FireTLSPSK(string hint, string identity);
	void  FireTLSHandshake(string hint, bool[] accept);
	void  FireTLSEstablished(string version, string ciphersuite, string cipherStrength, byte[] pK, bool[] ok);
	void  FireTLSShutdown(string serverHost);
	void  FireNotification(string eventID, string eventParam);
}
}
