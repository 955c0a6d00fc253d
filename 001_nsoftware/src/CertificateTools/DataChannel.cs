using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Asn1Support;

namespace CertificateTools {
  // FtpSession's data connection, absent here and written from FtpSession's calls. It connects to the
  // server's passive port (_y5i) or listens for the server in active mode (_biG, _hNB). In mode 1/3 it
  // takes a download (into the stream _AAI sets, mode 3), in mode 2 it sends the upload stream (_5Ld) once the server's 1xx reply came (_5aF),
  // and in modes 4-6 it hands each listing line to FtpSession.ParseListingLine. Transfer events go to
  // the session with the running count (from the REST offset). _GuE stays non-zero until the
  // transfer has ended. With TLS (_ULB 2) the handshake runs right after the connect, as a client even
  // when the server connected to us; SSL status goes to the session with "[DI] " in front. MODE Z
  // (_Gce) inflates downloads and deflates uploads (zlib).
  internal class DataChannel : AuthConfig {
    private const int ModeNone = 0;
    private const int ModeDownload = 1;
    private const int ModeUpload = 2;
    private const int ModeDownloadStream = 3;

    private readonly FtpSession session;
    private TcpClientControl parent;
    private int mode;
    private volatile int state;
    private ByteStream output;
    private ByteStream input;
    private long restOffset;
    private long transferred;
    private bool started;
    private bool ready;
    private bool finishing;
    private TcpListener listener;
    private int localPort;
    private bool modeZ;
    private int compressionLevel;
    private MemoryStream compressed;
    // Settings the session hands on (PortRange, PortRangeLastPort, RealTimeUpload, RealTimeUploadAgeLimit,
    // MaxTransferRate).
    private string portRange = "";
    private int lastPort;
    private bool realTimeUpload;
    private int realTimeUploadAgeLimit;
    private long maxTransferRate;

    public DataChannel(FtpSession owner, object syncRoot) : base(null, syncRoot) {
      session = owner;
    }

    // ---- transfer mode and state ----
    // Listing modes frame lines at LF (a CR before it is dropped); the others take the bytes as they come.
    public void _8Qc(int value) {
      mode = value;
      state = value;
      started = false;
      ready = false;
      SetCommandBuffer(value > ModeDownloadStream ? new byte[] { 10 } : ByteConstants.Empty);
    }
    public int _GuE() { return state; }
    // Still receiving: the server has not closed the connection yet.
    public bool _IBh() { return IsConnected() && mode != ModeUpload; }
    public bool _x7b() { return IsDisconnected(); }
    public void _Qyc(int milliseconds) { WaitFor(milliseconds); }
    // A preliminary (1xx) reply: the server is ready, the count starts again and an upload may go.
    public void _5aF() {
      transferred = restOffset;
      ready = true;
      if (IsConnected() && mode == ModeUpload && input != null) SendUpload();
    }
    public void _hkF(long offset) { restOffset = offset; transferred = offset; }
    public void _AAI(ByteStream stream) { output = stream; }
    public void _5Ld(ByteStream stream) { input = stream; }
    public void _Gce(bool value, int level) { modeZ = value; compressionLevel = level; }
    public void _RpA(TcpClientControl owner) { parent = owner; }

    // After the session has closed the connection: the listener goes, and a transfer whose
    // connection never came is over.
    public void _4HC() {
      StopListening();
      if (!IsConnected()) Finish();
    }

    // ---- connecting ----
    public void _y5i() { ConnectInternal(true, false); }

    // Active mode: listens on the local address (DataPort, else PortRange, else any port); the
    // first connection in is taken as the data connection.
    public void _biG(bool value) {
      StopListening();
      if (!value) return;
      IPAddress address = IPAddress.Any;
      string host = GetLocalHost();
      if (host != null && host.Length > 0) IPAddress.TryParse(host, out address);
      if (address == null) address = IPAddress.Any;
      listener = OpenListener(address);
      localPort = ((IPEndPoint)listener.LocalEndpoint).Port;
      lastPort = localPort;
      listener.BeginAcceptSocket(OnAccept, listener);
    }

    private TcpListener OpenListener(IPAddress address) {
      int first = localPort > 0 ? localPort : 0, last = first;
      int dash = portRange.IndexOf('-');
      if (localPort == 0 && dash > 0) {
        first = int.Parse(portRange.Substring(0, dash).Trim());
        last = int.Parse(portRange.Substring(dash + 1).Trim());
      }
      for (int port = first; ; port++) {
        TcpListener l = new TcpListener(address, port);
        try {
          l.Start(1);
          return l;
        } catch (SocketException) {
          if (port >= last) throw new NativeException(ErrorCode13001, "No free port for the data connection in " + first + "-" + last + ".");
        }
      }
    }

