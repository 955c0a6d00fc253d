/*
 * HTTP client callbacks over ISslEvents matching IHttpEvents2: lifecycle, headers, redirects,
 * cookies, status line, transfer start and end, logging and errors. FireTransfer carries only
 * direction, a long byte count and a percentage, not the bytes.
 */
namespace TlsHandshake{
public interface IHttpTransferEvents:ISslEvents{void FireConnected(int statusCode ,string description);void FireConnectionStatus(string connectionEvent ,int statusCode
,string description);void FireDisconnected(int statusCode ,string description);void FireHeader(string field ,string value);void FireRedirect
(string location ,bool[] accept );void FireSetCookie(string name ,string value ,string expires ,string domain ,string path ,bool secure);void FireStatus(
string HTTPVersion ,int statusCode ,string description);void FireStartTransfer(int direction);void FireTransfer(int direction ,long bytesTransferred
 ,int percentDone);void FireEndTransfer(int direction);void FireError(int errorCode ,string description);void FireLog(int logLevel ,string
 message ,string logType);}}
