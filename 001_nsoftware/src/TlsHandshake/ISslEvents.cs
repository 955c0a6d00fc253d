/*
 * Base SSL callbacks that the other event contracts here extend: status messages and server
 * certificate checks with a writable accept array.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
public interface ISslEvents {
	Task FireSSLStatus(string message, CancellationToken cancellationToken);
	Task FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept, CancellationToken cancellationToken);
}
}
