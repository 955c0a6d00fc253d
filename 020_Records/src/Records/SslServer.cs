namespace Records {

// Stands in for the SslServer of ConnectionServer.cs, which stays out of the build: its DTLS sessions (DtlsConnection2
// and the TLS/DTLS record and handshake stack) are not in it. Written from SnmpSession's calls: the plain UDP path of
// that class (datagrams go to OnData) and its SSL settings; DTLS itself is refused on activation.
internal class SslServer : SslServerBase {
	private bool allowResume = false;
	private bool sslEnabled = false;
	private Certificate2 serverCertificate = null;
	private Certificate2 clientCertificate = null;

	public SslServer(object owner, object syncRoot) : base(owner, syncRoot) {}

	public virtual void SetSslEnabled(bool value) {
		if (value == sslEnabled) return;
		if (IsSocketOpen()) throw new EngineException(117, "Cannot change the SSLEnabled when control is Active.");
		sslEnabled = value;
	}

	public virtual bool IsSslEnabled() { return sslEnabled; }
	public virtual void SetAllowResume(bool value) { allowResume = value; }
	public virtual bool GetAllowResume() { return allowResume; }
	public virtual void SetServerCertificate(Certificate2 certificate) { serverCertificate = certificate; }
	public virtual Certificate2 GetServerCertificate() { return serverCertificate; }
	public virtual void SetClientCertificate(Certificate2 certificate) { clientCertificate = certificate; }
	public virtual Certificate2 GetClientCertificate() { return clientCertificate; }

	// The peer certificate of the DTLS session to the remote host: there is no such session here.
	public virtual Certificate2 GetActiveCertificate() { return null; }

	public override void SetEnabledState(bool enabled) {
		if (enabled && sslEnabled && !IsSocketOpen()) throw new EngineException(702, "DTLS is not available: the TLS/DTLS stack is not in this build.");
		base.SetEnabledState(enabled);
	}

	public override void ReceiveData(byte[] data, string address, int port) {
		OnData("", address, port, data);
	}

	protected internal virtual void OnData(string connectionId, string address, int port, byte[] data) {}
}

// Written from its callers (SslServer, SnmpSession, the components' Certificate): the engine's certificate. Nothing in
// the build reads or makes one (the certificate stack is left out), so it carries nothing.
internal sealed class Certificate2 {
}
}
