/*
 * Callbacks for a KMIP client: errors and notifications, an external signing hook whose string[]
 * data the handler can write, the TLS events from certificate checks to shutdown, and the raw
 * request and response header bytes.
 */
namespace talvilin
{


public interface IKMIPClientEvents
{
	void FireError(int errorCode, string errorMessage);
	void FireExternalSign(string algorithm, string additionalInfo, string algorithmOID, string dataOID, string[] data);
	void FireNotification(string eventID, string eventParam);
	void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept);
	void FireTLSCertNeeded(string serverHost, string serverIP);
	void FireTLSPSK(string hint, string identity);
	void FireTLSHandshake(string hint, bool[] accept);
	void FireTLSEstablished(string version, string ciphersuite, string cipherStrength, byte[] pK, bool[] ok);
	void FireTLSShutdown(string serverHost);
	void FireRequest(byte[] headers);
	void FireResponse(byte[] headers);
}
}
