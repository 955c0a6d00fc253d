using System;
using System.IO;
using Asn1Support;

namespace CertificateTools {
  // The command/response half of AuthConfig, the absent base of the line-protocol clients (FtpSession,
  // ImapClient, Pop3Client, SmtpMailer, TelnetClient, RcmdClient; DirectoryClient's hooks are in
  // AuthConfig.cs). Written from the clients; its async twin is TlsHandshake's TransferSession.
  //
  // Each client overrides the base hooks under its own names, so each hook is a chain: the
  // TcpClientControl member the base calls hands on to the first client name, every name's default
  // hands on to the next, and the last one does the base work. Whichever name a client overrides is
  // reached, and a client's base.X() call goes on down the chain.
  //
  // Responses: input is framed in lines by TcpClientControl (the terminator set with SetEndOfLine);
  // each line, or the buffered bytes up to a terminator, becomes ResponseText and input pauses until
  // the next ReadResponse. Downloads go to OutputStream or OutputPath, uploads come from UploadStream or
  // UploadPath, with Start/Transfer/End events per direction (0 up, 1 down).
  internal partial class AuthConfig {
    public const int ErrorFileCreate = 304;
    public const int ErrorFileWrite = 304;
    public const int ErrorFileRead = 305;
    protected internal const string Eol = ByteConstants.Crlf;

    // Per direction: the size expected and the share of it done.
    internal class TransferProgress {
      public long ExpectedSize;
      public long TotalLength { get { return ExpectedSize; } set { ExpectedSize = value; } }
      public long _rNA { get { return ExpectedSize; } set { ExpectedSize = value; } }
      // -1 once done exceeds the expected size, 0 while the size is unknown; 512 of 2048 gives 25.
      public int GetPercentDone(long done) {
        if (done > ExpectedSize) return -1;
        return ExpectedSize > 0 ? (int)(done * 100L / ExpectedSize) : 0;
      }
      public int GetPercent(long done) { return GetPercentDone(done); }
      public int _LJB(long done) { return GetPercentDone(done); }
    }

    protected internal string ResponseText;
    protected internal ByteBuffer2 ReceiveBuffer = new ByteBuffer2();
    protected internal string OutputPath = "";
    protected internal ByteStream OutputStream;
    protected internal string UploadPath = "";
    protected internal ByteStream UploadStream;
    protected internal long WriteOffset;
    protected internal TransferProgress[] Transfers = { new TransferProgress(), new TransferProgress() };
    // Set when a GSSAPI (Kerberos) mechanism is chosen: the security layer then wraps the session.
    protected internal bool UseSealing;
    // The client's charset and header codec (named like the static TextEncoder, which it stands for in the
    // clients).
    protected internal MailTextCodec TextEncoder = new MailTextCodec();
    private ByteStream outputFile;
    private int transferBufferSize;
    private int charsetId;

    // ---- hooks: the connection ----
    public override void Connect() { OpenSession(); }
    public virtual void OpenSession() { OnConnected(); }
    public virtual void OnConnected() { Login(); }
    public virtual void Login() { LoginWithPassword(); }
    public virtual void LoginWithPassword() { NegotiateStartTls(); }

    public override void Disconnect() { Logout(); }
    public virtual void Logout() { Logout2(); }
    public virtual void Logout2() { base.Disconnect(); }

    public override void Reset() { ResetConnection(); }
    public virtual void ResetConnection() { ResetSession(); }
    public virtual void ResetSession() { base.Reset(); }

    public override void Interrupt() { CancelAction(); }
    public virtual void CancelAction() { Cancel(); }
    public virtual void Cancel() { ClearAction(); }
    internal virtual void ClearAction() { Close(); }
    internal virtual void Close() { base.Interrupt(); }

