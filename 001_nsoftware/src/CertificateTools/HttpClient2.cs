using System;
using System.IO;
using System.IO.Compression;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Asn1Support;

namespace CertificateTools {
  // Absent HTTP engine, written from its callers: the HTTP component and the engines built on it
  // (form and upload requests, WebDAV/CalDAV/CardDAV, OAuth, OData, RSS, WebSocket, gRPC…).
  // ExecuteMethod runs one HTTP/1.1 exchange on its own connection (TLS through SslStream; the server
  // certificate goes through TcpClientControl's FireSSLServerAuthentication), through a firewall (HTTP
  // tunnel, SOCKS4/5) or a proxy, with basic or digest authorization, cookies, redirects, chunked and
  // compressed bodies. Methods: 1 GET, 2 POST,
  // 3 HEAD, 4 reset the request, 5 PUT, 6 DELETE, 7 OPTIONS, 8 PATCH, 9 QUERY; a verb set with
  // SetRequestMethod replaces the method's own. Events go to virtual hooks, by default to an owner
  // that implements IWebEventListener.
  internal class HttpClient2 : TcpClientControl {
    public const int ErrorProtocol = 151;
    public const int ErrorNotImplemented = 702;
    public const int ErrorIo = 305;
    public const int ErrorFileAccess = 306;
    public const int ErrorFileWrite = 306;
    public const int TempFileErrorCode = 306;
    public const int NotConnectedError = 107;
    public const int StreamError = 305;
    public const int NonBlockingError = 702;
    public const string LogCategory = "Info";
    public const string LogTypeInfo = LogCategory;
    public const int BufferSize = 10000;
    public const int FileReadErrorCode = StreamError;
    public const string Version1String = "1.0", Version2String = "2.0", Version3String = "3.0";
    private static readonly string[] Verbs = { "", "GET", "POST", "HEAD", "", "PUT", "DELETE", "OPTIONS", "PATCH", "QUERY" };

    // Per direction (0 upload, 1 download): the expected size and the percentage of it done.
    internal class TransferCounter {
      public long ExpectedSize = -1;
      public int GetPercentDone(long bytes) {
        return ExpectedSize > 0 ? (int)Math.Min(100, bytes * 100 / ExpectedSize) : 0;
      }
      public int _LJB(long bytes) { return GetPercentDone(bytes); }
      public int GetPercent(long bytes) { return GetPercentDone(bytes); }
      public long _rNA { get { return ExpectedSize; } }
    }

    // The status of the last completed exchange, held until ClearResponse.
    internal class ResponseStatus {
      private readonly int statusCode;
      public ResponseStatus(int statusCode) { this.statusCode = statusCode; }
      public int GetStatusCode() { return statusCode; }
      public int _DpE() { return statusCode; }
    }

    protected internal TransferCounter[] transfers = { new TransferCounter(), new TransferCounter() };
    protected internal ResponseStatus response;
    protected internal ResponseStatus _BvD { get { return response; } }
    protected internal NativeException pendingError;
    protected internal System.Threading.Thread ownerThread;
    protected internal ObjectList requestHeaders = new ObjectList();
    // 0 request being sent, 1 status line, 2 headers, 3 response headers done.
    protected internal int responseState;
    protected internal object syncRoot { get { return SyncRoot; } }
    protected internal object runtimeContext { get { return SyncRoot; } }
    protected internal TransferCounter[] _Aw { get { return transfers; } }
    protected internal TransferCounter[] transferStats { get { return transfers; } }
    // The nested request client a derived engine runs its own requests through; none here, so its
    // headers and cookies always reach the listener.
    protected internal HttpClient2 innerClient;
    public const string LineEnding = _rxG;

    // URL schemes: plain, TLS, and the one assumed when a URL has none (an engine may use its own).
    protected internal string defaultScheme = "http", httpScheme = "http", httpsScheme = "https";

    private IWebEventListener web;
    // The gRPC component's listener (the same events without Header/SetCookie) when the owner is not a web one.
    private IMessageEventListener messages;
    private string url = "", scheme = "http", host = "", requestPath = "/", requestMethod = "";
    private int port = 80;
    private byte[] postData = new byte[0];
    private string attachedFile = "", localFile = "", contentType = "", otherHeaders = "", accept = "";
    private string referer = "", from = "", pragma = "", ifModifiedSince = "", range = "", httpVersion = "1.1";
    private string authorization = "", username = "", password = "", productName = "", buildNumber = "";
    private int authScheme, followRedirects, sslProvider;
    private long transferredDataLimit;
    private bool allowCompression = true, busy, encodeUrl;
    private ObjectList cookies = new ObjectList();
    protected internal ProxyConfiguration proxy = new ProxyConfiguration();
    private ByteStream downloadStream, uploadStream;
    protected internal string statusLine = "";
    private string transferredHeaders = "", returnedContentType = "";
    private byte[] responseBody = new byte[0];
    private DigestAuth digest = new DigestAuth();
    private TcpClient socket;
    private Stream connection;
    private string connectedTo = "";
    private byte[] inBuffer = new byte[8192];
    private int inPos, inLen;

    public HttpClient2(object owner, object context) : base(owner, context) {
      web = owner as IWebEventListener;
      messages = owner as IMessageEventListener;
      if (context != null) {
        SyncRoot = context;
      }
    }

