/*
 * Adds the server side to IWebSocketEvents: a connection with key, subprotocol and extensions,
 * text and binary data flagged Last, keep-alive replies and disconnect.
 */
using Core;
using System;
namespace App.OfficeEncryption {

public interface IWebSocketServerEvents : IWebSocketEvents {
	void FireKeepAliveResponse();
	void FireTextData(string Text, bool Last);
	void FireBinaryData(byte[] Buffer, bool Last);
	void FireConnect(string Key, string SubProtocol, string Extensions);
	void FireDisconnect();
}

} // end of namespace App.OfficeEncryption