    // The clients run SSL themselves (implicit after the connect, explicit after their STARTTLS step)
    // and set mode 3 here; the default picks explicit on the protocol's own port and implicit elsewhere.
    internal override void ResolveSslStartMode() { SetClosedState(); }
    internal virtual void SetClosedState() { SetAuthState(); }
    internal virtual void SetAuthState() { SetTransferState(); }
    internal virtual void SetTransferState() { ApplyDefaults(); }
    internal virtual void ApplyDefaults() { InitializeTimeout(); }
    internal virtual void InitializeTimeout() {
      ActiveSslStartMode = GetSslStartMode();
      if (ActiveSslStartMode == 0)
        ActiveSslStartMode = GetRemotePort() == _P4i ? 2 : 1;
    }

    // Each operation starts here. The SSL phase is set after the base reset so the reset cannot clear
    // it; clients that negotiate at connect set it back to 0.
    internal override void ResetSession4() { ClearPending(); }
    internal virtual void ClearPending() { ResetDecoder(); }
    internal virtual void ResetDecoder() { ResetPending(); }
    internal virtual void ResetPending() { ClearSession(); }
    internal virtual void ClearSession() {
      base.ResetSession4();
      SslPhase = 1;
    }

    internal override void WaitFor(int milliseconds) { WaitAndKeepAlive(milliseconds); }
    internal virtual void WaitAndKeepAlive(int milliseconds) { base.WaitFor(milliseconds); }

    public override void SetRetryCount(int seconds) { SetTimeout(seconds); }
    public virtual void SetTimeout(int seconds) { base.SetRetryCount(seconds); }
    public int GetTimeout() { return GetRetryCount(); }
    public virtual void SetSendTimeout(int value) { SetOutBufferSize(value); }
    public virtual void SetReceiveTimeout(int value) { SetInBufferSize(value); }
    protected internal virtual int GetIdleTimeout() { return GetMaxLineLength(); }

    public virtual void SetHostAddress(string host) { SetRemoteHost(host); }

    public override void Dispose(bool disposing) { ReleaseResources(disposing); }
    public virtual void ReleaseResources(bool disposing) {
      OnInterruptRequested(disposing);
      base.Dispose(disposing);
    }

    // ---- hooks: the listener, settings, mechanism, charset ----
    public virtual void SetEventSink(object sink) { SetTarget(sink); }
    public virtual void SetTarget(object sink) { SetContext(sink); }
    public virtual void SetContext(object sink) { AttachEventSink(sink); }
    public virtual void AttachEventSink(object sink) { RegisterEventSinks(sink); }

    protected internal override string ApplyOption(PropertyRequest request) { return HandleSettingAccess(request); }
    protected internal virtual string HandleSettingAccess(PropertyRequest request) { return ApplySetting(request); }
    protected internal virtual string ApplySetting(PropertyRequest request) { return ConfigurationValue(request); }
    protected internal virtual string ConfigurationValue(PropertyRequest request) { return ProcessOption(request); }
    protected internal virtual string ProcessOption(PropertyRequest request) { return GetOrSetProperty(request); }
    protected internal virtual string GetOrSetProperty(PropertyRequest request) { return GetProperty(request); }
    protected internal virtual string GetProperty(PropertyRequest request) { return base.ApplyOption(request); }

    public virtual void OnStateChanged(int mechanism) { OnNotification(mechanism); }
    public virtual void OnNotification(int mechanism) { SetAuthMechanism(mechanism); }

    public virtual void SetCharset(int charset) { charsetId = charset; }
    public int GetCharsetId() { return charsetId; }

    // ---- hooks: events ----
    public override void FireDataIn(byte[] data, bool isLine) { OnDataReceived(data, isLine); }
    public virtual void OnDataReceived(byte[] data, bool isLine) { ProcessBytes(data, isLine); }

    // A whole line with nothing buffered is the response as it is. Otherwise the bytes are buffered and
    // a line is taken once a terminator is in; with none yet, input stays on for the rest.
    public virtual void ProcessBytes(byte[] data, bool isLine) {
      if (isLine && ReceiveBuffer.Length() == 0)
        ResponseText = DecodeBytes(data, 0, data.Length);
      else {
        ReceiveBuffer.Append(data);
        if (isLine) ReceiveBuffer.Append(GetCommandBuffer());
        if (!TryReadLine()) return;
      }
      SetInputEnabled(false);
    }

