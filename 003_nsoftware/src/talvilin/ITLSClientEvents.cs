/*
 * Base TLS client callbacks, extended by IWebSocketClientEvents. FireError here also carries
 * clientError and criticalError flags, unlike the two-argument error calls of the SMTP, WebDAV and
 * KMIP client interfaces.
 */
namespace talvilin
{

public interface ITLSClientEvents
{
	void FireError(int errorCode, bool clientError, bool criticalError, string errorMessage);
	void FireExternalSign(string keyId, string algorithm, string additionalInfo, string algorithmOID, string[] data);
	void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept);
	void FireTLSCertNeeded(string serverHost, string serverIP);
	void FireTLSPSK(string hint, string identity);
	void FireTLSHandshake(string hint, bool[] accept);
	void FireTLSEstablished(string version, string ciphersuite, string cipherStrength, byte[] pK, bool[] ok);
	void FireTLSShutdown(string serverHost);
	void FireNotification(string eventID, string eventParam);
}
}
