/*
 * Event contract on top of ISslEvents for connection status, errors, PITrail messages with a
 * direction, transfer start, progress and end, browser launch and logging, each returning a Task
 * so handlers can be awaited.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
public interface IBrowserTransferEvents : ISslEvents {
	Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken);
	Task FireError(int errorCode, string description, CancellationToken cancellationToken);
	Task FirePITrail(int direction, string message, CancellationToken cancellationToken);
	Task FireStartTransfer(int direction, CancellationToken cancellationToken);
	Task FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, CancellationToken cancellationToken);
	Task FireEndTransfer(int direction, CancellationToken cancellationToken);
	/// <summary>
	/// URL and command are string arrays, so a handler can overwrite their elements and the caller
	/// can read the new values once the task completes.
	/// </summary>
	Task FireLaunchBrowser(string[] URL, string[] command, CancellationToken cancellationToken);
	Task FireLog(int logLevel, string message, string logType, CancellationToken cancellationToken);
}
}