    private void OnAccept(IAsyncResult result) {
      TcpListener l = (TcpListener)result.AsyncState;
      Socket socket;
      try {
        socket = l.EndAcceptSocket(result);
      } catch (Exception) {
        return;
      }
      lock (SyncRoot) {
        if (l != listener) {
          socket.Close();
          return;
        }
        StopListening();
        SetSocket(socket);
      }
      try {
        ConnectInternal(true, false);
      } catch (NativeException e) {
        OnError((Exception)e);
        Finish();
      }
    }

    private void StopListening() {
      if (listener != null) {
        try {
          listener.Stop();
        } catch (SocketException) { }
        listener = null;
      }
    }

    public int _hNB() { return localPort; }
    public void _S4i(int port) { localPort = port; }

    // TLS on the data connection starts with the connection (mode 3 stays plain).
    internal override void InitializeTimeout() {
      ActiveSslStartMode = GetSslStartMode() == 3 ? 3 : 1;
    }
    public void _ULB(int value) { SetSslStartMode(value); }
    public bool _KSH() { return IsSslEnabled(); }
    public void _xig(string host) { SetSslServerName(host); }
    public void _3Dj(bool value) { SetSslClientMode(value); }

    // ---- events ----
    public override void OnConnected(int code, string description) {
      if (code != 0) {
        Finish();
        return;
      }
      if (mode == ModeNone) return;
      started = true;
      session.RaiseStartTransfer(mode == ModeUpload ? 0 : 1);
      if (mode == ModeUpload && ready && input != null) SendUpload();
    }

    public override void OnDisconnected(int code, string description) {
      Finish();
    }

    public override void OnDataReceived(byte[] data, bool isLine) {
      switch (mode) {
        case ModeDownload:
        case ModeDownloadStream:
          if (modeZ) {
            if (compressed == null) compressed = new MemoryStream();
            compressed.Write(data, 0, data.Length);
            return;
          }
          Deliver(data);
          break;
        case ModeUpload:
        case ModeNone:
          break;
        default:
          string line = StringUtil.BytesToString(data);
          if (line.EndsWith("\r", StringComparison.Ordinal)) line = line.Substring(0, line.Length - 1);
          session.ParseListingLine(line, mode);
          break;
      }
    }

    private void Deliver(byte[] data) {
      if (output != null) {
        try {
          output.WriteBytes(data);
        } catch (IOException ex) {
          OnError((Exception)new NativeException(ErrorFileWrite, "Cannot write to local file: " + ex.Message));
          ConnectInternal(false, false);
          return;
        }
      }
      transferred += data.Length;
      session.RaiseTransfer(1, transferred, data);
    }

    // The upload goes out in 64 KiB pieces and the connection is closed after the last one, which
    // ends the transfer for the server.
    private void SendUpload() {
      ByteStream source;
      lock (SyncRoot) {
        source = input;
        input = null;
      }
      if (source == null) return;
      try {
        if (modeZ) source = new ByteStream(Deflate(source));
        byte[] buffer = new byte[65536];
        int read;
        while ((read = source.ReadRange(buffer, 0, buffer.Length)) != -1) {
          SendData(buffer, 0, read);
          transferred += read;
          session.RaiseTransfer(0, transferred, StringUtil.SubArray(buffer, 0, read));
        }
      } catch (IOException ex) {
        OnError((Exception)new NativeException(ErrorFileRead, "Cannot read the upload: " + ex.Message));
      } finally {
        ConnectInternal(false, false);
      }
    }

    // The events go out without holding the lock, since the session may run them on its own thread.
    private void Finish() {
      byte[] packed = null;
      bool ended;
      lock (SyncRoot) {
        if (state == ModeNone || finishing) return;
        finishing = true;
        if (compressed != null) {
          packed = compressed.ToArray();
          compressed = null;
        }
        ended = started;
        started = false;
      }
      if (packed != null) {
        try {
          Deliver(Inflate(packed));
        } catch (InvalidDataException) {
          OnError((Exception)new NativeException(ErrorFileRead, "Invalid MODE Z data."));
        }
      }
      if (ended) session.RaiseEndTransfer(mode == ModeUpload ? 0 : 1);
      lock (SyncRoot) {
        state = ModeNone;
        finishing = false;
        ThreadWaiter.NotifyAll(SyncRoot);
      }
    }

    // zlib (RFC 1950) around deflate: a 2-byte header before, the Adler-32 after.
    private static byte[] Inflate(byte[] data) {
      if (data.Length < 2) return ByteConstants.Empty;
      using (System.IO.Compression.DeflateStream z = new System.IO.Compression.DeflateStream(new MemoryStream(data, 2, data.Length - 2), System.IO.Compression.CompressionMode.Decompress)) {
        MemoryStream result = new MemoryStream();
        z.CopyTo(result);
        return result.ToArray();
      }
    }

