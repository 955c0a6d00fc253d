/*
 * Server callbacks around timestamp requests, with the connection, authentication, error and TLS
 * events keyed by a long connection ID, as on the other server interfaces. FireTimestampRequest
 * passes the key ID and digest bytes and takes writable nonce and hashed arrays. External signing
 * takes a writable string[] data.
 */
namespace talvilin
{

public interface ITSPServerEvents
{
	void  FireAuthAttempt(long connectionId, string eventOrReq, string opName, string userId, string authInfo, string password, bool[] validCredentials);
	void  FireAccept(string ClientAddress, int ClientPort, bool[] Accept);
	void  FireError(long connectionID, int errorCode, bool isClientError, bool isCritical, string description);
	void  FireConnect(long connectionID, string address, int port);
	void  FireDisconnect(long connectionID);
	void  FireTLSEstablished(long connectionID);
	void  FireTLSPSK(long connectionID, string hint, string[] identity, string[] PSK);
	void  FireTLSShutdown(long connectionID);
	void  FireTLSCertValidate(long connectionID, bool[] isOk);
		
	void FireTimestampRequest(long ConnectionID, string KeyId,  byte[] digest,  string[] nonce, bool[] hashed);
	void FireExternalSign(long ConnectionID, string keyId, string algorithm, string additionalInfo, string algorithmOID, string[] data);
	void FireTLSHandshake(long ConnectionID, string hint, bool[] Accept);
	void FireNotification(string eventID, string eventParam);
}
}
