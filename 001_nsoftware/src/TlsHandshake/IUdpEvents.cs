using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
	// Absent event interface of the asynchronous MCast component, written from its caller
	// (MulticastChannel relays received datagrams and errors through it).
	public interface IUdpEvents {
		Task FireDataIn(byte[] datagram, string sourceAddress, int sourcePort, CancellationToken cancellationToken);
		Task FireError(int errorCode, string description, CancellationToken cancellationToken);
	}
}