    public virtual void SetUrl(string value) { url = value == null ? "" : value; }
    public virtual string GetUrl() { return url; }
    public string GetScheme() { return scheme; }
    public void SetScheme(string value) { scheme = value; }
    public string GetHost() { return host; }
    public void SetHost(string value) { host = value; }
    public int GetPort() { return port; }
    public void SetPort(int value) { port = value; }
    public string GetRequestPath() { return requestPath; }
    public void SetRequestPath(string value) { requestPath = value; }
    public string GetRequestMethod() { return requestMethod; }
    public void SetRequestMethod(string value) { requestMethod = value == null ? "" : value; }
    public byte[] GetPostData() { return postData; }
    public void SetPostData(byte[] value) { postData = value == null ? new byte[0] : value; }
    public string GetAttachedFile() { return attachedFile; }
    public void SetAttachedFile(string value) { attachedFile = value == null ? "" : value; }
    public void SetPostDataFile(string value) { SetAttachedFile(value); }
    public string GetLocalFile() { return localFile; }
    public void SetLocalFile(string value) { localFile = value == null ? "" : value; }
    public string GetContentType() { return contentType; }
    public void SetContentType(string value) { contentType = value == null ? "" : value; }
    public virtual String GetContentType3() { return contentType; }
    public virtual void SetContentType3(string value) { SetContentType(value); }
    public virtual string GetOtherHeaders() { return otherHeaders; }
    public virtual void SetOtherHeaders(string value) { otherHeaders = value == null ? "" : value; }
    public string GetAccept() { return accept; }
    public void SetAccept(string value) { accept = value == null ? "" : value; }
    public string GetReferer() { return referer; }
    public void SetReferer(string value) { referer = value == null ? "" : value; }
    public string GetFrom() { return from; }
    public void SetFrom(string value) { from = value == null ? "" : value; }
    public string GetPragma() { return pragma; }
    public void SetPragma(string value) { pragma = value == null ? "" : value; }
    public string GetIfModifiedSince() { return ifModifiedSince; }
    public void SetIfModifiedSince(string value) { ifModifiedSince = value == null ? "" : value; }
    public string GetRange() { return range; }
    public void SetRange(string value) { range = value == null ? "" : value; }
    public string GetHttpVersion() { return httpVersion; }
    public void SetHttpVersion(string value) { httpVersion = value; }
    public virtual string GetAuthorization() { return authorization; }
    public virtual void SetAuthorization(string value) { authorization = value == null ? "" : value; }
    public string GetAuthorizationString() { return authorization; }
    public void SetAuthorizationString(string value) { SetAuthorization(value); }
    public void ResetAuthorization() { authorization = ""; digest.Reset(); }
    public int GetAuthScheme() { return authScheme; }
    public void SetAuthScheme(int value) { authScheme = value; }
    public virtual String GetUsername() { return username; }
    public virtual void SetUsername(String value) { username = value == null ? "" : value; }
    public virtual String GetPassword() { return password; }
    public virtual void SetPassword(String value) { password = value == null ? "" : value; }
    public int GetFollowRedirects() { return followRedirects; }
    public void SetFollowRedirects(int value) { followRedirects = value; }
    public int GetTimeout() { return GetRetryCount(); }
    public void SetTimeout(int value) { SetRetryCount(value); }
    public long GetTransferredDataLimit() { return transferredDataLimit; }
    public void SetTransferredDataLimit(long value) { transferredDataLimit = value; }
    public bool GetAllowCompression() { return allowCompression; }
    public void SetAllowCompression(bool value) { allowCompression = value; }
    public bool GetEncodeUrl() { return encodeUrl; }
    public ObjectList GetCookies() { return cookies; }
    public void SetCookies(ObjectList value) { cookies = value == null ? new ObjectList() : value; }
    public void AddCookie(string name, string value) { cookies.Add(new Cookie(name, value)); }
    public ProxyConfiguration GetProxySettings() { return proxy; }
    public void SetProxySettings(ProxyConfiguration value) { proxy = value; }
    public int GetSslProvider() { return sslProvider; }
    public void SetSslProvider(int value) { sslProvider = value; }
    public Certificate2 GetAcceptServerCert() { return GetExpectedServerCertificate(); }
    public void SetAcceptServerCert(Certificate2 value) { SetExpectedServerCertificate(value); }
    public Certificate2 GetSslCert() { return GetSslCertificate(); }
    public void SetSslCert(Certificate2 value) { SetSslCertificate(value); }
    public Certificate2 GetServerCert() { return GetServerCertificate(); }
    // The same certificate and provider settings under the names the other components use.
    public Certificate2 GetSSLAcceptServerCert() { return GetAcceptServerCert(); }
    public void SetSSLAcceptServerCert(Certificate2 value) { SetAcceptServerCert(value); }
    public Certificate2 GetSslAcceptServerCert() { return GetAcceptServerCert(); }
    public void SetSslAcceptServerCert(Certificate2 value) { SetAcceptServerCert(value); }
    public Certificate2 GetAcceptedServerCert() { return GetAcceptServerCert(); }
    public void SetAcceptedServerCert(Certificate2 value) { SetAcceptServerCert(value); }
    public Certificate2 GetSSLCert() { return GetSslCert(); }
    public void SetSSLCert(Certificate2 value) { SetSslCert(value); }
    public Certificate2 GetClientCert() { return GetSslCert(); }
    public void SetClientCert(Certificate2 value) { SetSslCert(value); }
    public Certificate2 GetSSLServerCert() { return GetServerCert(); }
    public Certificate2 GetSslServerCert() { return GetServerCert(); }
    public int GetSSLProvider() { return sslProvider; }
    public void SetSSLProvider(int value) { sslProvider = value; }
    public int GetComponentTimeout() { return GetTimeout(); }
    public void SetComponentTimeout(int value) { SetTimeout(value); }
    public void SetProduct(string value) { productName = value; }
    public string Configure(string text) { return Config(text); }
    public void SetProductName(string value) { productName = value; }
    public void SetBuildNumber(string value) { buildNumber = value; }
    public virtual void SetDownloadStream(ByteStream value) { downloadStream = value; }
    public virtual void SetUploadStream(ByteStream value) { uploadStream = value; }
    public string GetStatusLine() { return statusLine; }
    public string GetTransferredHeaders() { return transferredHeaders; }
    public ObjectList GetRequestHeaders() { return requestHeaders; }
    public byte[] GetResponseBody() { return responseBody; }
    public string GetReturnedContentType() { return returnedContentType; }
    public bool IsIdle() { return !busy; }
    public virtual bool IsOpen() { return connection != null; }
    public bool HideSensitiveData() { return GetMaskSensitiveData(); }

    // "HTTP/1.1 404 Not Found" gives "404".
    public static string ParseStatusCode(string line) {
      string[] f = (line == null ? "" : line).Split(' ');
      return f.Length > 1 ? f[1] : "";
    }

    public static int ParseInt(string value) {
      int result;
      return int.TryParse(value == null ? "" : value.Trim(), out result) ? result : 0;
    }

    protected internal override string ApplyOption(PropertyRequest request) {
      return HandleProperty(request);
    }

    protected internal virtual string HandleProperty(PropertyRequest request) {
      if (request.Is("EncodeURL")) {
        if (request.IsGet()) {
          return encodeUrl.ToString();
        }
        encodeUrl = request.GetBool();
        return "";
      }
      if (request.Is("HTTPVersion")) {
        if (request.IsGet()) {
          return httpVersion;
        }
        httpVersion = request.GetValue();
        return "";
      }
      return base.ApplyOption(request);
    }

    public virtual void Get(string url) { SetUrl(url); ExecuteMethod(1); }
    public virtual void Post(string url) { SetUrl(url); ExecuteMethod(2); }
    public virtual void Head(string url) { SetUrl(url); ExecuteMethod(3); }
    public virtual void Put(string url) { SetUrl(url); ExecuteMethod(5); }
    public virtual void Delete(string url) { SetUrl(url); ExecuteMethod(6); }
    public virtual void Patch(string url) { SetUrl(url); ExecuteMethod(8); }
    public virtual void Query(string url) { SetUrl(url); ExecuteMethod(9); }

    public virtual void CancelRequest() { Interrupt(); CloseConnection(); }
    public virtual void Abort2() { CloseConnection(); }

    public override void Reset() {
      ExecuteMethod(4);
      cookies.Clear();
      proxy = new ProxyConfiguration();
      username = password = authorization = "";
      followRedirects = 0;
      SetTimeout(60);
      transferredDataLimit = 0;
    }

    public virtual void Dispose(bool disposing) {
      CloseConnection();
      base.Dispose(disposing);
    }

    public override void Connect() {
      ParseUrl(url);
      OpenConnection();
    }

    public override void Disconnect() {
      CloseConnection();
    }

    protected internal void PrepareAction() {
      pendingError = null;
      ownerThread = ThreadWaiter.CurrentThread();
    }

    protected internal void FinishAction() {
      ownerThread = null;
    }

    protected internal void EndAction() { FinishAction(); }
    protected internal void ClearResponse() { response = null; }

    // The exchange reads the whole body, so nothing is left to read here; a held error (from an
    // event handler or a data hook) is thrown.
    protected internal void ReadResponse(bool toStream, bool toFile) {
      if (pendingError != null) {
        NativeException e = pendingError;
        pendingError = null;
        throw e;
      }
    }

    protected internal void ReportWarning(NativeException e) {
      OnLog(1, "Warning " + e.GetCode() + ": " + e.Message, "Info");
    }

    // An error from an owner's event handler (already reported there); thrown when the exchange ends.
    public void ReportError(NativeException e) { SetError(e); }
    public void SetPendingError(NativeException e) { SetError(e); }
    public void SetEventError(NativeException e) { SetError(e); }
    public void SetLastError(NativeException e) { SetError(e); }
    public void HandleEventError(NativeException e) { SetError(e); }
    public FirewallSettings GetFirewall() { return GetFirewallSettings(); }
    public void SetFirewall(FirewallSettings value) { SetFirewallSettings(value); }

    // Called before a redirect is followed.
    protected internal virtual void ResetRedirect() { }

    // Lets an engine add request headers.
    protected internal virtual void OnBuildHeaders(Asn1Support.TextBuffer headers) { }

