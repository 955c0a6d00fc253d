namespace talvilin
{

/// <summary>
/// Client-side WebSocket callbacks, built on ITLSClientEvents.
/// </summary>
public interface IWebSocketClientEvents : ITLSClientEvents
{
	void  FireKeepAliveResponse();
	/// <summary>
	/// isFinal marks the last fragment of the message.
	/// </summary>
	void  FireTextData(string textMessage, bool isFinal);
	void  FireBinaryData(byte[] binaryMessage, bool isFinal);
	void  FireConnect(string acceptedProtocol, string protocol, string resource);
	void  FireDisconnect();
}
}
