/*
 * HTTP-style callbacks on top of ISslEvents: connection lifecycle, response headers, redirects,
 * cookies, the status line with its HTTP version, logging, transfer start, progress and end, and
 * errors. Every member returns a Task and takes a CancellationToken last, so implementers can
 * await work and honor cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
public interface IHttpBaseEvents : ISslEvents {
	Task FireConnected(int statusCode, string description, CancellationToken cancellationToken);
	Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken);
	Task FireDisconnected(int statusCode, string description, CancellationToken cancellationToken);
	Task FireHeader(string field, string value, CancellationToken cancellationToken);
	/// <summary>
	/// accept is a bool array, so a handler can store its choice in an element that the firing code
	/// reads after awaiting.
	/// </summary>
	Task FireRedirect(string location, bool[] accept, CancellationToken cancellationToken);
	Task FireSetCookie(string name, string value, string expires, string domain, string path, bool secure, CancellationToken cancellationToken);
	Task FireStatus(string HTTPVersion, int statusCode, string description, CancellationToken cancellationToken);
	Task FireLog(int logLevel, string message, string logType, CancellationToken cancellationToken);
	Task FireStartTransfer(int direction, CancellationToken cancellationToken);
	/// <summary>
	/// direction and percentDone are ints; bytesTransferred is a long and text arrives as raw
	/// bytes.
	/// </summary>
	Task FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, CancellationToken cancellationToken);
	Task FireEndTransfer(int direction, CancellationToken cancellationToken);
	Task FireError(int errorCode, string description, CancellationToken cancellationToken);
}
}
