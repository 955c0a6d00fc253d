/*
 * Base callbacks for a TLS server, extended by the WebDAV and WebSocket server interfaces.
 * FireAccept takes only the client address and port, and every other call except FireNotification
 * is keyed by a long connection ID. FireData hands over a byte array for a connection. The
 * handshake, PSK and certificate checks take writable arrays.
 */
namespace talvilin
{
#region Imports


using talvilin;

#endregion

public interface ITLSServerEvents
{

	void FireAccept(string ClientAddress, int ClientPort, bool[] Accept);
	void FireError(long ConnectionID, int errorCode, bool isClientError, bool isCritical, string description);

	void FireConnect(long ConnectionID, string Address, int Port);
	void FireDisconnect(long ConnectionID);

	void FireTLSHandshake(long connectionID, string hint, bool[] AcceptCertificate);
	void FireTLSEstablished(long connectionID);
	void FireTLSPSK(long connectionID, string hint, string[] Identity, string[] PSK);
	void FireTLSShutdown(long connectionID);
	void FireTLSCertValidate(long connectionID, bool[] isOk);

	void FireData(long ConnectionID, byte[] Data);

	void FireExternalSign(long connectionID, string keyId, string algorithm, string additionalInfo, string algorithmOID, string[] data);

	void FireNotification(string eventID, string eventParam);

}
}
