using System.Threading.Tasks;

namespace TlsHandshake {
  /// <summary>
  /// ProxyTunnel members whose bodies are absent everywhere, written from their callers and the
  /// synchronous core (CertificateTools.TcpClientControl).
  /// </summary>
  internal partial class ProxyTunnel : ExpectSession, ISslEvents {
    // Set while buffered DataIn chunks are being handed out (SendBufferedAsync), so a chunk size
    // changed from a DataIn handler does not flush again.
    private bool isReady;
    // The DataIn chunk buffer (SendBufferedAsync).
    private ByteBuffer _NfH = new ByteBuffer();
    // SSL compatibility bits: 2 TLS 1.3 asked for but not available here, 8 and 1 the SSL options.
    private int optionFlags;
    private int certChainFlags;
    private byte[] sslExtensions;
    // The transport's single-line mode, saved while a proxy reply is read and put back after it.
    private bool savedSettings;
    // Bytes a line read starts with (RequestSessionAsync).
    private ByteBuffer requestBuffer = new ByteBuffer();
    private bool internalSecurityForInstance;
    // A host name resolution failure the transport met, reported when the resolution ends.
    internal MailException ResolveError;

    internal void OnHostResolved() {
      if (ResolveError != null) {
        OnError(ResolveError);
      }
    }

    // Runs the operation queued for the worker (Watchdog), if one is queued.
    internal void _1Eh() {
      if (!Watchdog.IsIdle()) {
        Common.SyncExtensions.WaitSync(Watchdog.ExecuteAsync());
      }
    }

    // A disposed channel has no waiter to wake.
    internal bool _EmB() {
      return IsDisposed;
    }

    // The sync core's UsesInternalSecurity: this instance, the process-wide provider switch, or no
    // platform security API.
    public bool IsUsingInternalSecurity() {
      return internalSecurityForInstance || !CertificateTools.ByteConstants.UsePlatformSecurity || !CertificateTools.ByteConstants.HasNativeSecurityApi;
    }

    public void SetUseInternalThisInstance(bool value) {
      internalSecurityForInstance = value;
    }

    private bool IsPlatformProvider() {
      return !IsUsingInternalSecurity();
    }

    // A connect that ended outside state 2 with a recorded failure throws it to the caller.
    private void OnConnectFailed() {
      if (state == 0 && LastError != null) {
        throw LastError;
      }
    }

    // SingleLineMode (GetInfoAsync and the sync SetSingleLineMode).
    public Task ToggleAsync(bool value) {
      SetVerified(value);
      return Task.CompletedTask;
    }

    // GetLine: reads up to the next line terminator (length 0) or length bytes.
    public Task<string> ReadCountAsync(int length) {
      return ReadFormattedAsync(length, null);
    }

    public Task<string> ReadFormattedAsync(int length, string charset) {
      return RequestSessionAsync(length, charset);
    }

    // The engine's wait: the base wait, then the idle limit (see PollAsync).
    internal override Task DelayAsync(int milliseconds) {
      return PollAsync(milliseconds);
    }

    // The engine's configuration settings (GetInfoAsync); unknown names go to the base.
    protected internal override Task<string> ProcessOptionAsync(ConfigEntry entry) {
      return GetInfoAsync(entry);
    }

    /// <summary>
    /// Sets the DataIn chunk size. Unless called from a DataIn handler, bytes already buffered that
    /// now make full chunks are delivered, and size 0 delivers everything buffered.
    /// </summary>
    public async Task SetWindowAsync(int value) {
      cacheMisses = value;
      if (!isReady) {
        await WriteBufferAsync(LicenseChecker.Empty, 0, 0, false).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// StartSSL on a connected channel: allowed only while connected. A failed handshake closes the
    /// connection, ignoring close errors, and the handshake error is thrown.
    /// </summary>
    /// <summary>
    /// The TLS handshake (the sync core's NegotiateSsl): a TLS reader over the platform SslStream (the async
    /// ClientHandshake and its crypto layer are out of the build) is attached to the transport, and with a
    /// timeout the handshake's end is waited for (HandleSslCompletion sets HandshakeState 3). A link that
    /// drops meanwhile throws the handshake's error, or a closed-connection error.
    /// </summary>
    private async Task<bool> WaitForDataAsync(int timeoutSeconds) {
      ValidateProtocols();
      SslStreamReader reader = new SslStreamReader(this, EnabledProtocols);
      reader.SetServerName(GetRemoteHost());
      reader.SetKeyProvider(GetDefaultCertificate());
      HandshakeState = 2;
      await RaiseSSLStatusAsync("Using internal security API.").ConfigureAwait(false);
      await Transport2.StartReaderAsync(reader).ConfigureAwait(false);
      if (timeoutSeconds > 0) {
        long deadline = Common.Clock.GetTicks() + timeoutSeconds * TimeoutInMilliseconds;
        int startState = state;
        while (HandshakeState != 3 && state == startState) {
          if (Common.Clock.GetTicks() > deadline) throw new MailException(201, "Timeout.");
          await Task.Delay(10).ConfigureAwait(false);
        }
        if (state == 0 || reader.LastError != null) {
          throw reader.LastError ?? new MailException(ErrorCode32000, "Remote host disconnected during SSL negotiation.");
        }
      }
      return true;
    }

    // StartSSL under the name the subclasses call (FtpSession's implicit and AUTH TLS, ImapClient's STARTTLS).
    public Task ReceiveAsync() {
      return ResetAsync();
    }

    public async Task ResetAsync() {
      if (state != 2) {
        throw new MailException(InvalidStateErrorCode, "StartSSL can only be invoked while the control is connected.");
      }
      try {
        await WaitForDataAsync(LastActivityTicks == 0 ? 20 : Timeout).ConfigureAwait(false);
      } catch (MailException) {
        try {
          await ConnectInternalAsync(false, false).ConfigureAwait(false);
        } catch (MailException) {
        }
        throw;
      }
    }
  }
}
