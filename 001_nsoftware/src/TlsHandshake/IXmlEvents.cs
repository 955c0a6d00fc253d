/*
 * Callbacks on top of ISslEvents with the same twelve HTTP-style members as IHttpBaseEvents,
 * declared here rather than inherited. It adds parser callbacks for characters, comments, start
 * and end elements, prefix mappings, entity evaluation, ignorable whitespace, meta text, PI and
 * special sections. Each returns a Task and takes a CancellationToken, so a handler can await work
 * per parsed item.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
public interface IXmlEvents : ISslEvents {
	Task FireConnected(int statusCode, string description, CancellationToken cancellationToken);
	Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken);
	Task FireDisconnected(int statusCode, string description, CancellationToken cancellationToken);
	Task FireHeader(string field, string value, CancellationToken cancellationToken);
	Task FireRedirect(string location, bool[] accept, CancellationToken cancellationToken);
	Task FireSetCookie(string name, string value, string expires, string domain, string path, bool secure, CancellationToken cancellationToken);
	Task FireStatus(string HTTPVersion, int statusCode, string description, CancellationToken cancellationToken);
	Task FireLog(int logLevel, string message, string logType, CancellationToken cancellationToken);
	Task FireCharacters(string text, CancellationToken cancellationToken);
	Task FireComment(string text, CancellationToken cancellationToken);
	/// <summary>
	/// End and start elements share one parameter shape: nameSpace, element, QName and the isEmpty
	/// flag.
	/// </summary>
	Task FireEndElement(string nameSpace, string element, string QName, bool isEmpty, CancellationToken cancellationToken);
	/// <summary>
	/// Ending a prefix mapping passes only the prefix, while starting one also passes its URI.
	/// </summary>
	Task FireEndPrefixMapping(string prefix, CancellationToken cancellationToken);
	Task FireEndTransfer(int direction, CancellationToken cancellationToken);
	Task FireError(int errorCode, string description, CancellationToken cancellationToken);
	/// <summary>
	/// value is a string array, so a handler can place a replacement in it for the caller to read
	/// after awaiting.
	/// </summary>
	Task FireEvalEntity(string entity, string[] value, CancellationToken cancellationToken);
	Task FireIgnorableWhitespace(string text, CancellationToken cancellationToken);
	Task FireMeta(string text, CancellationToken cancellationToken);
	Task FirePI(string text, CancellationToken cancellationToken);
	/// <summary>
	/// Special sections come as a sectionId together with their text.
	/// </summary>
	Task FireSpecialSection(string sectionId, string text, CancellationToken cancellationToken);
	Task FireStartElement(string nameSpace, string element, string QName, bool isEmpty, CancellationToken cancellationToken);
	Task FireStartPrefixMapping(string prefix, string URI, CancellationToken cancellationToken);
	Task FireStartTransfer(int direction, CancellationToken cancellationToken);
	Task FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, CancellationToken cancellationToken);
}
}
