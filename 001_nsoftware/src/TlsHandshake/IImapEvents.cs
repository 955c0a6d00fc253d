using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
	// Absent event interface of the asynchronous IMAP's engine, written from its callers: the IMAP component's Fire
	// methods (the sync twin is CertificateTools.IMailEvents; TlsHandshake/EventInterfaces.cs holds a void-returning
	// copy that is not built).
	public interface IImapEvents : ISslEvents {
		Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken);
		Task FireEndTransfer(int direction, CancellationToken cancellationToken);
		Task FireError(int errorCode, string description, CancellationToken cancellationToken);
		Task FireHeader(string field, string value, CancellationToken cancellationToken);
		Task FireIdleInfo(string message, bool[] cancel, CancellationToken cancellationToken);
		Task FireLaunchBrowser(string[] URL, string[] command, CancellationToken cancellationToken);
		Task FireLog(int logLevel, string message, string logType, CancellationToken cancellationToken);
		Task FireMailboxACL(string mailbox, string user, string rights, CancellationToken cancellationToken);
		Task FireMailboxList(string mailbox, string separator, string flags, CancellationToken cancellationToken);
		Task FireMessageInfo(string messageId, string subject, string messageDate, string from, string flags, long size, CancellationToken cancellationToken);
		Task FireMessagePart(string partId, long size, string contentType, string fileName, string contentEncoding, string parameters, string multipartMode, string contentId, string contentDisposition, CancellationToken cancellationToken);
		Task FirePITrail(int direction, string message, CancellationToken cancellationToken);
		Task FireStartTransfer(int direction, CancellationToken cancellationToken);
		Task FireTransfer(int direction, long bytesTransferred, int percentDone, string text, CancellationToken cancellationToken);
	}
}