    public override void FireConnected(int code, string description) { OnConnected(code, description); }
    public virtual void OnConnected(int code, string description) { base.FireConnected(code, description); }
    public override void FireDisconnected(int code, string description) { OnDisconnected(code, description); }
    public virtual void OnDisconnected(int code, string description) { base.FireDisconnected(code, description); }
    public override void FireConnectionStatus(string eventName, int code, string description, string detail) {
      OnConnectionStatus(eventName, code, description, detail);
    }
    public virtual void OnConnectionStatus(string eventName, int code, string description, string detail) {
      RaiseConnectionStatus(eventName, code, description, detail);
    }
    public virtual void RaiseConnectionStatus(string eventName, int code, string description, string detail) {
      base.FireConnectionStatus(eventName, code, description, detail);
    }
    public override void FireError(int code, string description) { OnError7(code, description); }
    public virtual void OnError7(int code, string description) { OnError2(code, description); }
    public virtual void OnError2(int code, string description) { OnError(code, description); }
    public override void OnError(int code, string description) { RaiseError(code, description); }
    public virtual void RaiseError(int code, string description) { base.FireError(code, description); }
    public override void FireReadyToSend() { OnReadyToSend(); }
    public virtual void OnReadyToSend() { base.FireReadyToSend(); }

    public virtual void RaiseTrace(int direction, string text) { OnTrace(direction, text); }
    public virtual void OnTrace(int direction, string text) { OnPITrail(direction, text); }
    public virtual void OnPITrail(int direction, string text) { OnPiTrail(direction, text); }
    public virtual void OnPiTrail(int direction, string text) { }
    public virtual void RaiseStartTransfer(int direction) { OnStartTransfer(direction); }
    public virtual void OnStartTransfer(int direction) { }
    public virtual void RaiseTransfer(int direction, long done, byte[] text) { OnTransfer(direction, done, text); }
    public virtual void OnTransfer(int direction, long done, byte[] text) { }
    public virtual void RaiseEndTransfer(int direction) { OnEndTransfer(direction); }
    public virtual void OnEndTransfer(int direction) { }

    // ---- errors ----
    public void ReportError(NativeException e) { FireError(e.GetCode(), e.GetDescription()); }
    // Recorded errors end the data handling (TcpClientControl drops input while one is held) and are
    // thrown by the waiting reader.
    public void RecordError(NativeException e) { OnError((Exception)e); }
    public void HandleException(NativeException e) { OnError((Exception)e); }
    protected internal NativeException pendingException { get { return PendingException; } }
    protected internal NativeException pendingOperation { get { return PendingException; } }
    public void ClearPendingOperation() { lock (SyncRoot) PendingException = null; }

    // ---- connection and timing ----
    public bool IsOpen() { return IsConnected(); }
    // Connects (blocking) with input paused and nothing left over from an earlier session.
    public void OpenConnection() {
      if (IsConnected()) return;
      SetInputEnabled(false);
      ReceiveBuffer.Clear();
      ConnectInternal(true, true);
    }
    public void CloseConnection(bool connect, bool wait) { ConnectInternal(connect, wait); }
    // Ends an operation ResetSession4 started: no deadline, and the thread it took is given back.
    public void FinishOperation() {
      LastTimeoutStamp = 0;
      if (SynchronizeEvents) PopThread();
    }
    public void ReleaseDeferredDisconnect() { FinishOperation(); }
    public void DoEvents() { WaitFor(0); }
    // Lets pending events run (the mailers' Send).
    public virtual void Send() { DoEvents(); }
    public void StopWorker() { DoEvents(); }
    public void Poll() { WaitRemaining(); }
    public void SetBusy(bool busy) { SetInputEnabled(busy); }
    public bool MaskSensitiveData() { return GetMaskSensitiveData(); }
    public bool HidesCredentials() { return GetMaskSensitiveData(); }
    public string GetServicePrincipalName() { return GetKerberosSpn(); }
    public string GetServicePrincipal() { return GetKerberosSpn(); }
    public int GetBufferSize() { return transferBufferSize; }
    public void SetBufferSize(int size) { transferBufferSize = size; }