    private byte[] Deflate(ByteStream source) {
      MemoryStream plain = new MemoryStream();
      byte[] buffer = new byte[65536];
      int read;
      while ((read = source.ReadRange(buffer, 0, buffer.Length)) != -1) plain.Write(buffer, 0, read);
      byte[] bytes = plain.ToArray();
      MemoryStream result = new MemoryStream();
      result.WriteByte(0x78);
      result.WriteByte(0x9C);
      using (System.IO.Compression.DeflateStream z = new System.IO.Compression.DeflateStream(result, compressionLevel <= 1 ? System.IO.Compression.CompressionLevel.Fastest : System.IO.Compression.CompressionLevel.Optimal, true))
        z.Write(bytes, 0, bytes.Length);
      uint a = 1, b = 0;
      foreach (byte x in bytes) {
        a = (a + x) % 65521;
        b = (b + a) % 65521;
      }
      uint adler = (b << 16) | a;
      result.WriteByte((byte)(adler >> 24));
      result.WriteByte((byte)(adler >> 16));
      result.WriteByte((byte)(adler >> 8));
      result.WriteByte((byte)adler);
      return result.ToArray();
    }

    public override void FireSSLStatus(string status) {
      if (parent != null) parent.FireSSLStatus("[DI] " + status);
    }

    public override void FireSSLServerAuthentication(byte[] certEncoded, string subject, string issuer, string status, bool[] accept) {
      if (parent != null) parent.FireSSLServerAuthentication(certEncoded, subject, issuer, "[DI] " + status, accept);
      else base.FireSSLServerAuthentication(certEncoded, subject, issuer, status, accept);
    }

    public override void RaiseError(int code, string description) {
      session.RaiseError(code, description);
    }

    // ---- settings copied from the control connection ----
    public void _E9c(bool disposing) { ReleaseResources(disposing); }
    public void _H4A(string file) { SetRecordToFile(file); }
    public void _YBg(string host) { SetLocalHost(host); }
    public void _4Zb(FirewallSettings settings) { SetFirewallSettings(settings); }
    public void _51D(int provider) { SetSslProviderIndex(provider); }
    public void _J1e(Certificate2 certificate) { SetExpectedServerCertificate(certificate); }
    public void _9lg(Certificate2 certificate) { SetSslCertificate(certificate); }
    // The twelve TLS settings FtpSession copies pairwise (getter names in AuthConfig.CommandResponse.cs). Which
    // property each obfuscated pair was is unknown; each pair here stands for one TLS property of the
    // control connection and copies it whole.
    public void _mqe(string value) { SetEnabledCipherSuites(value); }
    public void _8ji(int value) { SetEnabledProtocols(value); }
    public void _ofb(string value) { SetTls12SignatureAlgorithms(value); }
    public void _HJA(string value) { SetTls12SupportedGroups(value); }
    public void _lpd(string value) { SetTls13SignatureAlgorithms(value); }
    public void _h4C(string value) { SetTls13SupportedGroups(value); }
    public void _xJc(string value) { SetTls13KeyShareGroups(value); }
    public void _rMH(string value) { SetCaCertificates(value); }
    public void _zZj(bool value) { SetAllowWeakDhKeys(value); }
    public void _gnh(bool value) { SetUseDefaultCredentials(value); }
    public void _6Zd(bool value) { SetIncludeCertChain(value); }
    public void _Pwe(bool value) { SetEnableRenegotiation(value); }

    // FTP settings: PortRange, PortRangeLastPort, DILinger, DILingerTime, DIMaxLineLength,
    // RealTimeUpload, RealTimeUploadAgeLimit, MaxTransferRate.
    public string _ycb() { return portRange; }
    public void _pdb(string value) { portRange = value == null ? "" : value; }
    public int _FJf() { return lastPort; }
    public void _n1D(int value) { lastPort = value; }
    public bool _aIc() { return GetLinger(); }
    public void _DGH(bool value) { SetLinger(value); }
    public int _3J() { return GetLingerTime(); }
    public void _hgd(int value) { SetLingerTime(value); }
    public void _vnc(int value) { SetMaxLineLength(value); }
    public bool _BOf() { return realTimeUpload; }
    public void _AZE(bool value) { realTimeUpload = value; }
    public int _iSi() { return realTimeUploadAgeLimit; }
    public void _7BC(int value) { realTimeUploadAgeLimit = value; }
    public long _wsD() { return maxTransferRate; }
    public void _SJi(long value) { maxTransferRate = value; }
    public void _iBg(int value) { SetOutBufferSize(value); }
    public void _v5E(int value) { SetInBufferSize(value); }
  }
}
