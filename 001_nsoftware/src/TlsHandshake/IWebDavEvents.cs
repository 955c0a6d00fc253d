/*
 * Callbacks on top of ISslEvents with the same twelve HTTP-style members as IHttpBaseEvents,
 * declared here rather than inherited, plus directory listing and resource property callbacks.
 * Each returns a Task and takes a CancellationToken.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
public interface IWebDavEvents : ISslEvents {
	Task FireConnected(int statusCode, string description, CancellationToken cancellationToken);
	Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken);
	Task FireDisconnected(int statusCode, string description, CancellationToken cancellationToken);
	Task FireHeader(string field, string value, CancellationToken cancellationToken);
	Task FireRedirect(string location, bool[] accept, CancellationToken cancellationToken);
	Task FireSetCookie(string name, string value, string expires, string domain, string path, bool secure, CancellationToken cancellationToken);
	Task FireStatus(string HTTPVersion, int statusCode, string description, CancellationToken cancellationToken);
	Task FireLog(int logLevel, string message, string logType, CancellationToken cancellationToken);
	/// <summary>
	/// contentLength is a long; the other entry fields, lastModified included, arrive as strings.
	/// </summary>
	Task FireDirList(string resourceURI, string displayName, string contentLanguage, long contentLength, string contentType, string lastModified, CancellationToken cancellationToken);
	/// <summary>
	/// All properties of a resource arrive together in one string next to its URI.
	/// </summary>
	Task FireResourceProperties(string resourceURI, string resourceProperties, CancellationToken cancellationToken);
	Task FireStartTransfer(int direction, CancellationToken cancellationToken);
	Task FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, CancellationToken cancellationToken);
	Task FireEndTransfer(int direction, CancellationToken cancellationToken);
	Task FireError(int errorCode, string description, CancellationToken cancellationToken);
}
}
