// Absent from the first commit: the event sink of the WebSocket client engine (Core.HttpWebSocketClient,
// Core.WebSocketReaderThread), written from its callers; the public WebSocketClient implements it.
namespace Core
{
	public interface IWebSocketEvents : ITlsEvents2
	{
		void FireBinaryData(byte[] Buffer, bool Last);
		void FireConnect(string Key, string SubProtocol, string Extensions);
		void FireDisconnect();
		void FireKeepAliveResponse();
		void FireTextData(string Text, bool Last);
	}
}
