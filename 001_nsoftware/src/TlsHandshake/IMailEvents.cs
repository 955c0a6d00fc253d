/*
 * Mail retrieval callbacks over ISslEvents: connection status, headers, message list entries with
 * number, UID and size, protocol trace, transfer progress carrying bytes and an end-of-line flag,
 * and errors.
 */
namespace TlsHandshake{
public interface IMailEvents:ISslEvents{void FireConnectionStatus(string connectionEvent ,int statusCode ,string description);void FireHeader(string field
 ,string value);void FireMessageList(int messageNumber ,string messageUID ,int messageSize);void FirePITrail(int direction ,string message);
void FireStartTransfer(int direction);void FireTransfer(int direction ,long bytesTransferred ,int percentDone ,byte[] text ,bool EOL);void FireEndTransfer
(int direction);void FireError(int errorCode ,string description);}}
