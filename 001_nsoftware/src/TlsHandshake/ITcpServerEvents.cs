/*
 * Server-side callbacks extending IConnectionEventSink, where every member except
 * FireConnectionRequest is keyed by a connectionId string.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
public interface ITcpServerEvents : IConnectionEventSink {
	Task FireConnected(string connectionId, int statusCode, string description, CancellationToken cancellationToken);
	/// <summary>
	/// Instead of a connectionId, the request carries address and port, and a handler can write
	/// into accept before the task completes.
	/// </summary>
	Task FireConnectionRequest(string address, int port, bool[] accept, CancellationToken cancellationToken);
	Task FireDataIn(string connectionId, byte[] text, bool EOL, CancellationToken cancellationToken);
	Task FireDisconnected(string connectionId, int statusCode, string description, CancellationToken cancellationToken);
	Task FireError(string connectionId, int errorCode, string description, CancellationToken cancellationToken);
	Task FireReadyToSend(string connectionId, CancellationToken cancellationToken);
}
}
