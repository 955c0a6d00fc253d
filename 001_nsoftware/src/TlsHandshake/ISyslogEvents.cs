/*
 * Callbacks for errors, incoming packets, connect and disconnect with a remote address and port,
 * connection status, SSL client and server authentication, and SSL status. The interface does not
 * extend ISslEvents, so its SSL members carry the remote endpoint in their own signatures.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
public interface ISyslogEvents {
	Task FireError(int errorCode, string description, CancellationToken cancellationToken);
	/// <summary>
	/// Each packet arrives both split into fields, with facility and severity as a code plus name,
	/// and as raw bytes; conforms is a separate flag.
	/// </summary>
	Task FirePacketIn(int facilityCode, string facility, int severityCode, string severity, string timestamp, string hostname, string message, bool conforms, byte[] packet, string sourceAddress, int sourcePort, CancellationToken cancellationToken);
	Task FireConnected(string remoteAddress, int remotePort, int statusCode, string description, CancellationToken cancellationToken);
	Task FireDisconnected(string remoteAddress, int remotePort, int statusCode, string description, CancellationToken cancellationToken);
	Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken);
	Task FireSSLServerAuthentication(string remoteAddress, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept, CancellationToken cancellationToken);
	/// <summary>
	/// Client authentication has the same shape as the server variant, including an accept array
	/// that a handler can write.
	/// </summary>
	Task FireSSLClientAuthentication(string remoteAddress, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept, CancellationToken cancellationToken);
	Task FireSSLStatus(string remoteAddress, int remotePort, string message, CancellationToken cancellationToken);
}
}
