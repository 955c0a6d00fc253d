/*
 * Callback contract for a calendar client over HTTP with TLS callbacks inherited from ISslEvents2.
 * Besides calendar event details with ETag and data and free/busy ranges, it repeats the HTTP
 * callbacks for connection, headers, redirects, cookies, status line, transfer progress, errors
 * and logging.
 */
namespace App.Cryptography{
/// <summary>
/// FireRedirect takes a bool array; arrays are passed by reference, so the handler can write its
/// element and the caller sees the change.
/// </summary>
public interface ICalDavEvents:ISslEvents2{void FireEventDetails(string resourceURI ,string responseStatus ,string ETag ,string calendarData);void FireFreeBusy(
string busyType ,string busyRange);void FireConnected(int statusCode ,string description);void FireConnectionStatus(string connectionEvent ,int statusCode
,string description);void FireDisconnected(int statusCode ,string description);void FireHeader(string field ,string value);void FireRedirect(
string location ,bool[] accept );void FireSetCookie(string name ,string value ,string expires ,string domain ,string path ,bool secure);void FireStatus(
string HTTPVersion ,int statusCode ,string description);void FireStartTransfer(int direction);void FireTransfer(int direction ,long bytesTransferred
 ,int percentDone ,byte[] text);void FireEndTransfer(int direction);void FireError(int errorCode ,string description);void FireLog(int logLevel
 ,string message ,string logType);}}
