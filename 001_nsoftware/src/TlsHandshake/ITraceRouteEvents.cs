/*
 * Internal route-tracing callbacks: errors, each hop's address and duration, and hop name
 * resolution keyed by hop number.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
internal interface ITraceRouteEvents {
	Task FireError(int errorCode, string description, CancellationToken cancellationToken);
	Task FireHop(int hopNumber, string hostAddress, int duration, CancellationToken cancellationToken);
	Task FireHopResolved(int hopNumber, int statusCode, string hopHostName, CancellationToken cancellationToken);
}
}
