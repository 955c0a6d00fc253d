/*
 * Connection callbacks on top of ISslEvents: connect, status, incoming data, disconnect, errors
 * and readiness to send.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
public interface ILineEvents : ISslEvents {
	Task FireConnected(int statusCode, string description, CancellationToken cancellationToken);
	Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken);
	/// <summary>
	/// text arrives as raw bytes with EOL passed as a separate bool.
	/// </summary>
	Task FireDataIn(byte[] text, bool EOL, CancellationToken cancellationToken);
	Task FireDisconnected(int statusCode, string description, CancellationToken cancellationToken);
	Task FireError(int errorCode, string description, CancellationToken cancellationToken);
	Task FireReadyToSend(CancellationToken cancellationToken);
}
}