    // Logged request text passes here; the Authorization value is masked when sensitive data is hidden.
    protected internal virtual string ApplyAuthorizationMask(string text) {
      if (!HideSensitiveData()) {
        return text;
      }
      int i = text.IndexOf("\r\nAuthorization: ", StringComparison.OrdinalIgnoreCase);
      int end = i < 0 ? -1 : text.IndexOf("\r\n", i + 2, StringComparison.Ordinal);
      return end < 0 ? text : text.Substring(0, i + 17) + MaskedValue + text.Substring(end);
    }

    // An error met inside a callback (a transfer or parse hook); thrown when the exchange ends.
    protected internal void SetError(NativeException e) { if (pendingError == null) pendingError = e; }
    protected internal void _iQC(NativeException e) { SetError(e); }

    // Runs the events queued for this thread, and passes data that arrived on an open connection
    // to ReceiveData (waiting up to 20 ms for some); a connection the peer closed is closed here.
    public void DoEvents() {
      WaitFor(0);
      if (socket != null && acceptData) {
        DeliverInput();
      }
      ReadResponse(false, false);
    }

    private void DeliverInput() {
      try {
        if (inPos < inLen || socket.Client.Poll(20000, SelectMode.SelectRead)) {
          if (inPos == inLen && !Fill()) {
            remoteClose = true;
            CloseConnection();
            return;
          }
          byte[] data = StringUtil._cQj(inBuffer, inPos, inLen - inPos);
          inPos = inLen;
          ReceiveData(data, false);
        }
      }
      catch (IOException) {
        remoteClose = true;
        CloseConnection();
      }
    }
    public void Poll() { DoEvents(); }

    private bool keepAlive = true, acceptData = true, remoteClose, lineMode;
    private int readLength;
    private long timerStart;
    public void SetKeepAlive(bool value) { keepAlive = value; }
    public void SetAcceptData(bool value) { acceptData = value; }
    public void SetReadMode(bool lines, int length) { lineMode = lines; readLength = length; }
    public int GetReadLength() { return readLength; }
    public void StartTimer() { timerStart = ArrayUtil.CurrentTimeMillis(); }
    public void CheckTimeout() {
      if (GetTimeout() > 0 && timerStart > 0 && ArrayUtil.CurrentTimeMillis() - timerStart > GetTimeout() * 1000L) {
        throw new NativeException(ErrorTimeout, "Timeout.");
      }
    }

    // "HTTP/1.1 404 Not Found" gives "Not Found".
    public static string ParseStatusDescription(string line) {
      string[] f = (line == null ? "" : line).Split(new char[] { ' ' }, 3);
      return f.Length > 2 ? f[2] : "";
    }

    // Raw data on an open (upgraded) connection.
    public virtual void SendBytes(byte[] data, int offset, int length) { WriteRaw(data, offset, length); }
    private void WriteRaw(byte[] data, int offset, int length) {
      if (connection == null) {
        throw new NativeException(107, "Action impossible while not connected.");
      }
      try {
        connection.Write(data, offset, length);
        connection.Flush();
      }
      catch (IOException e) {
        remoteClose = true;
        CloseConnection();
        throw new NativeException(e, ErrorIo, "Send failed: " + e.Message);
      }
    }
    public virtual void SendData(byte[] data) { SendBytes(data, 0, data.Length); }
    public void SendRaw(byte[] data, int flags) { WriteRaw(data, 0, data.Length); }
    public void Send(byte[] data) { SendData(data); }
    public void SetSendStream(ByteStream input) { SendStream(input, false); }
    public void SendFile(string fileName) {
      FileStream fs;
      try {
        fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
      }
      catch (Exception e) {
        throw new NativeException(e, ErrorFileAccess, "Cannot open file \"" + fileName + "\": " + e.Message);
      }
      SendStream(ByteStream.FromStream(fs), true);
    }
    public bool IsReadyToSend() { return IsWritable(); }
    // Incoming data on an open connection waits while paused; ProcessData resumes and delivers it.
    public void PauseData() { SetAcceptData(false); }
    public void ProcessData() { SetAcceptData(true); DoEvents(); }

    // A request with any verb; a non-empty body is sent in the request charset.
    public void SendRequest(string method, string url, string body) {
      byte[] saved = postData;
      bool withBody = body != null && body.Length > 0;
      SetUrl(url);
      SetRequestMethod(method);
      if (withBody) {
        SetPostData(StringUtil.EncodeString(body, GetCharset()));
      }
      try {
        ExecuteMethod(withBody ? 2 : 1);
      }
      finally {
        SetRequestMethod("");
        postData = saved;
      }
    }
    public bool IsWritable() { return connection != null; }
    public bool GetAcceptData() { return acceptData; }
    public virtual void SendText(string text) { SendData(StringUtil.EncodeString(text, GetCharset())); }
    public virtual void SendStream(ByteStream input, bool closeStream) {
      SendData(input.ReadAllBytes());
      if (closeStream) {
        input.Close();
      }
    }
    public virtual int GetPendingBytes() { return 0; }
    public virtual void OpenDefault() { Connect(); }
    public virtual void NotifyReadyToSend() { }
    public virtual void SetPayloadSink(ByteStream sink) { payloadSink = sink; }
    private ByteStream payloadSink;

    // Data received on an open connection outside an exchange; by default written to the sink.
    public virtual void ReceiveData(byte[] data, bool endOfData) {
      if (payloadSink != null && data.Length > 0) {
        payloadSink.WriteRange(data, 0, data.Length);
      }
    }

    internal virtual void HandleTransportClosed(bool opened, bool remote) { }

    // With tracking on, the last request is kept: its head in sentBytes, its body here.
    internal class SentBody : ByteBuffer2 {
      public byte[] GetRequestBody() { return ToArray(); }
    }
    protected internal byte[] sentBytes = new byte[0];
    protected internal SentBody HttpRequestInfo = new SentBody();
    private bool trackRequest;
    public void SetTrackRequest(bool value) { trackRequest = value; }

    public void _NvA(string value) { SetContentType(value); }
    public void _A1D(int value) { SetTimeout(value); }
    public bool IsTrackingRequest() { return trackRequest; }
    public void SetPostDataRange(byte[] data, int offset, int length) { SetPostData(StringUtil._cQj(data, offset, length)); }
    public void SetResponseBody(byte[] value) { responseBody = value == null ? new byte[0] : value; }
    public string GetUserAgent() { return userAgent; }
    public void SetUserAgent(string value) { userAgent = value == null ? "" : value; }
    // HTTP/2 is not negotiated by this engine; the setting is kept for the engines that set it.
    public void SetAllowAlpnFallback(bool value) { allowAlpnFallback = value; }
    public void SetAlwaysFireStart(bool value) { alwaysFireStart = value; }
    // A download to the local file is appended to it instead of replacing it.
    public void SetAppend(bool value) { append = value; }
    public long GetBytesTransferred() { return bytesTransferred; }
    public void ResetTransferredData() { bytesTransferred = 0; responseBody = new byte[0]; }
    // The size of the last body part read (the whole body when it was not chunked).
    public int GetLastChunkSize() { return lastChunkSize; }
    private string userAgent = "";
    private bool allowAlpnFallback, alwaysFireStart, append;
    private long bytesTransferred;
    private int lastChunkSize;

    // Percent-encodes the value in the request charset; a path keeps its '/'.
    public string ApplyCharset(string value, bool queryPart) {
      StringBuilder sb = new StringBuilder();
      foreach (byte b in StringUtil.EncodeString(value, GetCharset())) {
        char c = (char)b;
        if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || "-._~".IndexOf(c) >= 0 || (!queryPart && c == '/')) {
          sb.Append(c);
        }
        else {
          sb.Append('%').Append(b.ToString("X2"));
        }
      }
      return sb.ToString();
    }
    protected internal ByteStream _uFh { get { return uploadStream; } }
    public const string LogTypeUrl = "Url";
    public const string LogTypeRequestHeaders = "RequestHeaders";
    public const string LogTypeRequestBody = "RequestBody";
    public const string LogTypeResponseBody = "ResponseBody";

