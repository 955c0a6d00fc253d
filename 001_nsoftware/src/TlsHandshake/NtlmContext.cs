namespace TlsHandshake {
	// The proxy login context of the asynchronous channel (ProxyTunnel's NTLM/Negotiate tokens), under the
	// names it calls: the synchronous core's authenticator (CertificateTools.NtlmAuthenticator), which
	// TcpClientControl creates and sets in the same order.
	internal class NtlmContext : CertificateTools.NtlmAuthenticator {
		public NtlmContext(bool serverSide, bool useSystem, bool extendedProtection) : base(serverSide, useSystem, extendedProtection) { }
		public void SetAllowRenegotiation(bool value) { SetUseNtlmV2(value); }
		public void SetAllowDelegation(bool value) { SetOption(value); }
		public void SetCertificate(Certificate2 value) { SetServerCertificate(value); }
		public void SetMutualAuth(bool value) { SetNoLmResponse(value); }
		public string GetUserName() { return GetCurrentUser(); }
		public string GetKerberosLog() { return GetLog(); }
		public string GetSessionId() { return GetLog(); }
		public byte[] Unwrap(byte[] message, int flags, bool[] done) { return ProcessChallenge(message, flags, done); }
	}
}
