/*
 * WebSocket server callbacks keyed by connection id over ISslServerEvents. The open request passes
 * URI, host, origin, extensions and request headers, plus arrays for protocol, status code and
 * response headers that the handler can write to. Data frames carry a type and end-of-message and
 * end-of-line flags, and pings carry a payload with a response flag.
 */
namespace TlsHandshake{
public interface IWebSocketEvents:ISslServerEvents{void FireWebSocketOpenRequest(string connectionId ,string requestURI ,string host ,string origin ,string[] protocol
,string extensions ,string requestHeaders ,int[] statusCode ,string[] responseHeaders);void FireConnected(string connectionId);void FireDataIn
(string connectionId ,int type ,byte[] text ,bool isEOM ,bool EOL);void FirePing(string connectionId ,byte[] payload ,bool response);void FireDisconnected
(string connectionId ,int statusCode ,string description);void FireConnectionRequest(string address ,int port ,bool[] accept);void FireError
(string connectionId ,int errorCode ,string description);void FireReadyToSend(string connectionId);void FireLog(string connectionId ,int logLevel
 ,string message ,string logType);}}
