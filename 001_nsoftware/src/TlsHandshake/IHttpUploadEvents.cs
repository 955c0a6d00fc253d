/*
 * HTTP-style callbacks on top of ISslEvents: the same twelve members as IHttpBaseEvents, declared
 * here rather than inherited, plus FireUploadProgress. Each returns a Task and takes a
 * CancellationToken.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
public interface IHttpUploadEvents : ISslEvents {
	Task FireConnected(int statusCode, string description, CancellationToken cancellationToken);
	Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken);
	Task FireDisconnected(int statusCode, string description, CancellationToken cancellationToken);
	Task FireHeader(string field, string value, CancellationToken cancellationToken);
	/// <summary>
	/// The accept array lets a handler store a decision for the firing code to read after awaiting.
	/// </summary>
	Task FireRedirect(string location, bool[] accept, CancellationToken cancellationToken);
	Task FireSetCookie(string name, string value, string expires, string domain, string path, bool secure, CancellationToken cancellationToken);
	/// <summary>
	/// Upload progress carries only a percentage, unlike FireTransfer, which also passes direction,
	/// byte count and data.
	/// </summary>
	Task FireUploadProgress(int percentDone, CancellationToken cancellationToken);
	Task FireStatus(string HTTPVersion, int statusCode, string description, CancellationToken cancellationToken);
	Task FireStartTransfer(int direction, CancellationToken cancellationToken);
	Task FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, CancellationToken cancellationToken);
	Task FireEndTransfer(int direction, CancellationToken cancellationToken);
	Task FireError(int errorCode, string description, CancellationToken cancellationToken);
	Task FireLog(int logLevel, string message, string logType, CancellationToken cancellationToken);
}
}
