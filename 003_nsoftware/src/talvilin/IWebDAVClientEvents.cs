/*
 * Callbacks for a WebDAV client: progress with a writable Cancel slot, a listing entry passed as
 * one string, and operation errors with location, message, info and hint. It also covers external
 * signing and the TLS events it shares with the other client interfaces.
 */
namespace talvilin
{

public interface IWebDAVClientEvents
{
	void FireError(int errorCode, string errorMessage);
	void FireProgress(long Current, long Total, bool[] Cancel);
	void FireListEntry(string Info);
	void FireOperationError(string Location, string ErrorMessage, string ErrorInfo, string Hint);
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
