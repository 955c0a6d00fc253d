/*
 * Callbacks for a signing client: key secret requests, received parameters, errors, external
 * signing, timestamp requests and TLS certificate checks. FireSignRequest and
 * FireSignRequestCompleted take the same cookie, key, data and algorithm arguments. The first adds
 * a writable bool[] ok, and the second adds a byte[] result.
 */
namespace talvilin
{

public interface IDCAuthEvents
{
	void FireKeySecretNeeded(string keyId, string[] password);
	void FireParameterReceived(string parameterEntry, string parameterType);
	void FireCustomParametersReceived(string parameters);
	void FireSignRequest(int cookie, string keyId, byte[] data, string hashAlgorithm, string signingAlgorithm, string additionalInfo, bool[] ok);
	void FireSignRequestCompleted(int cookie, string keyId, byte[] data, string hashAlgorithm, string signingAlgorithm, string additionalInfo, byte[] result);
	void FireError(int errorCode, string errorMessage);
	void FireExternalSign(string keyId, string algorithm, string additionalInfo, string algorithmOID, string dataOID, string[] data);
	void FireNotification(string eventID, string eventParam);
	void FireTimestampRequest(string keyId, string tsaInternetAddress, string[] timestampNonce, bool[] handled);
	void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept);
}
}