    public void SetEndOfLine(string terminator) { SetCommandBuffer(StringUtil.GetBytes(terminator)); }
    public byte[] GetEndOfLine() { return GetCommandBuffer(); }

    // ---- commands and responses ----
    // Reads one response into ResponseText. A line already buffered is taken without waiting; a
    // connection lost first throws the recorded error, else 32000.
    internal virtual void ReadResponse() {
      ResponseText = null;
      if (ReceiveBuffer.Length() > 0 && TryReadLine()) return;
      SetInputEnabled(true);
      WaitFor(0);
      while (ResponseText == null) {
        if (!IsConnected())
          throw LastError != null ? LastError : new NativeException(ErrorConnectionClosed, "Connection closed.");
        WaitRemaining();
      }
    }

    // A null command sends nothing and only reads a reply.
    internal void SendCommand(string command, string suffix) {
      if (command != null) SendCommandLine(command + suffix);
      ReadResponse();
    }

    internal void SendCommandLine(string line) { SendString(line, null); }

    // Commands go out in the client's charset (TextEncoder; UTF-8 while none is set).
    internal void SendString(string text, ByteStream target) {
      SendBlock(TextEncoder.Encode(text), 1, target);
    }

    internal void SendData(byte[] data, int sendMode, ByteStream target) { SendBlock(data, sendMode, target); }

    internal void SendBlock(byte[] data, int sendMode, ByteStream target) {
      SendBytes(data, 0, data.Length, sendMode, target);
    }

    public void SendBytes(byte[] data, int offset, int count, int sendMode) { SendBytes(data, offset, count, sendMode, null); }

    // Send mode 1 is protocol text; any other mode is transfer data and is reported through Transfer
    // with the running total. With a target stream the bytes go there instead of the connection.
    internal void SendBytes(byte[] data, int offset, int count, int sendMode, ByteStream target) {
      if (target != null) {
        try {
          target.WriteRange(data, offset, count);
        } catch (IOException ex) {
          throw new NativeException(ErrorFileWrite, ex.Message);
        }
      } else
        SendData(data, offset, count);
      if (sendMode != 1) OnBytesSent(count, StringUtil.SubArray(data, offset, count));
    }

    private void OnBytesSent(int count, byte[] data) {
      if (LastError == null) {
        WriteOffset += count;
        RaiseTransfer(0, WriteOffset, data);
      }
    }

    protected internal virtual string DecodeBytes(byte[] data, int offset, int count) {
      return StringUtil.Decode(StringUtil.SubArray(data, offset, count), GetCharset());
    }

    internal bool TryReadLine() { return TryReadResponse(true); }

    // With consume false only reports whether a full line is buffered. An empty terminator finds none.
    internal bool TryReadResponse(bool consume) {
      byte[] terminator = GetCommandBuffer();
      if (terminator.Length == 0) return false;
      byte[] buffered = ReceiveBuffer.ToArray();
      int index = ByteBuffer2.IndexOf(buffered, terminator);
      if (index != -1 && consume) {
        ResponseText = DecodeBytes(buffered, 0, index);
        ReceiveBuffer._Vnh(0, index + terminator.Length);
      }
      return index != -1;
    }

    // Pads the text so a blank-line separator exists and cuts after the separator's first CRLF:
    // "A: 1\r\nB: 2" gives "A: 1\r\nB: 2\r\n". Null or empty gives "".
    internal static string NormalizeHeaders(string text) {
      if (text == null || text.Length == 0) return "";
      string padded = text.EndsWith("\r", StringComparison.Ordinal) ? text + "\n\r\n" : text + "\r\n\r\n";
      int end = padded.IndexOf("\r\n\r\n", StringComparison.Ordinal);
      return padded.Substring(0, end + 2);
    }

