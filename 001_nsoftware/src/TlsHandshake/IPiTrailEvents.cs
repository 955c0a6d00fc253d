/*
 * Protocol-traced exchange callbacks: connection status, errors, trace lines by direction, and
 * transfer start, progress with bytes, and end.
 */
namespace TlsHandshake{
public interface IPiTrailEvents:ISslEvents{void FireConnectionStatus(string connectionEvent ,int statusCode ,string description);void FireError(int errorCode
 ,string description);void FirePITrail(int direction ,string message);void FireStartTransfer(int direction);void FireTransfer(int direction
 ,long bytesTransferred ,int percentDone ,byte[] text);void FireEndTransfer(int direction);}}
