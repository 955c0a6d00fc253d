/*
 * Multipart callbacks for progress percentage, errors, and headers whose value arrives as bytes,
 * tagged with the part index.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
public interface IMultipartEvents {
	Task FireProgress(int percentDone, CancellationToken cancellationToken);
	Task FireError(int errorCode, string description, CancellationToken cancellationToken);
	Task FireHeader(int partIndex, string field, byte[] value, CancellationToken cancellationToken);
}
}
