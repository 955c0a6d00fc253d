/*
 * Adds authentication, keep-alive replies, and text and binary messages with an isFinal flag to
 * the base server events. It also adds a GET request with a writable cancel, and WebSocket connect
 * and disconnect calls that carry the accepted and requested protocol, host and resource.
 */
namespace talvilin
{

/// <summary>
/// Server callbacks for WebSocket connections, built on ITLSServerEvents.
/// </summary>
public interface IWebSocketServerEvents : ITLSServerEvents
{
	void FireAuthAttempt(long ConnectionID, string eventOrReq, string opName, string userInfo, string authInfo, string password, bool[] validCredentials);
	void FireKeepAliveResponse(long ConnectionID);
	void FireTextData(long ConnectionID, string textMessage, bool isFinal);
	void FireBinaryData(long ConnectionID, byte[] binaryMessage, bool isFinal);
	void FireGetRequest(long ConnectionID, string resource, bool[] cancel);

	void FireExternalSign(long connectionID, string keyId, string algorithm, string additionalInfo, string algorithmOID, string[] data);
	void FireWebSocketConnect(long connectionID, string acceptedProtocol, string protocol, string host, string resource);
	void FireWebSocketDisconnect(long connectionID);
}
}
