/*
 * Asynchronous datagram callbacks: received bytes with source address and port, errors, and
 * readiness to send.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
public interface IDatagramEvents {
	Task FireDataIn(byte[] datagram, string sourceAddress, int sourcePort, CancellationToken cancellationToken);
	Task FireError(int errorCode, string description, CancellationToken cancellationToken);
	Task FireReadyToSend(CancellationToken cancellationToken);
}
}