    public void LogInfo(string message) { OnLog(1, message, "Info"); }
    public virtual void LogMessage(string message, string logType) { OnLog(1, message, logType); }
    public virtual void LogDebug(string message, string logType) { OnLog(2, message, logType); }
    public virtual void LogVerbose(string message, string logType) { OnLog(3, message, logType); }

    public void ExecuteMethod(int method) {
      if (method == 4) {
        ResetRequest();
        return;
      }
      pendingError = null;
      string verb = requestMethod.Length > 0 ? requestMethod : Verbs[method];
      bool withBody = requestMethod.Length > 0 ? method != 1 && method != 3 : method == 2 || method == 5 || method == 8 || method == 9;
      string target = url;
      bool digestTried = false;
      busy = true;
      try {
        for (int redirects = 0; ; ) {
          int code = Exchange(verb, target, withBody);
          string location = HeaderParser.FindValue(requestHeaders, "Location");
          if ((code == 301 || code == 302 || code == 303 || code == 307 || code == 308) && location.Length > 0) {
            string next = new Uri(new Uri(target), location).ToString();
            bool[] follow = { followRedirects == 1 || (followRedirects == 2 && next.StartsWith(scheme + ":", StringComparison.OrdinalIgnoreCase)) };
            FireRedirect(next, follow);
            if (follow[0] && ++redirects <= 20) {
              if (code == 303 || (code <= 302 && verb == "POST")) {
                verb = "GET";
                withBody = false;
              }
              target = next;
              ResetRedirect();
              continue;
            }
          }
          string challenge = HeaderParser.FindValue(requestHeaders, "WWW-Authenticate");
          if (code == 401 && authScheme == ProxyConfiguration.AuthDigest && !digestTried && challenge.StartsWith("Digest", StringComparison.OrdinalIgnoreCase)) {
            digestTried = true;
            digest.SetCredentials(username, password);
            digest.ParseChallenge(challenge);
            continue;
          }
          if (code >= 400) {
            throw new NativeException(ErrorProtocol, "HTTP protocol error. " + statusLine);
          }
          ReadResponse(false, false);
          return;
        }
      }
      finally {
        busy = false;
      }
    }

    public void ExecuteRequest(int method) { ExecuteMethod(method); }

    private void ResetRequest() {
      postData = new byte[0];
      attachedFile = localFile = contentType = otherHeaders = accept = referer = from = pragma = "";
      ifModifiedSince = range = requestMethod = "";
      statusLine = transferredHeaders = returnedContentType = "";
      responseBody = new byte[0];
      requestHeaders.Clear();
      response = null;
      downloadStream = uploadStream = null;
      digest.Reset();
    }

    private void ParseUrl(string target) {
      Uri uri;
      if (target.IndexOf("://", StringComparison.Ordinal) < 0) {
        target = defaultScheme.ToLowerInvariant() + "://" + target;
      }
      if (!Uri.TryCreate(target, UriKind.Absolute, out uri)) {
        throw new NativeException(ErrorProtocol, "Invalid URL: \"" + target + "\".");
      }
      bool plain = StringUtil.EqualsIgnoreCase(uri.Scheme, httpScheme) || uri.Scheme == "http";
      if (!plain && !StringUtil.EqualsIgnoreCase(uri.Scheme, httpsScheme) && uri.Scheme != "https") {
        throw new NativeException(ErrorProtocol, "Unsupported URL scheme: \"" + uri.Scheme + "\".");
      }
      scheme = plain ? "http" : "https";
      host = uri.Host;
      port = uri.IsDefaultPort || uri.Port < 0 ? (plain ? 80 : 443) : uri.Port;
      requestPath = uri.PathAndQuery;
    }

    private void OpenConnection() {
      string key = scheme + "://" + host + ":" + port;
      if (connection != null && connectedTo == key) {
        return;
      }
      CloseConnection();
      FirewallSettings firewall = GetFirewallSettings();
      bool viaFirewall = FirewallActive();
      string peer = viaFirewall ? firewall.GetHost() : proxy != null && proxy.GetHost().Length > 0 ? proxy.GetHost() : host;
      int peerPort = viaFirewall ? firewall.GetPort() : proxy != null && proxy.GetHost().Length > 0 ? proxy.GetPort() : port;
      try {
        socket = new TcpClient();
        IAsyncResult ar = socket.BeginConnect(peer, peerPort, null, null);
        if (!ar.AsyncWaitHandle.WaitOne(GetTimeout() > 0 ? GetTimeout() * 1000 : -1)) {
          socket.Close();
          throw new NativeException(ErrorTimeout, "Timeout while connecting to " + peer + ".");
        }
        socket.EndConnect(ar);
        socket.ReceiveTimeout = socket.SendTimeout = GetTimeout() > 0 ? GetTimeout() * 1000 : 0;
        connection = socket.GetStream();
        inPos = inLen = 0;
        if (viaFirewall) {
          OpenThroughFirewall(firewall);
        }
        if (scheme == "https") {
          if (!viaFirewall && peer != host) {
            WriteText("CONNECT " + host + ":" + port + " HTTP/1.1\r\nHost: " + host + ":" + port + "\r\n" + ProxyAuthorization() + "\r\n");
            string reply = ReadLineText();
            while (ReadLineText().Length > 0) {
            }
            if (ParseStatusCode(reply) != "200") {
              throw new NativeException(ErrorProtocol, "Proxy error: " + reply);
            }
          }
          SslStream ssl = new SslStream(connection, false, ValidateServer);
          ssl.AuthenticateAsClient(host);
          connection = ssl;
          FireSSLStatus("Handshake complete: " + ssl.SslProtocol);
        }
      }
      catch (SocketException e) {
        CloseConnection();
        throw new NativeException(e, e.ErrorCode, "Cannot connect to " + peer + ":" + peerPort + ": " + e.Message);
      }
      catch (IOException e) {
        CloseConnection();
        throw new NativeException(e, ErrorIo, "Connection to " + peer + " failed: " + e.Message);
      }
      catch (System.Security.Authentication.AuthenticationException e) {
        CloseConnection();
        throw new NativeException(e, ErrorProtocol, "TLS handshake failed: " + e.Message);
      }
      connectedTo = key;
      OnConnected(0, "OK");
      HandleTransportClosed(true, false);
    }

    private const int ErrorTimeout = 301;

    private bool FirewallActive() {
      FirewallSettings firewall = GetFirewallSettings();
      return firewall != null && firewall.IsEnabled() && firewall.GetProxyType() != FirewallSettings.ProxyTypeNone && firewall.GetHost().Length > 0;
    }

