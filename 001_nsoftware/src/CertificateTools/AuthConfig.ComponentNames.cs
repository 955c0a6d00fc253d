namespace CertificateTools {
  // The names the mail/file components (SMTP, POP, IMAP, FTP, Telnet, RCP, HTMLMailer, FileMailer) call their
  // AuthConfig engine by, each mapped onto the TcpClientControl/AuthConfig member that holds the value (as
  // HttpClient2 maps its own).
  internal partial class AuthConfig {
    private string productName, buildNumber;
    public void SetProductName(string value) { productName = value; }
    public void SetBuildNumber(string value) { buildNumber = value; }
    // The part limit the mailers (MimeMailer, MimeMailer2) hand to the MIME engines they create (MaxParts).
    protected internal int mimeOptions = 100;
    protected internal int _GVF() { return mimeOptions; }
    public int GetAuthMechanism() { return authMechanism; }
    public FirewallSettings GetFirewall() { return GetFirewallSettings(); }
    public void SetFirewall(FirewallSettings value) { SetFirewallSettings(value); }
    public string GetLastReply() { return lastReply; }
    public Certificate2 GetSslAcceptServerCert() { return GetExpectedServerCertificate(); }
    public void SetSslAcceptServerCert(Certificate2 value) { SetExpectedServerCertificate(value); }
    public Certificate2 GetSslCert() { return GetSslCertificate(); }
    public void SetSslCert(Certificate2 value) { SetSslCertificate(value); }
    public bool GetSslEnabled() { return IsSslEnabled(); }
    public Certificate2 GetSslServerCert() { return GetServerCertificate(); }
    public Certificate2 GetAcceptServerCert() { return GetExpectedServerCertificate(); }
    public void SetAcceptServerCert(Certificate2 value) { SetExpectedServerCertificate(value); }
    public Certificate2 GetServerCert() { return GetServerCertificate(); }
    // FTP's names of the same values.
    public bool GetSSLEnabled() { return IsSslEnabled(); }
    public void SetSSLEnabled(bool value) { SetSslEnabled(value); }
    public int GetSSLProvider() { return GetSslProviderIndex(); }
    public void SetSSLProvider(int value) { SetSslProviderIndex(value); }
    public int GetSSLStartMode() { return GetSslStartMode(); }
    public void SetSSLStartMode(int value) { SetSslStartMode(value); }
    public Certificate2 GetSSLAcceptServerCert() { return GetExpectedServerCertificate(); }
    public void SetSSLAcceptServerCert(Certificate2 value) { SetExpectedServerCertificate(value); }
    public Certificate2 GetSSLCert() { return GetSslCertificate(); }
    public void SetSSLCert(Certificate2 value) { SetSslCertificate(value); }
    public Certificate2 GetSSLServerCert() { return GetServerCertificate(); }
    public bool GetConnected() { return IsConnected(); }
    // Telnet's names: input paused/resumed (PauseData/ProcessData, AcceptData), the byte count without a reset,
    // and the TCP keep-alive switch.
    public void PauseData() { SetInputEnabled(false); }
    public void ProcessData() { SetInputEnabled(true); }
    public bool GetAcceptData() { return GetInputEnabled(); }
    public long GetBytesSent() { return GetBytesSent(false); }
    public bool GetKeepAlive() { return GetTcpKeepAlive(); }
    public void SetKeepAlive(bool value) { SetTcpKeepAlive(value); }
    // An event handler's exception: kept as the pending error the running call throws.
    public void SetEventError(NativeException e) { SetPendingException(e); }
    public void FireError(NativeException e) { SetPendingException(e); }
    public void SetPendingError(NativeException e) { SetPendingException(e); }
  }
}
