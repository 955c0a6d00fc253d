// Absent from the first commit, written from their callers (Core.HttpsClientSettings raises them; the Authenticode
// engines' OnTlsCertValidate/OnTlsHandshake/OnTlsEstablished handle them).
namespace Core
{
	public delegate void ServerCertValidateEvent(string Host, string Address, bool[] Accept);

	public delegate void HostAbortEvent(string Host, bool[] Abort);

	public delegate void TlsEstablishedEvent(string Host, string Version, string CipherSuite, byte[] ConnectionId, bool[] Abort);
}
