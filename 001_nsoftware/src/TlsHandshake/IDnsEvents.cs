/*
 * Asynchronous DNS callbacks: errors, completion of a request identified by requestId, and cache
 * entries with record name, type, time to live, data length, section and value.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
public interface IDnsEvents {
	Task FireError(int errorCode, string description, CancellationToken cancellationToken);
	Task FireRequestComplete(int requestId, int statusCode, string description, CancellationToken cancellationToken);
	Task FireDNSCacheEntry(string recordName, int recordType, int timeToLive, int dataLength, string section, string recordValue, string recordInfo, CancellationToken cancellationToken);
}
}
