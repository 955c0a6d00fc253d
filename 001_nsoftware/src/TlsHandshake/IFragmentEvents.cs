/*
 * Combines IStorageListEvents, IBaseEventSink and ISslEvents and adds fragment completion, whose
 * interrupt array a handler can set.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
public interface IFragmentEvents : IStorageListEvents, IBaseEventSink, ISslEvents {
	Task FireFragmentComplete(int fragmentNumber, int fragmentCount, bool[] interrupt, CancellationToken cancellationToken);
}
}
