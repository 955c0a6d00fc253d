/*
 * Callback contract for an HTTP client with TLS callbacks from ISslEvents2, covering connection
 * lifecycle, status line and headers, cookies, redirects, transfer start, progress and end,
 * logging and errors. Here FireTransfer hands over the transferred bytes as well, unlike the
 * count-only form in IHttpEvents2.
 */
namespace App.Cryptography{
public interface IHttpClientEvents2:ISslEvents2{void FireConnected(int statusCode ,string description);void FireConnectionStatus(string connectionEvent ,int statusCode
,string description);void FireDisconnected(int statusCode ,string description);void FireEndTransfer(int direction);void FireError(int errorCode
 ,string description);void FireHeader(string field ,string value);void FireLog(int logLevel ,string message ,string logType);void FireRedirect(
string location ,bool[] accept);void FireSetCookie(string name ,string value ,string expires ,string domain ,string path ,bool secure);void FireStartTransfer(
int direction);void FireStatus(string HTTPVersion ,int statusCode ,string description);void FireTransfer(int direction ,long bytesTransferred
 ,int percentDone ,byte[] text);}}