    // CRAM-MD5 (RFC 2195): the user name, a space and the HMAC-MD5 of the challenge keyed with the
    // secret in lower-case hex, base64 encoded. The challenge comes base64 encoded.
    public byte[] ComputeCramMd5Response(byte[] challenge, string user, string secret) {
      byte[] decoded = Convert.FromBase64String(StringUtil.ToText(challenge).Trim());
      byte[] digest;
      using (System.Security.Cryptography.HMACMD5 hmac = new System.Security.Cryptography.HMACMD5(StringUtil.ToBytes(secret)))
        digest = hmac.ComputeHash(decoded);
      System.Text.StringBuilder hex = new System.Text.StringBuilder();
      for (int i = 0; i < digest.Length; i++) hex.Append(digest[i].ToString("x2"));
      return StringUtil.ToBytes(Convert.ToBase64String(StringUtil.ToBytes(user + " " + hex)));
    }

    // The next GSSAPI token for a server challenge (base64), from the Kerberos context BuildAuthToken
    // started.
    public string ContinueKerberos(string challenge, string user) {
      bool[] done = new bool[1];
      return ProcessAuthChallenge(challenge, 1, done);
    }
    public string GetGssapiResponse(string challenge, string user) { return ContinueKerberos(challenge, user); }
    public string GetSecurityToken(string scheme, string user, string password, string host, string challenge) {
      return BuildAuthToken(scheme, user, password, host, challenge);
    }

    // ---- local file and streams ----
    // A non-empty output file drops the output stream; a stream set later wins over the file.
    public virtual void ClearCachedUpload(string path) {
      OutputPath = path == null ? "" : path;
      if (OutputPath.Length != 0) OutputStream = null;
    }
    public void SetOutputStream(ByteStream stream) { OutputStream = stream; }
    public void SetUploadFile(string path) {
      UploadPath = path == null ? "" : path;
      if (UploadPath.Length != 0) UploadStream = null;
    }
    public void SetUploadStream(ByteStream stream) { UploadStream = stream; }

    // True when downloaded data has somewhere to go.
    protected internal bool HasOutput() { return OutputStream != null || OutputPath.Length != 0; }

    // The bytes left to upload: from the stream when one is set, else the file's length, else 0.
    protected internal long GetUploadFileLength() {
      if (UploadStream != null) {
        try {
          Stream stream = UploadStream.baseStream;
          try {
            if (stream.Length == 0L && stream.Position == 0L && stream is MemoryStream && UploadStream.AvailableBytes() > 0)
              return UploadStream.AvailableBytes();
            return stream.Length - stream.Position;
          } catch (IOException) { }
          return UploadStream.AvailableBytes();
        } catch (Exception) {
          return 0L;
        }
      }
      if (UploadPath.Length > 0) {
        if (!File.Exists(UploadPath))
          throw new NativeException(ErrorCannotOpenFile, "Specified file does not exist.");
        return new FileInfo(UploadPath).Length;
      }
      return 0L;
    }

    // Opens OutputPath: offset 0 starts the file afresh, a positive offset resumes there.
    protected internal virtual void ResetLocalFile(long offset) {
      try {
        if (offset == 0 && File.Exists(OutputPath)) File.Delete(OutputPath);
        FileStream file = new FileStream(OutputPath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read);
        file.SetLength(offset);
        file.Position = offset;
        outputFile = new ByteStream(file);
      } catch (IOException) {
        throw new NativeException(ErrorFileCreate, "Cannot open/write file \"" + OutputPath + "\".");
      } catch (UnauthorizedAccessException) {
        throw new NativeException(ErrorFileCreate, "Cannot open/write file \"" + OutputPath + "\".");
      }
    }

    // The output stream wins over the file; with neither nothing is written. The terminator follows
    // the data unless empty.
    protected internal void WriteToOutput(byte[] data, byte[] terminator) {
      WriteToOutput(data, 0, data.Length, terminator);
    }

