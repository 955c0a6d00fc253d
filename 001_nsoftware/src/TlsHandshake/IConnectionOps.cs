/*
 * Internal contract for asynchronous operations on a DtlsConnection: sending a response, a status
 * line, data or binary bytes, and notifying status, errors, a name and SSL authentication.
 * Shutdown is the only member that takes no connection. Every member returns a Task and takes a
 * CancellationToken.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
internal interface IConnectionOps {
	Task SendResponse(DtlsConnection connection, int code, string text, CancellationToken cancellationToken);
	Task SendStatusLine(DtlsConnection connection, int code, string text, CancellationToken cancellationToken);
	Task SendData(DtlsConnection connection, byte[] data, CancellationToken cancellationToken);
	Task SendBinary(DtlsConnection connection, byte[] data, CancellationToken cancellationToken);
	Task Shutdown(CancellationToken cancellationToken);
	Task NotifyStatus(DtlsConnection connection, int code, string text, string detail, CancellationToken cancellationToken);
	Task NotifyError(DtlsConnection connection, int code, string description, CancellationToken cancellationToken);
	Task NotifyName(DtlsConnection connection, string name, CancellationToken cancellationToken);
	/// <summary>
	/// accept is an array so the implementation can write a decision into it for the caller to read
	/// after the task completes.
	/// </summary>
	Task NotifySslAuthentication(DtlsConnection connection, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept, CancellationToken cancellationToken);
}
}
