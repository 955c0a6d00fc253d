/*
 * Calendar client callbacks built on ISslEvents, with the same members as ICalDavEvents: event
 * details with ETag and calendar data, free/busy ranges, and the HTTP lifecycle, header, redirect,
 * cookie, status, transfer, error and log callbacks.
 */
namespace TlsHandshake{
/// <summary>
/// FireRedirect carries a bool array the handler can write to; the caller holds the same array, so
/// it sees the written value.
/// </summary>
public interface ICalendarEvents:ISslEvents{void FireEventDetails(string resourceURI ,string responseStatus ,string ETag ,string calendarData);void FireFreeBusy
(string busyType ,string busyRange);void FireConnected(int statusCode ,string description);void FireConnectionStatus(string connectionEvent ,int
 statusCode ,string description);void FireDisconnected(int statusCode ,string description);void FireHeader(string field ,string value);void FireRedirect
(string location ,bool[] accept );void FireSetCookie(string name ,string value ,string expires ,string domain ,string path ,bool secure);void FireStatus
(string HTTPVersion ,int statusCode ,string description);void FireStartTransfer(int direction);void FireTransfer(int direction ,long bytesTransferred
 ,int percentDone ,byte[] text);void FireEndTransfer(int direction);void FireError(int errorCode ,string description);void FireLog(int logLevel
 ,string message ,string logType);}}
