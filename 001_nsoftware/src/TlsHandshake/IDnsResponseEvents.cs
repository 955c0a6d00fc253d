/*
 * Asynchronous DNS response callbacks that do not extend ISslEvents; instead their SSL status and
 * server authentication members carry the remote address and port. Responses report requestId,
 * domain, status, description and an authoritative flag.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
public interface IDnsResponseEvents {
	Task FireError(int errorCode, string description, CancellationToken cancellationToken);
	Task FireResponse(int requestId, string domain, int statusCode, string description, bool authoritative, CancellationToken cancellationToken);
	Task FireLog(int logLevel, string message, string logType, CancellationToken cancellationToken);
	Task FireSSLServerAuthentication(string remoteAddress, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept, CancellationToken cancellationToken);
	Task FireSSLStatus(string remoteAddress, int remotePort, string message, CancellationToken cancellationToken);
}
}
