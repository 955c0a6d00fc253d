using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
	// Absent event interface of the POP engine (Pop3Session's listener), written from its callers: the POP component's
	// Fire methods that Pop3Session raises.
	public interface IPop3Events : ISslEvents {
		Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken);
		Task FireEndTransfer(int direction, CancellationToken cancellationToken);
		Task FireError(int errorCode, string description, CancellationToken cancellationToken);
		Task FireHeader(string field, string value, CancellationToken cancellationToken);
		Task FireLaunchBrowser(string[] URL, string[] command, CancellationToken cancellationToken);
		Task FireLog(int logLevel, string message, string logType, CancellationToken cancellationToken);
		Task FireMessageList(int messageNumber, string messageUID, int messageSize, CancellationToken cancellationToken);
		Task FirePITrail(int direction, string message, CancellationToken cancellationToken);
		Task FireStartTransfer(int direction, CancellationToken cancellationToken);
		Task FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool EOL, CancellationToken cancellationToken);
	}
}
