/*
 * Declares the same twelve HTTP-style callbacks as IHttpBaseEvents with matching signatures, in a
 * different order, on top of ISslEvents. Because it does not inherit IHttpBaseEvents, a type
 * implementing one does not implement the other.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
public interface IHttpResponseEvents : ISslEvents {
	Task FireConnected(int statusCode, string description, CancellationToken cancellationToken);
	Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken);
	Task FireDisconnected(int statusCode, string description, CancellationToken cancellationToken);
	Task FireEndTransfer(int direction, CancellationToken cancellationToken);
	Task FireError(int errorCode, string description, CancellationToken cancellationToken);
	Task FireHeader(string field, string value, CancellationToken cancellationToken);
	Task FireLog(int logLevel, string message, string logType, CancellationToken cancellationToken);
	/// <summary>
	/// A handler can write into the accept array, and the firing code can read it after the task
	/// completes.
	/// </summary>
	Task FireRedirect(string location, bool[] accept, CancellationToken cancellationToken);
	Task FireSetCookie(string name, string value, string expires, string domain, string path, bool secure, CancellationToken cancellationToken);
	Task FireStatus(string HTTPVersion, int statusCode, string description, CancellationToken cancellationToken);
	Task FireStartTransfer(int direction, CancellationToken cancellationToken);
	/// <summary>
	/// bytesTransferred is a long, percentDone an int, and text comes as bytes rather than a
	/// string.
	/// </summary>
	Task FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, CancellationToken cancellationToken);
}
}
