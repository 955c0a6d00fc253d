/*
 * Transfer callbacks: start and end by direction, progress with a long byte count, percentage and
 * data bytes, and errors.
 */
namespace TlsHandshake{
public interface ITransferEvents{void FireError(int errorCode ,string description);void FireStartTransfer(int direction);void FireTransfer(int direction
 ,long bytesTransferred ,int percentDone ,byte[] text);void FireEndTransfer(int direction);}}
