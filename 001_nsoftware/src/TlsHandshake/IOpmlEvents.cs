/*
 * Callbacks on top of ISslEvents with the same twelve HTTP-style members as IHttpBaseEvents,
 * declared here rather than inherited, plus FireOPMLHeader and FireOPMLOutline. Each returns a
 * Task and takes a CancellationToken as its last parameter.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
public interface IOpmlEvents : ISslEvents {
	Task FireConnected(int statusCode, string description, CancellationToken cancellationToken);
	Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken);
	Task FireDisconnected(int statusCode, string description, CancellationToken cancellationToken);
	Task FireHeader(string field, string value, CancellationToken cancellationToken);
	Task FireRedirect(string location, bool[] accept, CancellationToken cancellationToken);
	Task FireSetCookie(string name, string value, string expires, string domain, string path, bool secure, CancellationToken cancellationToken);
	Task FireStatus(string HTTPVersion, int statusCode, string description, CancellationToken cancellationToken);
	Task FireLog(int logLevel, string message, string logType, CancellationToken cancellationToken);
	Task FireStartTransfer(int direction, CancellationToken cancellationToken);
	Task FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, CancellationToken cancellationToken);
	Task FireEndTransfer(int direction, CancellationToken cancellationToken);
	Task FireError(int errorCode, string description, CancellationToken cancellationToken);
	/// <summary>
	/// The field and value pair matches FireHeader's, but arrives through this separate callback.
	/// </summary>
	Task FireOPMLHeader(string field, string value, CancellationToken cancellationToken);
	/// <summary>
	/// level is the only int; the remaining outline values, created included, arrive as strings.
	/// </summary>
	Task FireOPMLOutline(int level, string text, string typeName, string title, string URL, string XMLURL, string HTMLURL, string created, string description, string otherAttrs, CancellationToken cancellationToken);
}
}
