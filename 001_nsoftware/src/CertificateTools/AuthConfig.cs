using System;

namespace CertificateTools {
  // Absent base of the command-protocol clients (DirectoryClient, ImapClient, Pop3Client, SmtpMailer,
  // FtpSession, TelnetClient, RcmdClient), written from its callers. It sits on TcpClientControl and
  // gives the clients input on/off as the idle state, the connect step, the SASL mechanism number, and
  // the short names the clients call the TCP, SSL, timing and NTLM/Kerberos members of TcpClientControl
  // by. The hook chains (events, setting handler, interrupt, session reset) are in AuthConfig.CommandResponse.cs.
  internal partial class AuthConfig : TcpClientControl {
    protected internal int authMechanism;

    // The protocol's well-known port, set by each client with the port itself.
    protected internal int _P4i;

    public AuthConfig(object listener, object owner) : base(listener, owner) {}

    // ---- hooks the clients override ----
    public virtual void ResetState() {
      ResetFields();
    }

    // The idle state is whether received data is handed on; off holds it in the socket.
    public override void SetInputEnabled(bool enabled) {
      SetIdleState(enabled);
    }

    public virtual void SetIdleState(bool _value) {
      base.SetInputEnabled(_value);
    }

    public bool _KnE() { return GetInputEnabled(); }

    // Connects; the clients add their own STARTTLS step after it.
    internal virtual void NegotiateStartTls() {
      SetConnected(true);
    }

    public virtual void SetAuthMechanism(int _value) {
      authMechanism = _value;
    }

    public int _lVE() { return authMechanism; }

    public virtual string GetEncodingName() {
      return GetCharset();
    }

    // ---- connection ----
    public bool _0ab() { return IsConnected(); }
    public string _qAF() { return GetRemoteHost(); }
    public void _bkj(string host) { SetRemoteHost(host); }
    public int _0le() { return GetRemotePort(); }
    public void _lFF(int port) { SetRemotePort(port); }
    public void _EsG(bool connect) { SetConnected(connect); }
    internal void _GCh(bool connect, bool wait) { ConnectInternal(connect, wait); }
    public void _usC(byte[] data) { SendBytes(data); }
    // Waits while the link is up (at most the timeout), handling what arrives.
    public void _G0F() { WaitForData(); }
    public object _1IC() { return GetSyncRoot(); }
    public string _sjA(string text) { return Config(text); }
    public bool _Gge() { return GetMaskSensitiveData(); }

    // ---- SSL ----
    public void _lId(bool value) { SetSslEnabled(value); }
    public void _HiF(bool value) { SetAcceptAnyServerCert(value); }
    public void _oHb() { StartSsl(); }
    // The start mode in force for this connection (2 = explicit, 3 = none).
    protected internal int _WVi { get { return ActiveSslStartMode; } set { ActiveSslStartMode = value; } }
    protected internal int _Pah { get { return SslPhase; } set { SslPhase = value; } }

    // ---- operation timing and errors ----
    protected internal ChannelSlot _kNB { get { return Slot; } set { Slot = value; } }
    protected internal NativeException _BvD { get { return PendingException; } }
    public void _M3d() { Interrupt(); }
    // Ends a timed operation: no deadline any more, and the thread ClearSession took is given back.
    internal void _85G() {
      LastTimeoutStamp = 0;
      if (SynchronizeEvents) PopThread();
    }
    public void _LMC() { CheckPendingException(); }
    public void _iQC(NativeException e) { OnError(e); }

    // ---- NTLM / Kerberos ----
    protected internal bool _jpc { get { return NtlmOption; } set { NtlmOption = value; } }
    protected internal int _iME { get { return NtlmFlags; } set { NtlmFlags = value; } }
    public string _fCf() { return GetKerberosSpn(); }
    internal string _6Gc(string scheme, string user, string password, string host, string challenge) {
      return BuildAuthToken(scheme, user, password, host, challenge);
    }
    internal string _9Sb(byte[] message, int sequence, bool encrypt) { return WrapAuthMessage(message, sequence, encrypt); }
    internal string _XGe(string message, int sequence, bool[] done) { return ProcessAuthChallenge(message, sequence, done); }
  }
}