    protected internal void WriteToOutput(byte[] data, int offset, int count, byte[] terminator) {
      ByteStream target = OutputStream != null ? OutputStream : outputFile;
      if (target == null) return;
      try {
        target.WriteRange(data, offset, count);
        if (terminator.Length != 0) target.WriteBytes(terminator);
      } catch (IOException) {
        CloseOutput();
        throw new NativeException(ErrorFileWrite, OutputStream != null ? "Cannot write to local stream." : "Cannot write file \"" + OutputPath + "\".");
      }
    }

    // The output stream is closed (and dropped) only when CloseStreamAfterTransfer is set; the output
    // file always is.
    protected internal void CloseOutput() {
      if (OutputStream != null && CloseStreamAfterTransfer) {
        try {
          OutputStream.Close();
        } catch (IOException) {
        } finally {
          OutputStream = null;
        }
      }
      if (outputFile != null) {
        try {
          outputFile.Close();
        } catch (IOException) {
        } finally {
          outputFile = null;
        }
      }
    }

    internal void SendFileData(string path, int sendMode, int format, bool flag) { SendFileData(path, sendMode, format, flag, null); }

    // Uploads a file; format 1 dot-stuffs it on the way (a line starting "." goes out as "..").
    internal void SendFileData(string path, int sendMode, int format, bool flag, ByteStream target) {
      ByteStream source = null;
      try {
        try {
          source = new ByteStream(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
          if (format == 1) source = new DotStuffingStream(source);
        } catch (IOException) {
          throw new NativeException(ErrorCannotOpenFile, "Cannot open file \"" + path + "\".");
        }
        PumpStream(source, sendMode, target);
      } finally {
        try {
          if (source != null) source.Close();
        } catch (Exception) { }
      }
    }

    // A stream the caller set is closed afterwards only when CloseStreamAfterTransfer is set.
    internal void SendStreamData(ByteStream source, int sendMode, int format, bool flag, ByteStream target) {
      try {
        PumpStream(source, sendMode, target);
      } finally {
        if (source != UploadStream || CloseStreamAfterTransfer)
          try {
            source.Close();
          } catch (Exception) { }
      }
    }

    // Buffer size 0 reads in 64 KiB pieces.
    private void PumpStream(ByteStream source, int sendMode, ByteStream target) {
      byte[] buffer = new byte[GetBufferSize() == 0 ? 65536 : GetBufferSize()];
      while (true) {
        int read;
        try {
          read = source.ReadRange(buffer, 0, buffer.Length);
        } catch (IOException ex) {
          throw new NativeException(ErrorFileRead, ex.Message);
        }
        if (read == -1) break;
        SendBytes(buffer, 0, read, sendMode, target);
      }
    }

    // ---- the names the clients use ----
    // Pop3Client, SmtpMailer, TelnetClient.
    protected internal string lastReply { get { return ResponseText; } set { ResponseText = value; } }
    protected internal string lineEnding { get { return Eol; } }
    protected internal string maskedPassword { get { return ByteConstants.MaskedValue; } }
    protected internal object syncRoot { get { return SyncRoot; } }
    protected internal int standardPort { get { return _P4i; } set { _P4i = value; } }
    protected internal int defaultRemotePort { get { return _P4i; } set { _P4i = value; } }
    protected internal int DefaultPort { get { return _P4i; } set { _P4i = value; } }
    protected internal int defaultOptions { get { return ActiveSslStartMode; } set { ActiveSslStartMode = value; } }
    protected internal int transferState { get { return ActiveSslStartMode; } set { ActiveSslStartMode = value; } }
    protected internal int WaitTimeout { get { return ActiveSslStartMode; } set { ActiveSslStartMode = value; } }
    protected internal int PendingCount { get { return SslPhase; } set { SslPhase = value; } }
    protected internal bool pendingNotification { get { return UseSealing; } set { UseSealing = value; } }
    protected internal bool secureConnection { get { return UseSealing; } set { UseSealing = value; } }
    protected internal string localFile { get { return OutputPath; } set { OutputPath = value; } }
    protected internal ByteStream outputStream { get { return OutputStream; } set { OutputStream = value; } }
    protected internal string uploadFile { get { return UploadPath; } set { UploadPath = value; } }
    protected internal ByteStream uploadStream { get { return UploadStream; } set { UploadStream = value; } }
    protected internal TransferProgress[] transfers { get { return Transfers; } }
    protected internal long bytesTransferred { get { return WriteOffset; } set { WriteOffset = value; } }
    internal void Transact(string command, string suffix) { SendCommand(command, suffix); }
    internal void WriteText(string line, string suffix) { SendCommand(line, suffix); }
    internal void WriteData(string text, ByteStream target) { SendString(text, target); }
    internal void ReadReply() { ReadResponse(); }

    // RcpClient.
    public const int ErrorFileAccess = 304;
    protected internal string lastLine { get { return ResponseText; } set { ResponseText = value; } }
    protected internal string LocalFileName { get { return OutputPath; } }
    protected internal NativeException pendingError { get { return LastError; } }
    public string GetLocalFile() { return OutputPath; }
    public void SetLocalFile(string path) { ClearCachedUpload(path); }
    internal void SetTerminator(byte[] terminator) { SetCommandBuffer(terminator); }
    internal void SetReceiving(bool enabled) { SetInputEnabled(enabled); }
    internal void SetProtocolCode(int port) { SetRemotePort(port); }
    internal void SendAndReadLine(byte[] data) {
      SendBlock(data, 1, null);
      ReadResponse();
    }
    // Takes input until the peer closes (or the timeout passes).
    internal void WaitForResponse() {
      SetInputEnabled(true);
      do {
        WaitRemaining();
      } while (IsConnected());
    }
    // The first error of an action is kept; input stops and the action throws it at its end.
    internal void SetError(NativeException e) {
      if (LastError == null) LastError = e;
    }
    internal void ResetTransferState() {
      LastError = null;
      ResetSession4();
    }
    internal void EndAction() { FinishOperation(); }
    public void Disconnect(bool connect, bool wait) { ConnectInternal(connect, wait); }

    // The mailers over SmtpMailer (MimeMailer, MimeMailer2).
    public const int FileErrorCode = 304;
    protected internal const int _5Nb = 304;
    protected internal const int _K9f = 304;
    protected internal const int _GRD = ErrorFileRead;
    protected internal TransferProgress[] transferCounters { get { return Transfers; } }
    public void SetMessageFile(string path) { SetUploadFile(path); }
    internal void _NvA(string path) { SetUploadFile(path); }
    public void ProcessEvents() { DoEvents(); }

    // FtpSession, ImapClient, RcmdClient.
    protected internal string _waJ { get { return ResponseText; } set { ResponseText = value; } }
    protected internal ByteBuffer2 _sOH { get { return ReceiveBuffer; } }
    protected internal string _Mpd { get { return OutputPath; } set { OutputPath = value; } }
    protected internal ByteStream _uFh { get { return OutputStream; } set { OutputStream = value; } }
    protected internal ByteStream _uEg { get { return UploadStream; } set { UploadStream = value; } }
    protected internal TransferProgress[] _Aw { get { return Transfers; } }
    protected internal bool _PVI { get { return UseSealing; } set { UseSealing = value; } }
    protected internal int _R3E { get { return authMechanism; } }
    protected internal System.Threading.Thread _4lI { get { return ActiveThread; } }
    protected internal FirewallSettings _MAB { get { return Firewall; } }
    protected internal string _trd { get { return LocalHost; } }
    protected internal int _6Xh { get { return RetryCount; } }
    protected internal int _BlF { get { return TimeoutInMilliseconds; } }
    protected internal bool _84C { get { return CloseStreamAfterTransfer; } }
    protected internal string _mfF { get { return ByteConstants.MaskedValue; } }
    protected internal const int _NWA = 201;
    protected internal const int _aUi = ErrorCannotOpenFile;
    internal void _rId() { ReadResponse(); }
    internal void _1TE(string line) { SendCommandLine(line); }
    internal void _h9i(string command, string suffix) { SendCommand(command, suffix); }
    internal void _i7j(byte[] data) { SendBlock(data, 1, null); }
    internal void _eth(byte[] data, byte[] terminator) { WriteToOutput(data, terminator); }
    internal void _0wi() { CloseOutput(); }
    internal bool _cgg() { return HasOutput(); }
    internal void _RoJ(long offset) { WriteOffset = offset; }
    internal void _vZD() { OpenConnection(); }
    internal void _LiD(byte[] terminator) { SetCommandBuffer(terminator); }
    internal void _T6F(bool enabled) { SetInputEnabled(enabled); }
    internal void _ShI(bool singleLine) { SetIsSingleLineMode(singleLine); }
    internal void _N5g(bool value) { SetSynchronizeEvents(value); }
    internal void _Z0h(ByteStream stream) { SetOutputStream(stream); }
    internal void _jrh(ByteStream stream) { SetUploadStream(stream); }
    internal void _i7A(bool connect) { base.SetConnected(connect); }
    internal void _Zke(bool value) { SetUseIPv6(value); }
    internal bool _5TC() { return GetUseIPv6(); }
    internal int _2jI() { return GetSslStartMode(); }
    internal string _pqE() { return GetRecordToFile(); }
    internal NativeException _IRG() { return LastError; }
    internal void _q7b() { StampTimeout(); }
    internal void _oeJ(System.Threading.Thread thread) { SetActiveThread(thread); }
    internal void _udH(int count) { OnDataRead(count); }
    internal void _zSA(int code, string description) { FireError(code, description); }
    internal int _NaD() { return GetMaxLineLength(); }
    internal byte[] _e4i(byte[] challenge, string user, string secret) { return ComputeCramMd5Response(challenge, user, secret); }
    internal string _leh(string challenge, string user) { return ContinueKerberos(challenge, user); }
    internal static int _wIA(string text) { return text == null ? 0 : text.Length; }
    // The control connection's settings FtpSession copies to its data connection.
    internal Certificate2 _GU() { return GetSslCertificate(); }
    internal Certificate2 _GpD() { return GetServerCertificate(); }
    internal int _gZb() { return GetSslProviderIndex(); }
    internal bool _0TG() { return GetAcceptAnyServerCert(); }
    internal string _ccj() { return GetLocalHost(); }
    internal string _5eA() { return GetRemoteHostIp(); }
    // The twelve TLS settings FtpSession copies pairwise to the data connection (setters in DataChannel).
    // Which property each obfuscated pair was is unknown; each stands for one TLS property, copied whole.
    internal string _wfc() { return GetEnabledCipherSuites(); }
    internal int _gkD() { return GetEnabledProtocols(); }
    internal string _xTf() { return GetTls12SignatureAlgorithms(); }
    internal string _iEA() { return GetTls12SupportedGroups(); }
    internal string _Yzh() { return GetTls13SignatureAlgorithms(); }
    internal string _50B() { return GetTls13SupportedGroups(); }
    internal string _xkC() { return GetTls13KeyShareGroups(); }
    internal string _Ygd() { return GetCaCertificates(); }
    internal bool _0Gc() { return GetAllowWeakDhKeys(); }
    internal bool _EoG() { return GetUseDefaultCredentials(); }
    internal bool _9pB() { return GetIncludeCertChain(); }
    internal bool _L4G() { return GetEnableRenegotiation(); }
    // ABOR: the Telnet interrupt bytes go out at once as urgent data; CCC drops TLS on the control link.
    internal void _k6e(bool value) { SetTcpNoDelay(value); }
    internal void _bRj(byte[] data) { SendRaw(data); }
    internal void _rcC() { ResetSslState(); }
  }
}
