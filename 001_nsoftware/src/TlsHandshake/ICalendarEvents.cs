/*
 * Event contract on top of ISslEvents that reports event details (resource URI, status, ETag,
 * calendar data, summary) and free-busy ranges. It also carries HTTP-style connection lifecycle,
 * header, redirect, cookie, status, transfer, error and log callbacks. Each member returns a Task
 * and takes a CancellationToken as its last parameter.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
public interface ICalendarEvents : ISslEvents {
	Task FireEventDetails(string resourceURI, string responseStatus, string ETag, string calendarData, string summary, CancellationToken cancellationToken);
	Task FireFreeBusy(string busyType, string busyRange, CancellationToken cancellationToken);
	Task FireConnected(int statusCode, string description, CancellationToken cancellationToken);
	Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken);
	Task FireDisconnected(int statusCode, string description, CancellationToken cancellationToken);
	Task FireHeader(string field, string value, CancellationToken cancellationToken);
	/// <summary>
	/// accept is a bool array, so a handler can write a decision into it that the firing code can
	/// read after awaiting the task.
	/// </summary>
	Task FireRedirect(string location, bool[] accept, CancellationToken cancellationToken);
	/// <summary>
	/// expires, domain and path arrive as plain strings; only secure is typed, as a bool.
	/// </summary>
	Task FireSetCookie(string name, string value, string expires, string domain, string path, bool secure, CancellationToken cancellationToken);
	Task FireStatus(string HTTPVersion, int statusCode, string description, CancellationToken cancellationToken);
	Task FireStartTransfer(int direction, CancellationToken cancellationToken);
	/// <summary>
	/// bytesTransferred is a long, so counts beyond int range fit, while percentDone stays an int.
	/// </summary>
	Task FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, CancellationToken cancellationToken);
	Task FireEndTransfer(int direction, CancellationToken cancellationToken);
	Task FireError(int errorCode, string description, CancellationToken cancellationToken);
	Task FireLog(int logLevel, string message, string logType, CancellationToken cancellationToken);
}
}