    // Asks the firewall for a connection to host:port: CONNECT for an HTTP/tunnel firewall, else
    // SOCKS4 (with the user id) or SOCKS5 (user/password when a user is set).
    private void OpenThroughFirewall(FirewallSettings firewall) {
      int type = firewall.GetProxyType();
      string user = firewall.GetUser(), pass = firewall.GetPassword();
      if (type == FirewallSettings.ProxyTypeSocks4) {
        byte[] ip = null;
        foreach (System.Net.IPAddress a in System.Net.Dns.GetHostAddresses(host)) {
          if (a.AddressFamily == AddressFamily.InterNetwork) {
            ip = a.GetAddressBytes();
            break;
          }
        }
        if (ip == null) {
          throw new NativeException(ErrorProtocol, "SOCKS4 needs an IPv4 address for " + host + ".");
        }
        MemoryStream req = new MemoryStream();
        req.Write(new byte[] { 4, 1, (byte)(port >> 8), (byte)port }, 0, 4);
        req.Write(ip, 0, 4);
        byte[] id = StringUtil.GetBytes(user);
        req.Write(id, 0, id.Length);
        req.WriteByte(0);
        connection.Write(req.ToArray(), 0, (int)req.Length);
        byte[] reply = ReadBytes(8);
        if (reply[1] != 0x5A) {
          throw new NativeException(ErrorProtocol, "SOCKS4 firewall refused the connection (" + reply[1] + ").");
        }
        return;
      }
      if (type == FirewallSettings.ProxyTypeSocks5) {
        bool auth = user.Length > 0;
        connection.Write(auth ? new byte[] { 5, 2, 0, 2 } : new byte[] { 5, 1, 0 }, 0, auth ? 4 : 3);
        byte[] method = ReadBytes(2);
        if (method[1] == 2) {
          byte[] u = StringUtil.GetBytes(user), p = StringUtil.GetBytes(pass);
          MemoryStream a = new MemoryStream();
          a.WriteByte(1); a.WriteByte((byte)u.Length); a.Write(u, 0, u.Length); a.WriteByte((byte)p.Length); a.Write(p, 0, p.Length);
          connection.Write(a.ToArray(), 0, (int)a.Length);
          if (ReadBytes(2)[1] != 0) {
            throw new NativeException(ErrorProtocol, "SOCKS5 firewall authentication failed.");
          }
        }
        else if (method[1] != 0) {
          throw new NativeException(ErrorProtocol, "SOCKS5 firewall accepts none of the offered authentication methods.");
        }
        byte[] name = StringUtil.GetBytes(host);
        MemoryStream req = new MemoryStream();
        req.Write(new byte[] { 5, 1, 0, 3, (byte)name.Length }, 0, 5);
        req.Write(name, 0, name.Length);
        req.WriteByte((byte)(port >> 8)); req.WriteByte((byte)port);
        connection.Write(req.ToArray(), 0, (int)req.Length);
        byte[] head = ReadBytes(4);
        if (head[1] != 0) {
          throw new NativeException(ErrorProtocol, "SOCKS5 firewall refused the connection (" + head[1] + ").");
        }
        ReadBytes((head[3] == 1 ? 4 : head[3] == 4 ? 16 : ReadBytes(1)[0]) + 2);
        return;
      }
      string authorization = user.Length > 0 ? "Proxy-Authorization: Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + pass)) + "\r\n" : "";
      WriteText("CONNECT " + host + ":" + port + " HTTP/1.1\r\nHost: " + host + ":" + port + "\r\n" + authorization + "\r\n");
      string status = ReadLineText();
      while (ReadLineText().Length > 0) {
      }
      if (ParseStatusCode(status) != "200") {
        throw new NativeException(ErrorProtocol, "Firewall error: " + status);
      }
    }

    private byte[] ReadBytes(int count) {
      MemoryStream m = new MemoryStream();
      ReadExactRaw(m, count);
      return m.ToArray();
    }

    private void ReadExactRaw(MemoryStream output, int count) {
      while (output.Length < count) {
        if (inPos == inLen && !Fill()) {
          throw new NativeException(ErrorIo, "Connection closed by the firewall.");
        }
        int n = (int)Math.Min(inLen - inPos, count - output.Length);
        output.Write(inBuffer, inPos, n);
        inPos += n;
      }
    }

    private bool ValidateServer(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors errors) {
      bool[] accept = { errors == SslPolicyErrors.None };
      FireSSLServerAuthentication(cert.GetRawCertData(), cert.Subject, cert.Issuer, errors == SslPolicyErrors.None ? "OK" : errors.ToString(), accept);
      return accept[0];
    }

    private string ProxyAuthorization() {
      if (proxy == null) {
        return "";
      }
      if (proxy.GetAuthorizationHeader().Length > 0) {
        return "Proxy-Authorization: " + proxy.GetAuthorizationHeader() + "\r\n";
      }
      if (proxy.GetUsername().Length > 0) {
        return "Proxy-Authorization: Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(proxy.GetUsername() + ":" + proxy.GetPassword())) + "\r\n";
      }
      return "";
    }

    private void CloseConnection() {
      if (connection == null && socket == null) {
        return;
      }
      try {
        if (connection != null) {
          connection.Close();
        }
        if (socket != null) {
          socket.Close();
        }
      }
      catch (Exception) {
      }
      connection = null;
      socket = null;
      http2 = null;
      connectedTo = "";
      OnDisconnected(0, "OK");
      HandleTransportClosed(false, remoteClose);
      remoteClose = false;
    }

