using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake {
  /// <summary>
  /// The TLS reader of the asynchronous channel (ProxyTunnel.WaitForDataAsync), as the synchronous core's
  /// TlsConnection does it: the platform SslStream runs over a pipe that the transport fills with the raw
  /// bytes it receives (WriteAsync) and that sends records through the transport (ReadFromSocketAsync);
  /// decrypted data goes back to the transport (ReadBufferedAsync). The end of the handshake is reported to
  /// the channel (HandleSslCompletion), the server certificate through its SSLServerAuthentication.
  /// </summary>
  internal class SslStreamReader : ITlsConnection {
    private readonly ProxyTunnel session;
    private readonly int enabledProtocols;
    private HandshakeMessage2 transport;
    private CertificateTools.TlsConnection.RawPipe pipe;
    private SslStream ssl;
    private string serverName = "";
    private Certificate2 certificate;
    private bool checkPeer = true;
    private object handlerState;
    private object applicationHandler;
    private readonly Hashtable properties = new Hashtable();
    internal MailException LastError;

    public SslStreamReader(ProxyTunnel session, int enabledProtocols) {
      this.session = session;
      this.enabledProtocols = enabledProtocols;
    }

    public void SetServerName(string value) { serverName = value ?? ""; }
    public void SetExpectedHostName(string value) { serverName = value ?? ""; }
    public string GetExpectedHostName() { return serverName; }
    public void SetKeyProvider(Certificate2 value) { certificate = value; }
    public void SetCheckPeerCertificate(bool value) { checkPeer = value; }
    public void SetHandlerState(object value) { handlerState = value; }
    public void SetApplicationHandler(object value) { applicationHandler = value; }
    public object GetApplicationHandler() { return applicationHandler; }
    public object GetNoneValue() { return handlerState; }
    public object GetSessionCredential() { return handlerState; }
    public Hashtable GetExtensionsTable() { return properties; }
    public void SetServerMode(bool value) { }
    public void SetCipherOptions(int value) { }
    public void SetCertificateProvider(ConnectionSettings3 value) { }
    public void SetSecureRenegotiation(bool value) { }
    public void SetPrivateKeyPem(string value) { }
    public void SetAllowResumption(bool value) { }
    public void SetParentContext(HandshakeBase context) { }
    // Decrypted data is handed to the transport as it arrives, so nothing waits here.
    public bool HasPendingPlaintext() { return false; }
    public int ReadPlaintextBuffer(byte[] buffer, int offset, int count) { return 0; }
    public bool IsDirect() { return false; }
    public int Consume(byte[] buffer, int offset, int count) { return 0; }

    /// <summary>Starts the client handshake on its own thread.</summary>
    public Task SendHandshakeMessageAsync(HandshakeMessage2 message) {
      transport = message;
      pipe = new CertificateTools.TlsConnection.RawPipe(SendRaw);
      ssl = new SslStream(pipe, false, ValidatePeer);
      Thread t = new Thread(Handshake);
      t.IsBackground = true;
      t.Start();
      return Task.CompletedTask;
    }

    private SslProtocols Protocols() {
      SslProtocols p = (SslProtocols)(enabledProtocols & (int)(SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12 | (SslProtocols)12288));
      return p == SslProtocols.None ? SslProtocols.Tls12 : p;
    }

    private void Handshake() {
      MailException error = null;
      try {
        SyncExtensions.WaitSync(session.RaiseSSLStatusAsync("Starting secure channel handshake."));
        X509CertificateCollection certs = new X509CertificateCollection();
        if (certificate != null && certificate.GetNativeHandle() != IntPtr.Zero) certs.Add(new X509Certificate2(certificate.GetNativeHandle()));
        ssl.AuthenticateAsClient(serverName, certs, Protocols(), false);
        properties["SSLNegotiatedVersion"] = ssl.SslProtocol.ToString().ToUpperInvariant();
        properties["SSLNegotiatedCipher"] = ssl.CipherAlgorithm.ToString();
        properties["SSLNegotiatedCipherStrength"] = ssl.CipherStrength.ToString();
        properties["SSLNegotiatedHash"] = ssl.HashAlgorithm.ToString();
        properties["SSLNegotiatedKeyExchange"] = ssl.KeyExchangeAlgorithm.ToString();
      } catch (Exception ex) {
        error = ex as MailException ?? new MailException(ex, 273, "SSL handshake failed: " + (ex.InnerException != null ? ex.InnerException.Message : ex.Message));
        LastError = error;
      }
      session.HandleSslCompletion(error);
      if (error != null) return;
      byte[] buf = new byte[16384];
      while (true) {
        int n;
        try { n = ssl.Read(buf, 0, buf.Length); } catch (Exception) { n = 0; }
        if (n <= 0) return;
        int offset = 0;
        while (offset < n) {
          int taken = SyncExtensions.WaitSyncResult(transport.ReadBufferedAsync(buf, offset, n - offset));
          if (taken <= 0) Thread.Sleep(10); // the transport's buffer is full until the channel reads it
          offset += taken;
        }
      }
    }

    private bool ValidatePeer(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors errors) {
      if (cert == null) return false;
      bool[] accept = { errors == SslPolicyErrors.None || !checkPeer };
      string status = errors == SslPolicyErrors.None ? "OK" : errors.ToString();
      SyncExtensions.WaitSync(session.ValidateCertificateAsync(cert.GetRawCertData(), cert.Subject, cert.Issuer, status, accept));
      return accept[0];
    }

    /// <summary>Raw bytes the transport received.</summary>
    public Task WriteAsync(byte[] buffer, int offset, int count) {
      pipe.Push(buffer, offset, count);
      return Task.CompletedTask;
    }

    /// <summary>Application data to encrypt and send.</summary>
    public Task WriteFragmentAsync(byte[] buffer, int offset, int count, int flags) {
      if (ssl == null || !ssl.IsAuthenticated) throw new System.Net.Sockets.SocketException(10035);
      return ssl.WriteAsync(buffer, offset, count);
    }

    /// <summary>The reader is done: the pipe ends, so the handshake or the read loop stops.</summary>
    public Task ReadHandshakeAsync() {
      if (pipe != null) pipe.Push(null, 0, 0);
      transport.ResetReader(true);
      return Task.CompletedTask;
    }

    private void SendRaw(byte[] data, int offset, int count) {
      SyncExtensions.WaitSync(transport.ReadFromSocketAsync(data, offset, count, 1, count));
    }
  }
}
