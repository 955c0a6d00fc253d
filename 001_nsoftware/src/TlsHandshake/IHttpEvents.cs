/*
 * Declares the same twelve HTTP-style callbacks as IHttpBaseEvents with matching signatures, over
 * ISslEvents but without inheriting IHttpBaseEvents. It adds FireReturnURL and FireLaunchBrowser.
 * Each member returns a Task and accepts a CancellationToken.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
public interface IHttpEvents : ISslEvents {
	/// <summary>
	/// responseHeaders and responseBody are string arrays, so a handler can fill their elements and
	/// the caller reads them once the task completes; URLPath and queryString are plain inputs.
	/// </summary>
	Task FireReturnURL(string URLPath, string queryString, string[] responseHeaders, string[] responseBody, CancellationToken cancellationToken);
	/// <summary>
	/// URL and command are arrays as well, so a handler can replace their elements.
	/// </summary>
	Task FireLaunchBrowser(string[] URL, string[] command, CancellationToken cancellationToken);
	Task FireConnected(int statusCode, string description, CancellationToken cancellationToken);
	Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken);
	Task FireDisconnected(int statusCode, string description, CancellationToken cancellationToken);
	Task FireEndTransfer(int direction, CancellationToken cancellationToken);
	Task FireError(int errorCode, string description, CancellationToken cancellationToken);
	Task FireHeader(string field, string value, CancellationToken cancellationToken);
	Task FireRedirect(string location, bool[] accept, CancellationToken cancellationToken);
	Task FireSetCookie(string name, string value, string expires, string domain, string path, bool secure, CancellationToken cancellationToken);
	Task FireStatus(string HTTPVersion, int statusCode, string description, CancellationToken cancellationToken);
	Task FireLog(int logLevel, string message, string logType, CancellationToken cancellationToken);
	Task FireStartTransfer(int direction, CancellationToken cancellationToken);
	Task FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, CancellationToken cancellationToken);
}
}
