/*
 * Declares an exception type and a set of event-argument classes, plus a client component that
 * runs a datagram TLS session over a socket. Each event-argument class exposes internal fields
 * through getters, and a few setters let a handler pass a value back. In the component,
 * CreateClient builds the socket and session objects, copies the cached settings into them and
 * wires the callbacks. Connect then opens or resumes the session and pumps incoming datagrams
 * until the session is active. Bytes from the session's data callbacks collect in InputBuffer or
 * PlainBuffer, and the Receive methods move a slice of them into ReceivedData. CloseConnection and
 * failed connects end in ResetState12, which disposes both objects so another Connect can run.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Core;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// The three public constructors only forward to the base exception. The internal one takes an
  /// error-base object, so only code in this assembly can build the exception from one.
  /// </summary>
  [System.Serializable]
  public class SecureBlackboxDTLSServerException : SecureBlackboxException {
    public SecureBlackboxDTLSServerException() : base() {}
    public SecureBlackboxDTLSServerException(String msg) : base(msg) {}
    public SecureBlackboxDTLSServerException(String msg, Exception e) : base(msg, e) {}
   internal SecureBlackboxDTLSServerException(SecureBlackboxErrorBase e) : base(e) {}
  }

/// <summary>Represents some of the inner events passed into the DTLSServer.</summary>
  public class DTLSServerSupercoreInterceptEventArgs : EventArgs {
/// <summary>Returns a numeric id of the operation.</summary>
    public int OpId {
      get { return _opId; }
    }
    /// <summary>
    /// The component sets this and the other underscore fields before raising the event, and
    /// handlers see them only through read-only getters.
    /// </summary>
    internal int _opId;
/// <summary>Returns a textual id of the operation.</summary>
    public string Id {
      get { return _id; }
    }
    internal string _id;
/// <summary>Returns a param of the operation.</summary>
    public object Obj {
      get { return _obj; }
    }
    internal object _obj;
/// <summary>Gets and sets the charset for the intercepted operation.</summary>
    public String Charset {
      get { return _charset; }
      // Charset is the only writable member here, so a handler can change the charset used for the
      // intercepted operation.
      set { _charset = value; }
    }
    internal String _charset;
  }

/// <summary>Represents the parameters the DTLSServer's Accept event.</summary>
  public class DTLSServerAcceptEventArgs : EventArgs {
/// <summary>Gets and sets the charset for RemoteAddress.</summary>
    internal String Charset;
/// <summary>The remote host's address, and port number.</summary>
    public string RemoteAddress {
      get { return _RemoteAddress; }
    }
    internal string _RemoteAddress;
/// <summary>The remote host's address, and port number.</summary>
    public int RemotePort {
      get { return _RemotePort; }
    }
    internal int _RemotePort;
/// <summary>Specifies whether this client should be accepted.</summary>
    public bool Accept {
      get { return _Accept; }
      // Accept is the only settable member of this class, which makes it the handler's way of
      // returning a decision about the client.
      set { _Accept = value; }
    }
    internal bool _Accept;
  }

/// <summary>Represents the parameters the DTLSServer's Connect event.</summary>
  public class DTLSServerConnectEventArgs : EventArgs {
/// <summary>Gets and sets the charset for RemoteAddress.</summary>
    internal String Charset;
/// <summary>A unique identifier for the connection.</summary>
    public long ConnectionID {
      get { return _ConnectionID; }
    }
    internal long _ConnectionID;
/// <summary>The remote host's address, and port number.</summary>
    public string RemoteAddress {
      get { return _RemoteAddress; }
    }
    internal string _RemoteAddress;
/// <summary>The remote host's address, and port number.</summary>
    public int RemotePort {
      get { return _RemotePort; }
    }
    internal int _RemotePort;
  }

/// <summary>Represents the parameters the DTLSServer's Data event.</summary>
  public class DTLSServerDataEventArgs : EventArgs {
/// <summary>Gets and sets the charset for Buffer.</summary>
    internal String Charset;
/// <summary>A unique identifier for the connection.</summary>
    public long ConnectionID {
      get { return _ConnectionID; }
    }
    internal long _ConnectionID;
/// <summary>A byte buffer containing the encrypted bytes received from the remote host.</summary>
    public byte[] Buffer {
      get { return _Buffer; }
    }
    internal byte[] _Buffer;
  }

/// <summary>Represents the parameters the DTLSServer's Disconnect event.</summary>
  public class DTLSServerDisconnectEventArgs : EventArgs {
/// <summary>Gets and sets the charset for ConnectionID.</summary>
    internal String Charset;
/// <summary>A unique identifier for the connection.</summary>
    public long ConnectionID {
      get { return _ConnectionID; }
    }
    internal long _ConnectionID;
  }

/// <summary>Represents the parameters the DTLSServer's Error event.</summary>
  public class DTLSServerErrorEventArgs : EventArgs {
/// <summary>Gets and sets the charset for ConnectionID and Description.</summary>
    internal String Charset;
/// <summary>A unique identifier for the connection.</summary>
    public long ConnectionID {
      get { return _ConnectionID; }
    }
    internal long _ConnectionID;
/// <summary>An error code.</summary>
/// <remarks>This object's ErrorCode property contains an error code detailing the cause of the exception.</remarks>
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    internal int _ErrorCode;
    /// <summary>
    /// Fatal and Remote have no summaries. They expose two boolean flags that are set before the
    /// event is raised. In HandleError below, a true fatal flag also makes HasFatalError stick.
    /// </summary>
    public bool Fatal {
      get { return _Fatal; }
    }
    internal bool _Fatal;
    public bool Remote {
      get { return _Remote; }
    }
    internal bool _Remote;
/// <summary>A description of the condition.</summary>
/// <remarks>Contains a string with a detailed description of the exception condition.</remarks>
    public string Description {
      get { return _Description; }
    }
    internal string _Description;
  }

/// <summary>Represents the parameters the DTLSServer's ExternalSign event.</summary>
  public class DTLSServerExternalSignEventArgs : EventArgs {
/// <summary>Gets and sets the charset for OperationId, HashAlgorithm, Pars, Data and SignedData.</summary>
    internal String Charset;
/// <summary>A unique identifier for the connection.</summary>
    public long ConnectionID {
      get { return _ConnectionID; }
    }
    internal long _ConnectionID;
/// <summary>The asynchronous operation's unique identifier.</summary>
    public string OperationId {
      get { return _OperationId; }
    }
    internal string _OperationId;
/// <summary>Name of the hash algorithm.</summary>
    public string HashAlgorithm {
      get { return _HashAlgorithm; }
    }
    internal string _HashAlgorithm;
/// <summary>External signing parameters, if any.</summary>
    public string Pars {
      get { return _Pars; }
    }
    internal string _Pars;
/// <summary>Specifies the data that must be signed as a hex-encoded string.</summary>
    public string Data {
      get { return _Data; }
    }
    internal string _Data;
/// <summary>The generated signature as a hex-encoded string.</summary>
/// <remarks>In this parameter the component expects DTLSServer to return the generated signature. The signature must be supplied as a hex-encoded string.</remarks>
    public string SignedData {
      get { return _SignedData; }
      // SignedData is the only writable member of this class, and it carries the handler's
      // hex-encoded signature back to the component.
      set { _SignedData = value; }
    }
    internal string _SignedData;
  }

/// <summary>Represents the parameters the DTLSServer's Notification event.</summary>
  public class DTLSServerNotificationEventArgs : EventArgs {
/// <summary>Gets and sets the charset for EventID and EventParam.</summary>
    internal String Charset;
/// <summary>Specifies the ID of this event.</summary>
    public string EventID {
      get { return _EventID; }
    }
    internal string _EventID;
/// <summary>Specifies the additional parameters of this event.</summary>
    public string EventParam {
      get { return _EventParam; }
    }
    internal string _EventParam;
  }

/// <summary>Represents the parameters the DTLSServer's PlainData event.</summary>
  public class DTLSServerPlainDataEventArgs : EventArgs {
/// <summary>Gets and sets the charset for Buffer.</summary>
    internal String Charset;
/// <summary>A unique identifier for the connection.</summary>
    public long ConnectionID {
      get { return _ConnectionID; }
    }
    internal long _ConnectionID;
/// <summary>A byte buffer containing the plaintext bytes received from the remote host.</summary>
    public byte[] Buffer {
      get { return _Buffer; }
    }
    internal byte[] _Buffer;
  }

/// <summary>Represents the parameters the DTLSServer's TLSCertValidate event.</summary>
  public class DTLSServerTLSCertValidateEventArgs : EventArgs {
/// <summary>Gets and sets the charset for TLSCertValidate.</summary>
    internal String Charset;
/// <summary>A unique identifier for the connection.</summary>
    public long ConnectionID {
      get { return _ConnectionID; }
    }
    internal long _ConnectionID;
/// <summary>If set to false, the connection will be dropped.</summary>
/// <remarks>Set it to True to confirm the certificate and continue the connection, or to False to reject the certificate and drop the connection.</remarks>
    public bool Accept {
      get { return _Accept; }
      // Writable so the handler can confirm or reject the certificate before the event returns.
      set { _Accept = value; }
    }
    internal bool _Accept;
  }

/// <summary>Represents the parameters the DTLSServer's TLSEstablished event.</summary>
  public class DTLSServerTLSEstablishedEventArgs : EventArgs {
/// <summary>Gets and sets the charset for TLSEstablished.</summary>
    internal String Charset;
/// <summary>A unique identifier for the connection.</summary>
    public long ConnectionID {
      get { return _ConnectionID; }
    }
    internal long _ConnectionID;
  }

/// <summary>Represents the parameters the DTLSServer's TLSHandShake event.</summary>
  public class DTLSServerTLSHandshakeEventArgs : EventArgs {
/// <summary>Gets and sets the charset for TLSHandshake.</summary>
    internal String Charset;
/// <summary>A unique identifier for the connection.</summary>
    public long ConnectionID {
      get { return _ConnectionID; }
    }
    internal long _ConnectionID;
/// <summary>The server name.</summary>
    public string ServerName {
      get { return _ServerName; }
    }
    internal string _ServerName;
/// <summary>You can set to True to abort the connection.</summary>
    public bool Abort {
      get { return _Abort; }
      // Abort is the only setter here, and it lets the handler cancel the connection during the
      // handshake.
      set { _Abort = value; }
    }
    internal bool _Abort;
  }

/// <summary>Represents the parameters the DTLSServer's TLSPSK event.</summary>
  public class DTLSServerTLSPSKEventArgs : EventArgs {
/// <summary>Gets and sets the charset for Identity and PSK.</summary>
    internal String Charset;
/// <summary>A unique identifier for the connection.</summary>
    public long ConnectionID {
      get { return _ConnectionID; }
    }
    internal long _ConnectionID;
/// <summary>The client's identity.</summary>
/// <remarks>Contains the client's identity that will be used to pick the PSK to use.</remarks>
    public string Identity {
      get { return _Identity; }
    }
    internal string _Identity;
/// <summary>The client's PSK (hex-encoded).</summary>
    public string PSK {
      get { return _PSK; }
      // PSK and Ciphersuite are the two values the handler writes back. Identity is read-only
      // input used to choose them.
      set { _PSK = value; }
    }
    internal string _PSK;
/// <summary>The ciphersuite to use with the client.</summary>
/// <remarks>Set this to the name of the ciphersuite to use with the client if the selection of the ciphersuite should depend on the client's identity.</remarks>
    public string Ciphersuite {
      get { return _Ciphersuite; }
      set { _Ciphersuite = value; }
    }
    internal string _Ciphersuite;
  }

/// <summary>Represents the parameters the DTLSServer's TLSShutdown event.</summary>
  public class DTLSServerTLSShutdownEventArgs : EventArgs {
/// <summary>Gets and sets the charset for TLSShutdown.</summary>
    internal String Charset;
/// <summary>A unique identifier for the connection.</summary>
    public long ConnectionID {
      get { return _ConnectionID; }
    }
    internal long _ConnectionID;
  }

/// <summary>Represents the parameters the DTLSServer's AsyncCompleted event.</summary>
  public class DTLSServerAsyncCompletedEventArgs : EventArgs {
/// <summary>An error code if the operation completed unsuccessfully.</summary>
/// <remarks>This object's ErrorCode property contains an error code detailing the cause of the operation completion.</remarks>
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    internal int _ErrorCode;
/// <summary>A description of the condition if the operation failed.</summary>
/// <remarks>Contains a string with a detailed description of the operation completion reason.</remarks>
    public string Description {
      get { return _Description; }
    }
    internal string _Description;
  }
}

namespace Core {

  /// <summary>
  /// Holds at most one session at a time. FClient and FSocket stay null until CreateClient runs,
  /// ResetState12 disposes and nulls them, and Connect refuses to run while FClient is set.
  /// Settings such as DatagramSize, SplitLongData and RetransmissionInterval live in fields so they
  /// survive between sessions and are copied into each new FClient.
  /// </summary>
  public class DtlsClientComponent : TlsClientSettingsBase {
    /// <summary>
    /// Set only when the owner passed to the constructor implements ITlsEvents2. Every
    /// Report/Request override and notification below does nothing while it is null.
    /// </summary>
    protected internal ITlsEvents2 EventSink;
    protected internal SBDTLSClient.TElDTLSClient FClient;
    protected internal SBSocket.TElSocket FSocket;
    protected internal int DatagramSize;
    /// <summary>
    /// Set by HandleError on a fatal error and cleared only by ApplyDefaults. CloseConnection
    /// passes it to both Close calls.
    /// </summary>
    protected internal bool HasFatalError;
    /// <summary>
    /// Result slot filled by ReceiveData and ReceiveBuffered and read by GetReceivedBytes and
    /// GetReceivedString. It stays null when a receive found nothing.
    /// </summary>
    protected internal byte[] ReceivedData;
    /// <summary>
    /// 0 disables the session's retransmission timer. Any other value becomes TimerValue, in both
    /// CreateClient and SetConfig.
    /// </summary>
    protected internal int RetransmissionInterval;
    protected internal bool SplitLongData;
    protected internal bool SrtpEnabled;
    /// <summary>
    /// With the defaults of 16 and 14, these two lengths size the SRTP exporter output at (16+14)*2
    /// = 60 bytes.
    /// </summary>
    protected internal int SrtpMasterKeyLength;
    protected internal int SrtpMasterSaltLength;
    /// <summary>
    /// The buffer may be larger than its contents. Only the first InputLength bytes are valid, and
    /// HandleData appends at that offset.
    /// </summary>
    protected internal byte[] InputBuffer;
    /// <summary>
    /// Loop flag for the receive loops. HandleReceive clears it when a socket read returns zero
    /// bytes, and poll mode clears it when nothing is waiting.
    /// </summary>
    protected internal bool IsReceiving;
    protected internal int InputLength;
    /// <summary>
    /// Bytes handed in through ProcessPendingInput. HandleReceive serves them to the session before
    /// it ever reads the socket.
    /// </summary>
    protected internal byte[] PendingInput;
    /// <summary>
    /// Used like InputBuffer/InputLength, but only for plain data, which is buffered only when the
    /// mode value is 4.
    /// </summary>
    protected internal byte[] PlainBuffer;
    protected internal int PlainLength;

    /// <summary>
    /// Restores the default settings and then closes any open connection. The close is last and its
    /// exceptions are swallowed, so the constructor and ClearState can call this with or without a
    /// session.
    /// </summary>
    internal void ApplyDefaults() {
      DtlsClientComponent b = this;
      SessionState.VersionFlags = 4;
      SessionState.InsecureModeAllowed = true;
      // Read by the receive and connect loops, where 0 becomes -1 and waits with no limit.
      // HandleSend checks CanSend only when the value is above 0.
      SocketState.TimeoutValue = 10000;
      DatagramSize = 1500;
      HasFatalError = false;
      RetransmissionInterval = 0;
      SplitLongData = true;
      SrtpEnabled = false;
      SrtpMasterKeyLength = 16;
      SrtpMasterSaltLength = 14;
      PlainBuffer = ValueUtilities.EmptyBytes();
      try {
        b.CloseConnection();
      }
      catch (System.Exception)
      {
      }
    }
    /// <summary>
    /// Clears buffers, counters and stores but keeps the cached settings, so the next Connect
    /// reuses them. DisposeAndNull takes a ref object, so each field is copied to a local, disposed
    /// and nulled, and that null is then cast back into the typed field.
    /// </summary>
    protected internal void ResetState12() {
      DtlsClientComponent b = this;
      ReceivedData = null;
      InputBuffer = null;
      PlainBuffer = ValueUtilities.EmptyBytes();
      IsReceiving = false;
      InputLength = 0;
      PlainLength = 0;
      SrtpEnabled = false;
      ReceivedStore.Clear();
      HandshakeData.Initialize();
      b.ClearNativeStores();
      object a = FClient;
      ValueUtilities.DisposeAndNull(ref a);
      FClient = (SBDTLSClient.TElDTLSClient)a;
      a = FSocket;
      ValueUtilities.DisposeAndNull(ref a);
      FSocket = (SBSocket.TElSocket)a;
    }
    /// <summary>
    /// Derives SRTP keys from the session exporter, using an empty context and an output length of
    /// twice the key-plus-salt size. With the defaults that is 60 bytes. It is called only from
    /// NotifyCiphersNegotiated when SrtpEnabled is true.
    /// </summary>
    protected internal byte[] GetSrtpKeyMaterial() {
      byte[] a;
      int b = (SrtpMasterKeyLength + SrtpMasterSaltLength) * 2;
      a = SBStrUtils.__Global.StrToUTF8("EXTRACTOR-dtls_srtp");
      byte[] c = ((SBSSLClient.TElSSLClient)FClient).GenerateExporter(a, SBUtils.__Global.EmptyArray(), b);
      return c;
    }
    /// <summary>
    /// This and the following overrides forward a session callback to the matching Fire method on
    /// EventSink. Array arguments are passed as the same array objects, so anything the sink writes
    /// into them is visible to the session code that called the override.
    /// </summary>
    protected internal override void RequestSignature(string a, string b, string c, string d, string[] e) {
      if (EventSink != null) {
        EventSink.FireExternalSign(a, b, c, d, e);
      }
    }
    protected internal override void ReportCertificateValidation(string a, string b, bool[] c) {
      if (EventSink != null) {
        EventSink.FireTLSCertValidate(a, b, c);
      }
    }
    protected internal override void RequestClientCertificate(string a, string b) {
      if (EventSink != null) {
        EventSink.FireTLSCertNeeded(a, b);
      }
    }
    protected internal override void ReportPskIdentity(string a, string b) {
      if (EventSink != null) {
        EventSink.FireTLSPSK(a, b);
      }
    }

    protected internal override void ReportSessionInit(string a, bool[] b) {
      if (EventSink != null) {
        EventSink.FireTLSHandshake(a, b);
      }
    }

    protected internal override void ReportHandshakeEstablished(string a, string b, string c, byte[] d, bool[] e) {
      if (EventSink != null) {
        EventSink.FireTLSEstablished(a, b, c, d, e);
      }
    }
    protected internal override void ReportSessionClosed(string a) {
      if (EventSink != null) {
        EventSink.FireTLSShutdown(a);
      }
    }
    /// <summary>
    /// Joins the two values with ';' and reports them as one notification under a fixed event id.
    /// </summary>
    protected internal override void ReportOcspStatus(string a, string b) {
      if (EventSink != null) {
        EventSink.FireNotification("TLSExtensions.CertificateStatus", a + ";" + b);
      }
    }
    /// <summary>
    /// Passes the parameter name and value straight through as the notification's event id and
    /// parameter.
    /// </summary>
    protected internal override void LogTlsParameter(string a, string b) {
      if (EventSink != null) {
        EventSink.FireNotification(a, b);
      }
    }
    /// <summary>
    /// Acts only on the ServerHello disposition. A non-empty PSK identity hint is stored in
    /// HandshakeData, then reported both as a notification and through the TLSPSK event with the
    /// remote host.
    /// </summary>
    protected internal override void HandleExtensionsReceived(Object Sender, SBSSLCommon.TSBSSLExtensionDisposition Disposition) {
      if (Disposition == SBSSLCommon.TSBSSLExtensionDisposition.tedServerHello) {
        string a = FClient.PeerExtensions.PSKIdentityHint;
        if (!ValueUtilities.IsNullOrEmptyString(a)) {
          HandshakeData.PreSharedIdentityHint = a;
          if (EventSink != null) {
            EventSink.FireNotification("TLSExtensions.PreSharedIdentityHint", a);
            EventSink.FireTLSPSK(FClient.RemoteHost, a);
          }
        }
        bool e;
        // SRTP counts as negotiated only when it is enabled locally and by the peer, and the peer
        // lists at least one protection profile. The ternary reads "local enabled ? peer enabled :
        // false".
        if (!FClient.Extensions.UseSRTP.Enabled ? false : FClient.PeerExtensions.UseSRTP.Enabled) {
          int[] c = FClient.PeerExtensions.UseSRTP.SrtpProtectionProfiles;
          int d;
          if (c != null) d = ((System.Array)c).Length;
          else d = 0;
          e = d > 0;
        }
        else {
          e = false;
        }
        if (e) {
          SrtpEnabled = true;
          // Only the peer's first profile is reported. A non-empty MKI is appended after ':' in
          // the form produced by BinaryToString.
          a = SBSSLCommon.__Global.GetSRTPProfileNameByID(FClient.PeerExtensions.UseSRTP.SrtpProtectionProfiles[0]);
          byte[] f = FClient.PeerExtensions.UseSRTP.SrtpMKI;
          int g;
          if (f != null) g = ((System.Array)f).Length;
          else g = 0;
          if (g > 0) {
            string h = a;
            string i = ":";
            byte[] j = FClient.PeerExtensions.UseSRTP.SrtpMKI;
            int k = 0;
            byte[] l = FClient.PeerExtensions.UseSRTP.SrtpMKI;
            int m;
            if (l != null) m = ((System.Array)l).Length;
            else m = 0;
            a = h + i + SBBufferUtils.__Global.BinaryToString(j, k, m);
          }
          if (EventSink != null) {
            EventSink.FireNotification("TLSExtensions.SRTP", a);
          }
        }
        else {
          // Clearing the flag here makes NotifyCiphersNegotiated skip the key export for this
          // session.
          SrtpEnabled = false;
        }
      }
    }
    /// <summary>
    /// Runs after cipher negotiation. The key material is exported whenever SRTP was negotiated,
    /// even with no sink. It is then fired as the "SRTPKeyMaterial" notification, covering the
    /// whole buffer.
    /// </summary>
    protected internal override void NotifyCiphersNegotiated(object a) {
      DtlsClientComponent i = this;
      if (SrtpEnabled) {
        byte[] b = i.GetSrtpKeyMaterial();
        if (EventSink != null) {
          ITlsEvents2 c = EventSink;
          string d = "SRTPKeyMaterial";
          byte[] e = b;
          int f = 0;
          byte[] g = b;
          int h;
          if (b != null) h = ((System.Array)g).Length;
          else h = 0;
          c.FireNotification(d, ValueUtilities._k8b(e, f, h));
        }
      }
    }
    /// <summary>
    /// This and GetBytesSent are registered on HandshakeData in the constructor. Their sender
    /// argument is ignored, and they read the counters straight from FClient.
    /// </summary>
    protected internal long GetBytesReceived(object a) {
      long b = FClient.TotalBytesReceived;
      return b;
    }
    protected internal long GetBytesSent(object a) {
      long b = FClient.TotalBytesSent;
      return b;
    }
	/// <summary>
	/// a is the most bytes to return, and b chooses wait mode or poll mode. Wait mode waits for
	/// each datagram up to TimeoutValue (-1 when that is 0). Poll mode uses a zero wait and stops
	/// as soon as any bytes are buffered. Each readable socket triggers DataAvailable, which reads
	/// through HandleReceive and appends through HandleData until more than a bytes are buffered or
	/// the loop flag drops.
	/// </summary>
	protected internal void ReceiveData(int a, bool b) {
      if (FClient != null ? !FClient.Active : true) {
        ValueUtilities.ThrowWithCode(1048579, "The client is not connected");
      }
      ReceivedData = null;
      try {
        IsReceiving = true;
        int c;
        if (b) {
          if (SocketState.TimeoutValue == 0) c = -1;
          else c = SocketState.TimeoutValue;
        }
        else {
          c = 0;
        }
        while (!(a > InputLength && IsReceiving) ? false : !(FClient == null)) {
          if (b ? false : InputLength > 0) break;
          if (FSocket.CanReceive(c)) {
            ((SBSSLClient.TElSSLClient)FClient).DataAvailable();
          }
          else {
            // In wait mode, a socket that stays silent while fewer than a bytes are buffered is a
            // timeout. In poll mode, the flag is set false and the loop ends with whatever is
            // already buffered.
            if (!b ? false : InputLength < a) throw new SBSocket.EElSocketError(96270, "Connection timeout");
            IsReceiving = b;
          }
        }
        // Nothing arrived, so ReceivedData stays null.
        if (InputLength == 0) return;
        // For example, with a = 100 and 250 bytes buffered, the first 100 are copied, the other
        // 150 move to the front, and InputLength becomes 150. With a = 300, all 250 are taken and
        // InputLength drops to 0. The buffer is never shrunk.
        int d = (int)SBUtils.__Global.Min((long)a, (long)InputLength);
        ReceivedData = SBStrUtils.__Global.SBCopy(InputBuffer, 0, d);
        if (d == InputLength) {
          InputLength = 0;
        }
        else {
          SBBufferUtils.__Global.SBMove(InputBuffer, d, InputBuffer, 0, InputLength - a);
          InputLength -= a;
        }
      }
      catch (System.Exception e) {
        StreamUtils.ThrowWithMessage(e, "Failed to receive data");
      }
    }
    /// <summary>
    /// The fatal flag sets HasFatalError, which is never cleared here. The event gets an empty
    /// description.
    /// </summary>
    protected internal void HandleError(object a, int b, bool c, bool d) {
      if (c) {
        HasFatalError = true;
      }
      if (EventSink != null) {
        EventSink.FireError(b, c, d, "");
      }
    }
    /// <summary>
    /// Appends a chunk after the valid bytes. When it doesn't fit, the buffer grows to InputLength
    /// plus twice the chunk size. For example, starting empty, a 1200-byte chunk makes it 2400
    /// bytes, and a following 1000-byte chunk fits without resizing.
    /// </summary>
    protected internal void HandleData(object a, byte[] b) {
      byte[] d = b;
      int e;
      if (b != null) e = ((System.Array)d).Length;
      else e = 0;
      int c = e;
      byte[] f = InputBuffer;
      int g;
      if (f != null) g = ((System.Array)f).Length;
      else g = 0;
      if (g < InputLength + c) {
        InputBuffer = ValueUtilities.ResizeBytes(InputBuffer, InputLength + c * 2);
      }
      SBBufferUtils.__Global.SBMove(b, 0, InputBuffer, InputLength, c);
      InputLength += c;
    }
    /// <summary>
    /// Read callback for the session: b receives data, c is its capacity, and d reports the bytes
    /// produced. If PendingInput holds data, up to c bytes are taken from it and the rest is kept.
    /// For example, 3000 pending bytes with c = 1500 give d = 1500 and leave 1500 pending. In that
    /// case the socket is not read at all.
    /// </summary>
    protected internal void HandleReceive(object a, ref byte[] b, int c, out int d) {
      byte[] i = PendingInput;
      int j;
      if (i != null) j = ((System.Array)i).Length;
      else j = 0;
      if (j > 0) {
        long l = c;
        byte[] m = PendingInput;
        int n;
        if (m != null) n = ((System.Array)m).Length;
        else n = 0;
        d = (int)SBUtils.__Global.Min(l, (long)n);
        if (d > 0) {
          SBBufferUtils.__Global.SBMove(PendingInput, 0, b, 0, d);
          DtlsClientComponent o = this;
          byte[] p = PendingInput;
          int q = d;
          byte[] r = PendingInput;
          int s;
          if (r != null) s = ((System.Array)r).Length;
          else s = 0;
          o.PendingInput = ValueUtilities.CopyBytesRange(p, q, s - d);
        }
        return;
      }
      d = 0;
      try {
        int e;
        string f = "";
        ushort g = (ushort)0;
        // The sender address and port land in locals that are then discarded. A zero-byte read
        // clears IsReceiving, which stops the receive loops.
        e = FSocket.ReceiveFrom(ref b, c, ref d, ref f, ref g);
        if (e != 0) throw new SBSocket.EElSocketError(e, "Failed to receive data");
        IsReceiving = !(d == 0);
      }
      catch (System.Exception h) {
        StreamUtils.RethrowIfError(h);
      }
    }
    /// <summary>
    /// Sends from offset f - c until the remaining count c reaches zero, always to the address and
    /// port the socket was set up with. For example, 3000 bytes sent 1500 at a time take two
    /// passes, at offsets 0 and 1500.
    /// </summary>
    protected internal void HandleSend(object a, byte[] b) {
      int c;
      int d = 0;
      byte[] h = b;
      int i;
      if (b != null) i = ((System.Array)h).Length;
      else i = 0;
      int e;
      int f = i;
      c = f;
      while (c > 0) {
        try {
          if (SocketState.TimeoutValue > 0 ? !FSocket.CanSend(SocketState.TimeoutValue) : false) {
            throw new SBSocket.EElSocketError(96270, "Connection timeout");
          }
          e = FSocket.SendTo(b, f - c, c, ref d, FSocket.Address, (ushort)FSocket.Port, SocketState.TimeoutValue);
          if (e != 0) throw new SBSocket.EElSocketError(e, "Failed to send data");
          c -= d;
        }
        catch (System.Exception g) {
          StreamUtils.RethrowIfError(g);
        }
      }
    }
    /// <summary>
    /// Buffers plain bytes only when the mode value is 4, the same condition that sets
    /// AllowPlainData in CreateClient. It uses the same growth rule as HandleData.
    /// </summary>
    protected internal void HandlePlainData(object a, byte[] b) {
      if (SessionState.TlsModeValue == 4) {
        byte[] d = b;
        int e;
        if (b != null) e = ((System.Array)d).Length;
        else e = 0;
        int c = e;
        byte[] f = PlainBuffer;
        int g;
        if (f != null) g = ((System.Array)f).Length;
        else g = 0;
        if (g < PlainLength + c) {
          PlainBuffer = ValueUtilities.ResizeBytes(PlainBuffer, PlainLength + c * 2);
        }
        SBBufferUtils.__Global.SBMove(b, 0, PlainBuffer, PlainLength, c);
        PlainLength += c;
      }
    }
    /// <summary>
    /// Keys are compared ignoring case, and unknown keys go to the base class. MaxDataSize is
    /// read-only here: it reports 0 without a session, and SetConfig has no branch for it.
    /// </summary>
    protected internal override string GetConfig(string a) {
		string b;
      if (ValueUtilities.EqualsIgnoreCase(a, "DatagramSize")) {
        b = GetConverter().FormatLong(DatagramSize);
      }
      else if (ValueUtilities.EqualsIgnoreCase(a, "MaxDataSize")) {
        if (FClient == null) {
          b = GetConverter().FormatLong(0L);
        }
        else {
          b = GetConverter().FormatLong(FClient.MaxDataSize);
        }
      }
      else if (ValueUtilities.EqualsIgnoreCase(a, "SplitLongData")) {
        b = GetConverter().FormatBool(SplitLongData);
      }
      else if (ValueUtilities.EqualsIgnoreCase(a, "RetransmissionInterval")) {
        b = GetConverter().FormatLong(RetransmissionInterval);
      }
      else if (ValueUtilities.EqualsIgnoreCase(a, "SrtpMasterKeyLen")) {
        b = GetConverter().FormatLong(SrtpMasterKeyLength);
      }
      else if (ValueUtilities.EqualsIgnoreCase(a, "SrtpMasterSaltLen")) {
        b = GetConverter().FormatLong(SrtpMasterSaltLength);
      }
      else {
        b = base.GetConfig(a);
      }
      return b;
    }
    /// <summary>
    /// Each value is cached and, if a session exists, pushed into it at once. The SRTP lengths take
    /// effect at the next key export. A RetransmissionInterval of 0 turns the timer off, and any
    /// other value sets TimerValue before the timer is enabled.
    /// </summary>
    protected internal override void SetConfig(string a, string b) {
      if (ValueUtilities.EqualsIgnoreCase(a, "DatagramSize")) {
        DatagramSize = GetConverter().ParseIntValue(b);
        if (FClient != null) {
          FClient.DatagramSize = DatagramSize;
        }
      }
      else if (ValueUtilities.EqualsIgnoreCase(a, "SplitLongData")) {
        SplitLongData = GetConverter().ParseBoolValue(b);
        if (FClient != null) {
          FClient.SplitLongData = SplitLongData;
        }
      }
      else if (ValueUtilities.EqualsIgnoreCase(a, "RetransmissionInterval")) {
        RetransmissionInterval = GetConverter().ParseIntValue(b);
        if (FClient != null) {
          if (RetransmissionInterval == 0) {
            FClient.UseRetransmissionTimer = false;
          }
          else {
            FClient.TimerValue = RetransmissionInterval;
            FClient.UseRetransmissionTimer = true;
          }
        }
      }
      else if (ValueUtilities.EqualsIgnoreCase(a, "SrtpMasterKeyLen")) {
        SrtpMasterKeyLength = GetConverter().ParseIntValue(b);
      }
      else if (ValueUtilities.EqualsIgnoreCase(a, "SrtpMasterSaltLen")) {
        SrtpMasterSaltLength = GetConverter().ParseIntValue(b);
      }
      else {
        base.SetConfig(a, b);
      }
    }
    /// <summary>
    /// Clears the base state first. ApplyDefaults then restores the settings and closes any
    /// connection.
    /// </summary>
    protected internal override void ClearState() {
      DtlsClientComponent a = this;
      base.ClearState();
      a.ApplyDefaults();
    }
    /// <summary>
    /// Only an owner that implements ITlsEvents2 becomes the event sink. The byte-count handlers
    /// are attached before ApplyDefaults runs.
    /// </summary>
    public DtlsClientComponent(object a, object b) : base(a, b) {
      DtlsClientComponent c = this;
      if (a is ITlsEvents2) {
        EventSink = (ITlsEvents2)a;
      }
      FClient = null;
      HandshakeData.SentBytesHandler += new SenderLengthHandler(GetBytesSent);
      HandshakeData.ReceivedBytesHandler += new SenderLengthHandler(GetBytesReceived);
      c.ApplyDefaults();
    }
    /// <summary>
    /// The finally block makes sure base disposal runs even when closing the connection throws.
    /// </summary>
    public override void DisposeManaged() {
      DtlsClientComponent a = this;
      try {
        a.CloseConnection();
      }
      finally {
        base.DisposeManaged();
      }
    }
    /// <summary>
    /// Requires a non-empty address and no existing session. On failure, the catch block resets
    /// state so that Connect can be tried again.
    /// </summary>
    public void Connect(string a, int b) {
      DtlsClientComponent j = this;
      if (ValueUtilities.IsNullOrEmptyString(a)) {
        ValueUtilities.ThrowWithCode(1048577, "No address specified");
      }
      if (FClient != null) {
        ValueUtilities.ThrowWithCode(1048579, "The component is already connected");
      }
      CreateClient(a, b);
      // Enabled is true for mode values 0, 3 and 4 and false for any other. For example, with 3
      // the inner test is true and its negation false, so the result is true. With 4 the inner
      // test is false, so the result is 4 == 4, which is true. With 1 the result is 1 == 4, which
      // is false.
      FClient.Enabled = !(SessionState.TlsModeValue != 0 ? SessionState.TlsModeValue == 3 : true) ? SessionState.TlsModeValue == 4 : true;
      // Intercept hooks receive the socket and the session object before the socket is bound and
      // the handshake starts.
      j.RaiseIntercept(0, "DTLSClient.BeforeConnect.Socket", FSocket);
      j.RaiseIntercept(0, "DTLSClient.BeforeConnect.Client", FClient);
      try {
        FSocket.Bind(true);
        int c;
        if (SocketState.TimeoutValue == 0) c = -1;
        else c = SocketState.TimeoutValue;
        // Resumes only when resumption is enabled and the session reports it can resume. Otherwise
        // a full handshake is opened.
        if (!SessionState.ResumptionEnabled ? false : FClient.CanResume) {
          FClient.Resume();
        }
        else {
          ((SBSSLClient.TElSSLClient)FClient).Open();
        }
        // Pumps datagrams until the handshake completes. Each wait lasts up to TimeoutValue (no
        // limit when that is 0), and a silent socket ends the connect with a timeout.
        while (!FClient.Active) {
          if (!FSocket.CanReceive(c)) throw new SBSocket.EElSocketError(96270, "Connection timeout");
          ((SBSSLClient.TElSSLClient)FClient).DataAvailable();
        }
        LoadConnectionInfo();
        j.RaiseIntercept(0, "DTLSClient.AfterConnect.Socket", FSocket);
        j.RaiseIntercept(0, "DTLSClient.AfterConnect.Client", FClient);
      }
      catch (System.Exception d) {
        ((SBSSLClient.TElSSLClient)FClient).Close(true);
        // Both objects are closed with the fatal flag, and ResetState12 then disposes and nulls
        // them so the component is back to its unconnected state.
        FSocket.Close(true);
        j.ResetState12();
        StreamUtils.ThrowWithMessage(d, "Connection failed");
      }
    }
    /// <summary>
    /// Does nothing without a session. ResetState12 sits in finally, so state is cleared even when
    /// Close throws.
    /// </summary>
    public void CloseConnection() {
      DtlsClientComponent c = this;
      if (FClient == null) {
        return;
      }
      try {
        try {
          ((SBSSLClient.TElSSLClient)FClient).Close(HasFatalError);
          FSocket.Close(HasFatalError);
        }
        catch (System.Exception a) {
          StreamUtils.RethrowIfError(a);
        }
      }
      finally {
        c.ResetState12();
      }
    }
    /// <summary>
    /// Poll mode: returns up to a bytes that are already available, without waiting for more.
    /// </summary>
    public void ReceiveAvailable(int a) {
      DtlsClientComponent b = this;
      b.ReceiveData(a, false);
    }
    /// <summary>
    /// Wait mode: waits until a bytes are buffered or a receive times out.
    /// </summary>
    public void ReceiveAll(int a) {
      DtlsClientComponent b = this;
      b.ReceiveData(a, true);
    }
	/// <summary>
	/// Same flow as ReceiveData, but over PlainBuffer. It is still allowed after the session goes
	/// inactive while buffered plain bytes remain, and the loop also stops when FClient becomes
	/// null.
	/// </summary>
	public void ReceiveBuffered(int a, bool b) {
      if (FClient != null ? !FClient.Active && PlainLength == 0 : true) {
        ValueUtilities.ThrowWithCode(1048579, "The client is not connected");
      }
      ReceivedData = null;
      try {
        IsReceiving = true;
        int c;
        if (b) {
          if (SocketState.TimeoutValue == 0) c = -1;
          else c = SocketState.TimeoutValue;
        }
        else {
          c = 0;
        }
        while (a <= PlainLength ? false : IsReceiving) {
          if (b ? false : PlainLength > 0) break;
          if (FClient == null) break;
          if (FSocket.CanReceive(c)) {
            ((SBSSLClient.TElSSLClient)FClient).DataAvailable();
          }
          else {
            if (!b ? false : PlainLength < a) throw new SBSocket.EElSocketError(96270, "Connection timeout");
            IsReceiving = b;
          }
        }
        if (PlainLength == 0) return;
        int d = (int)SBUtils.__Global.Min((long)a, (long)PlainLength);
        ReceivedData = ValueUtilities.CopyBytesRange(PlainBuffer, 0, d);
        if (d == PlainLength) {
          PlainLength = 0;
        }
        else {
          ValueUtilities.CopyBytes(PlainBuffer, d, PlainBuffer, 0, PlainLength - a);
          PlainLength -= a;
        }
      }
      catch (System.Exception e) {
        StreamUtils.ThrowWithMessage(e, "Failed to receive data");
      }
    }
    /// <summary>
    /// The string is sent as its UTF-8 bytes.
    /// </summary>
    public void SendString(string a) {
      if (FClient != null ? !FClient.Active : true) {
        ValueUtilities.ThrowWithCode(1048579, "The client is not connected");
      }
      try {
        byte[] b = SBStrUtils.__Global.StrToUTF8(a);
        SBDTLSClient.TElDTLSClient e = FClient;
        byte[] f = b;
		int g = 0;
        byte[] h = b;
        int i;
        if (b != null) i = ((System.Array)h).Length;
        else i = 0;
        e.SendData(f, g, i);
      }
      catch (System.Exception c) {
        StreamUtils.ThrowWithMessage(c, "Failed to send data");
      }
    }
    public void SendBytes(byte[] a) {
      if (FClient != null ? !FClient.Active : true) {
        ValueUtilities.ThrowWithCode(1048579, "The client is not connected");
      }
      try {
        SBDTLSClient.TElDTLSClient d = FClient;
        byte[] e = a;
        int f = 0;
        byte[] g = a;
        int h;
        if (a != null) h = ((System.Array)g).Length;
        else h = 0;
        d.SendData(e, f, h);
      }
      catch (System.Exception b) {
        StreamUtils.ThrowWithMessage(b, "Failed to send data");
      }
    }
	/// <summary>
	/// Goes through SendPlainData rather than SendData.
	/// </summary>
	public void SendPlainBytes(byte[] a) {
      if (FClient != null ? !FClient.Active : true) {
        ValueUtilities.ThrowWithCode(1048579, "The client is not connected");
      }
      try {
        SBDTLSClient.TElDTLSClient d = FClient;
        byte[] e = a;
        int f = 0;
        byte[] g = a;
        int h;
        if (a != null) h = ((System.Array)g).Length;
        else h = 0;
        d.SendPlainData(e, f, h);
      }
      catch (System.Exception b) {
        StreamUtils.ThrowWithMessage(b, "Failed to send data");
      }
    }
	/// <summary>
	/// Stores a copy of the input, then calls DataAvailable repeatedly so HandleReceive drains
	/// PendingInput. If a call consumes nothing, the remainder is dropped; otherwise the loop would
	/// spin forever.
	/// </summary>
	public void ProcessPendingInput(byte[] a) {
      PendingInput = ValueUtilities.CloneBytes(a);
      while ((PendingInput != null ? PendingInput.Length : 0) > 0 && FClient != null) {
        int b = PendingInput != null ? PendingInput.Length : 0;
        ((SBSSLClient.TElSSLClient)FClient).DataAvailable();
        int c = PendingInput != null ? PendingInput.Length : 0;
        if (c == b) {
          PendingInput = ValueUtilities.EmptyBytes();
          break;
        }
      }
    }
    public bool SendKeepAlive() {
      if (FClient != null ? !FClient.Active : true) {
        ValueUtilities.ThrowWithCode(1048579, "The client is not connected");
      }
      bool a;
      try {
        a = FClient.SendKeepAlive();
      }
      catch (System.Exception b) {
        a = false;
        StreamUtils.ThrowWithMessage(b, "Operation failed");
      }
      return a;
    }
    /// <summary>
    /// Uses the same exporter as the SRTP key derivation, with a UTF-8 label, caller-supplied
    /// context and the requested length.
    /// </summary>
    public byte[] ExportKeyingMaterial(string a, byte[] b, int c) {
      byte[] d = ((SBSSLClient.TElSSLClient)FClient).GenerateExporter(SBStrUtils.__Global.StrToUTF8(a), b, c);
      return d;
    }
    /// <summary>
    /// Acts only when the session is disabled, for example after Disconnect or when Connect's mode
    /// test left it disabled. It runs a full handshake on the existing socket, never a resume, then
    /// reloads the handshake info.
    /// </summary>
    public void Reconnect() {
      if (! FClient.Enabled) {
      try {
        ((SBSSLClient.TElSSLClient)FClient).Close(true);
        FClient.Enabled = true;
        ((SBSSLClient.TElSSLClient)FClient).Open();
        int a;
        if (SocketState.TimeoutValue == 0) a = -1;
        else a = SocketState.TimeoutValue;
        while (!FClient.Active) {
          if (!FSocket.CanReceive(a)) throw new SBSocket.EElSocketError(96270, "Connection timeout");
          ((SBSSLClient.TElSSLClient)FClient).DataAvailable();
        }
        HandshakeData.Load(FClient.ConnectionInfo);
      }
      catch (System.Exception b) {
        StreamUtils.ThrowWithMessage(b, "TLS connection error");
      }
      }
    }
    /// <summary>
    /// Closes only the TLS layer, ignoring errors from Close, and marks the session disabled. The
    /// socket stays open, which is what Reconnect relies on.
    /// </summary>
    public void Disconnect(bool a) {
      try {
        if (FClient.Enabled) {
          try {
            ((SBSSLClient.TElSSLClient)FClient).Close(a);
          }
          catch (System.Exception) {
          }
        }
        FClient.Enabled = false;
      }
      catch (System.Exception b) {
        StreamUtils.ThrowWithMessage(b, "TLS connection error");
      }
    }
    public bool IsConnected() {
		bool a = FClient != null && FClient.Active;
		return a;
    }
	/// <summary>
	/// Returns a copy, so callers can't change ReceivedData.
	/// </summary>
	public byte[] GetReceivedBytes() {
		byte[] a = SBBufferUtils.__Global.CloneArray(ReceivedData);
		return a;
    }
    public string GetReceivedString() {
		string a = SBUtils.__Global.StringOfBytes(ReceivedData);
		return a;
    }
    public override ComponentBase.ValueConverter GetConverter() {
      return DtlsClientComponent.ComponentDescriptor.Instance96;
    }
    /// <summary>
    /// A single shared descriptor is created by the static constructor. CreateComponent passes its
    /// two arguments straight to the component constructor.
    /// </summary>
    public class ComponentDescriptor : TlsClientSettingsBase.ClientHelper {
      public static readonly DtlsClientComponent.ComponentDescriptor Instance96;
      protected internal ComponentDescriptor() {
      }
      static ComponentDescriptor() {
        Instance96 = new DtlsClientComponent.ComponentDescriptor();
      }
      public override System.Type GetComponentType() {
        return typeof(DtlsClientComponent);
      }
      public override object CreateComponent(object a, object b) {
        return new DtlsClientComponent(a, b);
      }
    }
    /// <summary>
    /// Resets the counters but keeps PlainBuffer, so its capacity is reused. The session object
    /// gets the cached datagram, split and timer settings with AutoAdjustTimerValue off. The common
    /// TLS events are wired first and this class's data, error, receive and send handlers after
    /// them. Then the settings are applied with the socket, and the stores are copied in.
    /// </summary>
    internal void CreateClient(string a, int b) {
      DtlsClientComponent c = this;
      InputBuffer = null;
      IsReceiving = false;
      InputLength = 0;
      PlainLength = 0;
      SrtpEnabled = false;
      FSocket = new SBSocket.TElSocket();
      FSocket.SocketType = 1;
      FSocket.Address = a;
      FSocket.Port = b;
      FClient = new SBDTLSClient.TElDTLSClient();
      FClient.AutoAdjustTimerValue = false;
      FClient.DatagramSize = DatagramSize;
      FClient.SplitLongData = SplitLongData;
      FClient.AllowPlainData = SessionState.TlsModeValue == 4;
      if (RetransmissionInterval == 0) {
        FClient.UseRetransmissionTimer = false;
      }
      else {
        FClient.TimerValue = RetransmissionInterval;
        FClient.UseRetransmissionTimer = true;
      }
      c.SetupTLSClientEvents((SBSSLClient.TElSSLClient)FClient);
      FClient.OnData += new SBUtils.TSBDataEvent(HandleData);
      FClient.OnPlainData += new SBSSLClient.TSBPlainDataEvent(HandlePlainData);
      FClient.OnError += new SBUtils.TSBErrorEvent(HandleError);
      FClient.OnReceive += new SBUtils.TSBReceiveEvent(HandleReceive);
      FClient.OnSend += new SBUtils.TSBSendEvent(HandleSend);
      c.ApplyTLSClientSettings((SBSSLClient.TElSSLClient)FClient, FSocket);
      c.CopyStoresToNative();
    }

    /// <summary>
    /// Copies the session's connection info into HandshakeData once the handshake is active.
    /// </summary>
    internal void LoadConnectionInfo() {
      HandshakeData.Load(FClient.ConnectionInfo);
    }
  }
}

namespace nsoftware.SecureBlackbox {
/// <summary>
/// An empty subclass of the type-editor base, hidden from COM by the attribute.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public class AboutDTLSClientTypeEditor : Core.TypeEditorBase {
}
}
