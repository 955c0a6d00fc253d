/*
 * Declares the same members with the same signatures as IBrowserTransferEvents, also over
 * ISslEvents: connection status, errors, PITrail with a direction, transfer start, progress and
 * end, browser launch and logging.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
public interface ITransferEvents : ISslEvents {
	Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken);
	Task FireError(int errorCode, string description, CancellationToken cancellationToken);
	Task FirePITrail(int direction, string message, CancellationToken cancellationToken);
	Task FireStartTransfer(int direction, CancellationToken cancellationToken);
	Task FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, CancellationToken cancellationToken);
	Task FireEndTransfer(int direction, CancellationToken cancellationToken);
	/// <summary>
	/// A handler can change the URL and command elements, and the caller can read them after
	/// awaiting.
	/// </summary>
	Task FireLaunchBrowser(string[] URL, string[] command, CancellationToken cancellationToken);
	Task FireLog(int logLevel, string message, string logType, CancellationToken cancellationToken);
}
}
