/*
 * Callbacks for an OCSP responder server: connection, authentication, error and TLS events keyed
 * by a long connection ID, and external signing. The status request passes the issuer name hash,
 * issuer key hash and serial number bytes. It takes writable arrays for the certificate status,
 * revocation reason, this-update, next-update and revocation time.
 */
namespace talvilin
{

public interface IOCSPServerEvents
{
	void  FireAuthAttempt(long connectionId, string eventOrReq, string opName, string userId, string authInfo, string password, bool[] validCredentials);
	void  FireAccept(string ClientAddress, int ClientPort, bool[] Accept);
	void  FireError(long ConnectionID, int errorCode, bool isClientError, bool isCritical, string description);
	void  FireConnect(long ConnectionID, string Address, int Port);
	void  FireDisconnect(long ConnectionID);
	void  FireTLSEstablished(long connectionID);
	void  FireTLSPSK(long connectionID, string hint, string[] Identity, string[] PSK);
	void  FireTLSShutdown(long connectionID);
	void  FireTLSCertValidate(long connectionID, bool[] isOk);

	// -- OCSP responder events --
	void  FireStatusRequest(long connectionID, string requestorIP, byte[] issuerNameHash, byte[] issuerKeyHash, byte[] serialNumber, int[] certStatus, int[] revReason, string[] thisUpdate, string[] nextUpdate, string[] revTime);
	void  FireExternalSign(long connectionID, string keyId, string algorithm, string additionalInfo, string algorithmOID, string[] data);
	void  FireNotification(string eventID, string eventParam);
}
}
