/*
 * Transfer callbacks over ISslEvents: start, end, headers, log, errors, chunked transfer with
 * bytes, and progress giving bytes so far and total bytes alongside the percentage.
 */
namespace TlsHandshake{
public interface IProgressTransferEvents:ISslEvents{void FireEndTransfer(int direction);void FireError(int errorCode ,string description);void FireHeader(string field
,string value);void FireLog(int logLevel ,string message ,string logType);void FireProgress(int direction ,long bytesTransferred ,long totalBytes
 ,int percentDone);void FireStartTransfer(int direction);void FireTransfer(int direction ,long bytesTransferred ,int percentDone ,byte[] text
);}}
