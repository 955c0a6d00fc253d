/*
 * Callbacks for an address expansion exchange: each expanded address, connection status, protocol
 * trace by direction, transfer start, progress with bytes and end, and errors.
 */
namespace TlsHandshake{
public interface IExpandEvents:ISslEvents{void FireConnectionStatus(string connectionEvent ,int statusCode ,string description);void FireExpand(string address
);void FirePITrail(int direction ,string message);void FireStartTransfer(int direction);void FireTransfer(int direction ,long bytesTransferred
 ,int percentDone ,byte[] text);void FireEndTransfer(int direction);void FireError(int errorCode ,string description);}}