    // One request and its response; returns the status code.
    private int Exchange(string verb, string target, bool withBody) {
      ParseUrl(target);
      byte[] body = null;
      if (withBody) {
        if (attachedFile.Length > 0) {
          try {
            body = File.ReadAllBytes(attachedFile);
          }
          catch (Exception e) {
            throw new NativeException(e, ErrorFileAccess, "Cannot read file \"" + attachedFile + "\": " + e.Message);
          }
        }
        else if (uploadStream != null) {
          body = uploadStream.ReadAllBytes();
        }
        else {
          body = postData;
        }
      }
      bool viaProxy = proxy != null && proxy.GetHost().Length > 0 && scheme == "http" && !FirewallActive();
      StringBuilder head = new StringBuilder();
      head.Append(verb).Append(' ').Append(viaProxy ? target : requestPath).Append(" HTTP/").Append(httpVersion == Version2String ? "1.1" : httpVersion).Append("\r\n");
      head.Append("Host: ").Append(host).Append(port == (scheme == "https" ? 443 : 80) ? "" : ":" + port).Append("\r\n");
      AppendHeader(head, "User-Agent", userAgent);
      AppendHeader(head, "Accept", accept);
      AppendHeader(head, "Referer", referer);
      AppendHeader(head, "From", from);
      AppendHeader(head, "Pragma", pragma);
      AppendHeader(head, "If-Modified-Since", ifModifiedSince);
      AppendHeader(head, "Range", range.Length == 0 || range.StartsWith("bytes", StringComparison.Ordinal) ? range : "bytes=" + range);
      if (authorization.Length > 0) {
        AppendHeader(head, "Authorization", authorization);
      }
      else if (authScheme == ProxyConfiguration.AuthDigest && digest.GetAuthorizationHeader().Length > 0 || authScheme == ProxyConfiguration.AuthDigest && username.Length > 0 && HasChallenge()) {
        digest.Prepare(verb, requestPath, body);
        AppendHeader(head, "Authorization", digest.GetAuthorizationHeader());
      }
      else if (authScheme == ProxyConfiguration.AuthBasic && username.Length > 0) {
        AppendHeader(head, "Authorization", "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password)));
      }
      if (viaProxy) {
        head.Append(ProxyAuthorization());
      }
      if (cookies.Count > 0) {
        StringBuilder c = new StringBuilder();
        for (int i = 0; i < cookies.Count; i++) {
          Cookie cookie = (Cookie)cookies[i];
          c.Append(i > 0 ? "; " : "").Append(cookie.GetName()).Append('=').Append(cookie.GetValue());
        }
        AppendHeader(head, "Cookie", c.ToString());
      }
      if (allowCompression) {
        AppendHeader(head, "Accept-Encoding", "gzip, deflate");
      }
      if (body != null) {
        AppendHeader(head, "Content-Type", contentType);
        AppendHeader(head, "Content-Length", body.Length.ToString());
      }
      TextBuffer extra = new TextBuffer();
      OnBuildHeaders(extra);
      head.Append(extra.ToText());
      if (otherHeaders.Length > 0) {
        head.Append(otherHeaders.EndsWith("\r\n", StringComparison.Ordinal) ? otherHeaders : otherHeaders + "\r\n");
      }
      head.Append("\r\n");
      if (httpVersion == Version2String && scheme == "http" && !viaProxy) {
        return Exchange2(verb, target, body, head.ToString());
      }
      string text = BuildHeaderText(head.ToString(), true);
      OpenConnection();
      responseState = 0;
      try {
        OnLog(1, "URL: " + target, LogTypeUrl);
        OnLog(2, ApplyAuthorizationMask(text), LogTypeRequestHeaders);
        if (trackRequest) {
          sentBytes = StringUtil.GetBytes(text);
          HttpRequestInfo.Clear();
          if (body != null) {
            HttpRequestInfo._fBg(body, 0, body.Length);
          }
        }
        WriteText(text);
        if (body != null) {
          SendBody(body);
        }
        return ReadReply(verb);
      }
      catch (IOException e) {
        CloseConnection();
        throw new NativeException(e, ErrorIo, "Connection failed: " + e.Message);
      }
    }

    // HTTP/2 with prior knowledge over the plain connection (h2c): one stream per request, the
    // header lines after the engine's BuildHeaderText as HPACK fields, the body as DATA frames;
    // response HEADERS (and trailers) raise Status/Header, DATA goes through OnTransferEvent.
    private Http2Connection http2;
    private int Exchange2(string verb, string target, byte[] body, string head) {
      string lines = BuildHeaderText(head.Substring(head.IndexOf("\r\n", StringComparison.Ordinal) + 2), false);
      ObjectList fields = new ObjectList();
      fields.Add(new HeaderField(":method", verb));
      fields.Add(new HeaderField(":scheme", scheme));
      fields.Add(new HeaderField(":path", requestPath));
      fields.Add(new HeaderField(":authority", host + (port == 80 ? "" : ":" + port)));
      foreach (string line in lines.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)) {
        int colon = line.IndexOf(':');
        string name = colon > 0 ? line.Substring(0, colon).Trim().ToLowerInvariant() : "";
        if (name.Length > 0 && name != "host" && name != "connection" && name != "keep-alive" && name != "transfer-encoding" && name != "upgrade") {
          fields.Add(new HeaderField(name, line.Substring(colon + 1).Trim()));
        }
      }
      OpenConnection();
      responseState = 0;
      responseBody = new byte[0];
      bytesTransferred = 0;
      requestHeaders.Clear();
      transferredHeaders = statusLine = "";
      OnLog(1, "URL: " + target, LogTypeUrl);
      OnLog(2, ApplyAuthorizationMask(lines), LogTypeRequestHeaders);
      try {
        if (http2 == null) {
          http2 = new Http2Connection(this);
          http2.SendConnectionPreface();
        }
        http2.OpenStream(fields, body == null);
        if (body != null) {
          transfers[0].ExpectedSize = body.Length;
          OnStartTransfer(0);
          http2.SendStreamData(body, 0, body.Length, true);
          OnTransfer(0, body.Length, body);
          OnEndTransfer(0);
        }
        int stream = http2.GetCurrentStream().GetStreamId(), code = 0;
        bool started = false, end = false;
        ByteBuffer2 block = new ByteBuffer2();
        while (!end) {
          byte[] bytes = ReadFrameBytes();
          Http2Frame frame = new Http2Frame();
          frame.FromBytes(bytes);
          int type = frame.GetFrameType(), flags = frame.GetFlags();
          byte[] payload = frame.GetPayload();
          if ((type == Http2Frame.SettingsFrameType || type == Http2Frame.PingFrameType) && (flags & 1) == 0) {
            Http2Frame ack = new Http2Frame();
            ack.SetFrameType(type);
            ack.SetFlags(1);
            ack.SetPayload(type == Http2Frame.PingFrameType ? payload : null);
            http2.SendFrame(ack.ToBytes());
          }
          else if (type == Http2Frame.GoAwayFrameType || type == Http2Frame.RstStreamFrameType && frame.GetStreamId() == stream) {
            int at = type == Http2Frame.GoAwayFrameType ? 4 : 0;
            int error = payload.Length >= at + 4 ? new FrameBuffer(payload, at, 4)._HnH() : 0;
            CloseConnection();
            throw new NativeException(ErrorProtocol, (type == Http2Frame.GoAwayFrameType ? "GOAWAY" : "RST_STREAM") + " from the server, error code " + error + ".");
          }
          else if (frame.GetStreamId() != stream) {
            continue;
          }
          else if (type == Http2Frame.HeadersFrameType || type == Http2Frame.ContinuationFrameType) {
            int start = 0, length = payload.Length;
            if (type == Http2Frame.HeadersFrameType) {
              end = (flags & Http2DataFrame.EndStreamFlag) != 0;
              if ((flags & Http2Frame.HeadersPaddedFlag) != 0) {
                start = 1;
                length -= 1 + payload[0];
              }
              if ((flags & 0x20) != 0) {
                start += 5;
                length -= 5;
              }
            }
            block._fBg(payload, start, length);
            if ((flags & Http2Frame.EndHeadersFlag) == 0) {
              end = false;
              continue;
            }
            ObjectList decoded = Http2Stream.DecodeHeaders(block._abG(), http2.GetRemoteHeaderTable(), http2.GetHeaderTableSize());
            block._3vf();
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < decoded.Count; i++) {
              HeaderField field = (HeaderField)decoded[i];
              if (field.GetName() == ":status") {
                code = ParseInt(field.GetValue());
                statusLine = "HTTP/2.0 " + field.GetValue();
                FireStatus(Version2String, code, "");
              }
              else {
                text.Append(field.GetName()).Append(": ").Append(field.GetValue()).Append("\r\n");
              }
            }
            transferredHeaders += text.ToString();
            HeaderParser.ParseInto(requestHeaders, transferredHeaders);
            responseState = 3;
            ObjectList added = new ObjectList();
            HeaderParser.ParseInto(added, text.ToString());
            for (int i = 0; i < added.Count; i++) {
              FireHeader(((Header2)added[i]).GetHeaderName(), ((Header2)added[i]).GetHeaderValue());
            }
          }
          else if (type == Http2Frame.DataFrameType) {
            Http2DataFrame data = new Http2DataFrame();
            data.FromBytes(bytes);
            end = data.IsEndStream();
            if (!started) {
              started = true;
              transfers[1].ExpectedSize = -1;
              OnStartTransfer(1);
            }
            http2.ReceiveStreamData(data.GetData(), data.GetData().Length, end);
            if (payload.Length > 0) {
              WindowUpdateFrame update = new WindowUpdateFrame();
              update._1aC(payload.Length);
              http2.SendFrame(update.ToBytes());
              if (!end) {
                update.SetStreamId(stream);
                http2.SendFrame(update.ToBytes());
              }
            }
          }
        }
        if (started) {
          OnEndTransfer(1);
        }
        response = new ResponseStatus(code);
        return code;
      }
      catch (IOException e) {
        CloseConnection();
        throw new NativeException(e, ErrorIo, "Connection failed: " + e.Message);
      }
    }

    // One whole HTTP/2 frame (9-byte header and payload) from the connection.
    private byte[] ReadFrameBytes() {
      byte[] frame = new byte[9];
      TakeBytes(frame, 0, 9);
      Array.Resize(ref frame, 9 + ((frame[0] << 16) | (frame[1] << 8) | frame[2]));
      TakeBytes(frame, 9, frame.Length - 9);
      return frame;
    }

    private void TakeBytes(byte[] target, int offset, int count) {
      while (count > 0) {
        if (inPos == inLen && !Fill()) {
          CloseConnection();
          throw new NativeException(ErrorIo, "Connection closed by the server.");
        }
        int n = Math.Min(inLen - inPos, count);
        Array.Copy(inBuffer, inPos, target, offset, n);
        inPos += n;
        offset += n;
        count -= n;
      }
    }

    // Http2Connection's calls: text and frames out, received stream data (type 1) in.
    internal void _1TE(string text) { WriteText(text); }
    internal void _RsF(byte[] data, int offset, int length, int mode) { connection.Write(data, offset, length); }
    internal virtual void OnTransferEvent(int eventType, object eventData) {
      byte[] chunk = (byte[])eventData;
      byte[] all = new byte[responseBody.Length + chunk.Length];
      Array.Copy(responseBody, all, responseBody.Length);
      Array.Copy(chunk, 0, all, responseBody.Length, chunk.Length);
      responseBody = all;
      lastChunkSize = all.Length;
      bytesTransferred += chunk.Length;
      OnTransfer(1, bytesTransferred, chunk);
    }

    private bool HasChallenge() {
      return HeaderParser.FindValue(requestHeaders, "WWW-Authenticate").StartsWith("Digest", StringComparison.OrdinalIgnoreCase);
    }

    private static void AppendHeader(StringBuilder head, string name, string value) {
      if (value != null && value.Length > 0) {
        head.Append(name).Append(": ").Append(value).Append("\r\n");
      }
    }

    private void SendBody(byte[] body) {
      transfers[0].ExpectedSize = body.Length;
      OnStartTransfer(0);
      for (int offset = 0; offset < body.Length; offset += 8192) {
        int n = Math.Min(8192, body.Length - offset);
        connection.Write(body, offset, n);
        OnTransfer(0, offset + n, StringUtil._cQj(body, offset, n));
      }
      connection.Flush();
      OnEndTransfer(0);
    }

    private int ReadReply(string verb) {
      int code;
      do {
        responseState = 1;
        statusLine = ReadLineText();
        if (!statusLine.StartsWith("HTTP/", StringComparison.Ordinal)) {
          CloseConnection();
          throw new NativeException(ErrorProtocol, "Invalid response status line: \"" + statusLine + "\".");
        }
        code = ParseInt(ParseStatusCode(statusLine));
        StringBuilder headers = new StringBuilder();
        responseState = 2;
        for (string line = ReadLineText(); line.Length > 0; line = ReadLineText()) {
          headers.Append(line).Append("\r\n");
        }
        transferredHeaders = headers.ToString();
      } while (code == 100);
      int sp = statusLine.IndexOf(' ');
      int sp2 = statusLine.IndexOf(' ', sp + 1);
      FireStatus(statusLine.Substring(5, sp - 5), code, sp2 > 0 ? statusLine.Substring(sp2 + 1) : "");
      HeaderParser.ParseInto(requestHeaders, transferredHeaders);
      responseState = 3;
      for (int i = 0; i < requestHeaders.Count; i++) {
        Header2 h = (Header2)requestHeaders[i];
        FireHeader(h.GetHeaderName(), h.GetHeaderValue());
        if (h.IsNamed("Set-Cookie")) {
          Cookie cookie = Cookie.Parse(h.GetHeaderValue());
          if (cookie != null) {
            StoreCookie(cookie);
            FireSetCookie(cookie.GetName(), cookie.GetValue(), cookie.GetExpires(), cookie.GetDomain(), cookie.GetPath(), cookie.IsSecure());
          }
        }
      }
      returnedContentType = HeaderParser.FindValue(requestHeaders, "Content-Type");
      if (code == 101) {
        // The connection now carries the upgraded protocol; bytes already read go to ReceiveData.
        response = new ResponseStatus(code);
        if (inPos < inLen) {
          byte[] rest = StringUtil._cQj(inBuffer, inPos, inLen - inPos);
          inPos = inLen;
          ReceiveData(rest, false);
        }
        return code;
      }
      ReadBody(verb == "HEAD" || code == 204 || code == 304);
      response = new ResponseStatus(code);
      if (!keepAlive || StringUtil.EqualsIgnoreCase(HeaderParser.FindValue(requestHeaders, "Connection"), "close") || httpVersion == "1.0") {
        CloseConnection();
      }
      return code;
    }

    private void StoreCookie(Cookie cookie) {
      for (int i = 0; i < cookies.Count; i++) {
        if (((Cookie)cookies[i]).GetName() == cookie.GetName()) {
          cookies[i] = cookie;
          return;
        }
      }
      cookies.Add(cookie);
    }

    // The body goes to the local file, else the download stream, else memory (at most
    // TransferredDataLimit bytes there when that is above 0).
    private void ReadBody(bool none) {
      MemoryStream raw = new MemoryStream();
      string length = HeaderParser.FindValue(requestHeaders, "Content-Length");
      bool chunked = HeaderParser.FindValue(requestHeaders, "Transfer-Encoding").IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0;
      transfers[1].ExpectedSize = length.Length > 0 ? ParseInt(length) : -1;
      bool started = !none || alwaysFireStart;
      if (started) {
        OnStartTransfer(1);
      }
      if (!none) {
        if (chunked) {
          for (int size = ChunkSize(); size > 0; size = ChunkSize()) {
            lastChunkSize = size;
            ReadExact(raw, size);
            ReadLineText();
          }
          while (ReadLineText().Length > 0) {
          }
        }
        else if (length.Length > 0) {
          ReadExact(raw, ParseInt(length));
        }
        else {
          ReadExact(raw, -1);
          CloseConnection();
        }
      }
      byte[] data = Decompress(raw.ToArray(), HeaderParser.FindValue(requestHeaders, "Content-Encoding"));
      if (!chunked) {
        lastChunkSize = data.Length;
      }
      bytesTransferred = raw.Length;
      responseBody = new byte[0];
      if (localFile.Length > 0) {
        try {
          using (FileStream fs = new FileStream(localFile, append ? FileMode.Append : FileMode.Create, FileAccess.Write)) {
            fs.Write(data, 0, data.Length);
          }
        }
        catch (Exception e) {
          throw new NativeException(e, ErrorFileWrite, "Cannot write to file \"" + localFile + "\": " + e.Message);
        }
      }
      else if (downloadStream != null) {
        downloadStream.WriteRange(data, 0, data.Length);
        downloadStream.Flush();
      }
      else {
        responseBody = transferredDataLimit > 0 && data.Length > transferredDataLimit ? StringUtil._cQj(data, 0, (int)transferredDataLimit) : data;
      }
      if (started) {
        OnEndTransfer(1);
      }
    }

    private int ChunkSize() {
      string line = ReadLineText();
      int semi = line.IndexOf(';');
      try {
        return Convert.ToInt32((semi >= 0 ? line.Substring(0, semi) : line).Trim(), 16);
      }
      catch (FormatException e) {
        throw new NativeException(e, ErrorProtocol, "Invalid chunk size: \"" + line + "\".");
      }
    }

    private byte[] Decompress(byte[] data, string encoding) {
      if (data.Length == 0 || !allowCompression || encoding.Length == 0) {
        return data;
      }
      Stream z;
      if (StringUtil.EqualsIgnoreCase(encoding, "gzip")) {
        z = new GZipStream(new MemoryStream(data), CompressionMode.Decompress);
      }
      else if (StringUtil.EqualsIgnoreCase(encoding, "deflate")) {
        z = new DeflateStream(new MemoryStream(data, 2, data.Length - 2), CompressionMode.Decompress);
      }
      else {
        return data;
      }
      MemoryStream output = new MemoryStream();
      z.CopyTo(output);
      return output.ToArray();
    }

    // Reads count bytes (to the end of the connection when count is -1), raising Transfer events.
    private void ReadExact(MemoryStream output, int count) {
      long done = 0;
      while (count < 0 || done < count) {
        if (inPos == inLen && !Fill()) {
          if (count < 0) {
            return;
          }
          throw new NativeException(ErrorIo, "Connection closed before the end of the response.");
        }
        int n = inLen - inPos;
        if (count >= 0) {
          n = (int)Math.Min(n, count - done);
        }
        output.Write(inBuffer, inPos, n);
        done += n;
        OnTransfer(1, output.Length, StringUtil._cQj(inBuffer, inPos, n));
        inPos += n;
      }
    }

    private bool Fill() {
      if (connection == null) {
        return false;
      }
      inPos = 0;
      inLen = connection.Read(inBuffer, 0, inBuffer.Length);
      return inLen > 0;
    }

    private string ReadLineText() {
      StringBuilder line = new StringBuilder();
      while (true) {
        if (inPos == inLen && !Fill()) {
          throw new NativeException(ErrorIo, "Connection closed by the server.");
        }
        char c = (char)inBuffer[inPos++];
        if (c == '\n') {
          return line.ToString().TrimEnd('\r');
        }
        line.Append(c);
      }
    }

    private void WriteText(string text) {
      byte[] b = StringUtil.GetBytes(text);
      connection.Write(b, 0, b.Length);
    }

    // Event hooks; the engines built on this class override them.
    public virtual void OnConnected(int statusCode, string description) {
      if (web != null) web.FireConnected(statusCode, description);
      else if (messages != null) messages.FireConnected(statusCode, description);
    }
    public virtual void OnConnectionStatus(string connectionEvent, int statusCode, string description, string detail) {
      if (web != null) web.FireConnectionStatus(connectionEvent, statusCode, description);
    }
    public virtual void OnDisconnected(int statusCode, string description) {
      if (web != null) web.FireDisconnected(statusCode, description);
      else if (messages != null) messages.FireDisconnected(statusCode, description);
    }
    public virtual void FireRedirect(string location, bool[] accept) {
      if (web != null) web.FireRedirect(location, accept);
      else if (messages != null) messages.FireRedirect(location, accept);
    }
    public virtual void FireHeader(string field, string value) {
      if (web != null) web.FireHeader(field, value);
    }
    public virtual void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
      if (web != null) web.FireSetCookie(name, value, expires, domain, path, secure);
    }
    public virtual void FireStatus(string httpVersion, int statusCode, string description) {
      if (web != null) web.FireStatus(httpVersion, statusCode, description);
      else if (messages != null) messages.FireStatus(httpVersion, statusCode, description);
    }
    public virtual void OnStartTransfer(int direction) {
      if (web != null) web.FireStartTransfer(direction);
      else if (messages != null) messages.FireStartTransfer(direction);
    }
    public virtual void OnTransfer(int direction, long bytesTransferred, byte[] text) {
      FireTransfer(direction, bytesTransferred, transfers[direction].GetPercentDone(bytesTransferred), text);
    }
    public virtual void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
      if (web != null) web.FireTransfer(direction, bytesTransferred, percentDone, text);
      else if (messages != null) messages.FireTransfer(direction, bytesTransferred, percentDone, text);
    }
    public virtual void OnEndTransfer(int direction) {
      if (web != null) web.FireEndTransfer(direction);
      else if (messages != null) messages.FireEndTransfer(direction);
    }
    public virtual void OnLog(int logLevel, string message, string logType) {
      if (web != null && logLevel <= GetLogLevel()) web.FireLog(logLevel, message, logType);
    }
    public virtual void RaiseError(int errorCode, string description) {
      if (web != null) web.FireError(errorCode, description);
    }
    public virtual void NotifyError(int errorCode, string description) { RaiseError(errorCode, description); }
    public virtual void OnError9(int errorCode, string description) { RaiseError(errorCode, description); }
    public virtual void OnError4(int errorCode, string description) { RaiseError(errorCode, description); }
    public virtual void OnError5(int errorCode, string description) { RaiseError(errorCode, description); }
    public virtual void OnError8(int errorCode, string description) { RaiseError(errorCode, description); }
    public virtual void OnError6(int errorCode, string description) { RaiseError(errorCode, description); }
    public virtual void OnError3(int errorCode, string description) { RaiseError(errorCode, description); }
    // The request header block (request line first when hasRequestLine) as it goes out; engines add their headers here.
    public virtual string BuildHeaderText(string headers, bool hasRequestLine) { return headers; }
    protected internal static int _wIA(string text) { return text == null ? 0 : text.Length; }
    protected internal static int _ruA(string text, string prefix, int count) { return string.Compare(text, 0, prefix, 0, count, StringComparison.Ordinal); }
    internal virtual void HandleStateChange(int newState) { }
    // The S3 engine's names (S3ClientBase, CryptoTransferBase, SsoProfile): masking of credentials in logs,
    // the log hooks, the download target and the firewall in use.
    public bool _Gge() { return GetMaskSensitiveData(); }
    public void _r8g(bool value) { SetMaskSensitiveData(value); }
    public bool ShouldMaskCredentials() { return HideSensitiveData(); }
    protected internal const string _mfF = MaskedValue;
    protected internal const string MaskText = MaskedValue;
    public int _mqD() { return GetLogLevel(); }
    public void _grA(int logLevel, string message, string logType) { OnLog(logLevel, message, logType); }
    public void _TaF(string path) { SetLocalFile(path); }
    public ByteStream _3gA() { return downloadStream; }
    public void ResetState() { Reset(); }
    protected internal FirewallSettings firewall { get { return GetFirewallSettings(); } }
    // The body of the next request as a stream.
    public void SetPostStream(ByteStream value) { uploadStream = value; }
    // A streamed exchange driven by the caller (S3ClientBase.GetObject): BeginRequest takes the URL
    // apart, BuildRequestHeaders gives the header block (no body), WriteBytes sends raw bytes, ReadLine
    // reads the status line and ReadResponseHeaders the header block (with the Header events); the
    // body is left on the connection.
    public void BeginRequest(string verb) {
      ParseUrl(url);
      requestMethod = verb;
      responseState = 0;
      transferredHeaders = statusLine = "";
      requestHeaders.Clear();
    }
    public string BuildRequestHeaders(string verb) {
      StringBuilder head = new StringBuilder();
      head.Append(verb).Append(' ').Append(requestPath).Append(" HTTP/1.1\r\n");
      head.Append("Host: ").Append(host).Append(port == (scheme == "https" ? 443 : 80) ? "" : ":" + port).Append("\r\n");
      AppendHeader(head, "User-Agent", userAgent);
      AppendHeader(head, "Accept", accept);
      AppendHeader(head, "Range", range.Length == 0 || range.StartsWith("bytes", StringComparison.Ordinal) ? range : "bytes=" + range);
      AppendHeader(head, "Authorization", authorization);
      TextBuffer extra = new TextBuffer();
      OnBuildHeaders(extra);
      head.Append(extra.ToText());
      if (otherHeaders.Length > 0) {
        head.Append(otherHeaders.EndsWith("\r\n", StringComparison.Ordinal) ? otherHeaders : otherHeaders + "\r\n");
      }
      head.Append("\r\n");
      return BuildHeaderText(head.ToString(), true);
    }
    public void WriteBytes(byte[] data, int flags) { WriteRaw(data, 0, data.Length); }
    public string ReadLine(int flags, int timeout) { return ReadLineText(); }
    public void ReadResponseHeaders(bool fireEvents) {
      StringBuilder headers = new StringBuilder();
      responseState = 2;
      for (string line = ReadLineText(); line.Length > 0; line = ReadLineText()) {
        headers.Append(line).Append("\r\n");
      }
      transferredHeaders = headers.ToString();
      HeaderParser.ParseInto(requestHeaders, transferredHeaders);
      returnedContentType = HeaderParser.FindValue(requestHeaders, "Content-Type");
      responseState = 3;
      for (int i = 0; fireEvents && i < requestHeaders.Count; i++) {
        Header2 h = (Header2)requestHeaders[i];
        FireHeader(h.GetHeaderName(), h.GetHeaderValue());
      }
    }
  }
}
