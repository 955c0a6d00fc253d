using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace App.Transfers
{
  /// <summary>
  /// HTTP client of the transfer engines (over HttpWebRequest). A subclass sets RequestUrl,
  /// OutgoingHeaders and the body (RequestBody, an upload file SetUploadFile(path) or stream
  /// SetUploadSource(stream)) and calls PerformRequest(action). The response's status, headers and
  /// body are kept (GetStatusLine, GetHeaderText/GetParsedHeaders, GetResponseBody); a successful
  /// body goes to the download file SetDownloadFile(path) or stream SetDownloadTarget(stream) when
  /// one is set.
  /// Transfer events go to the virtual On* methods.
  /// </summary>
  abstract class ClientBase : ResponseHolder, IDisposable
  {
    protected internal Object Owner;
    protected internal String RequestUrl = "";
    protected internal byte[] RequestBody;
    protected internal HeaderList2 OutgoingHeaders = new HeaderList2();
    protected internal int ResponseStatus;
    /// <summary>Request line and headers as sent (kept when TransferredRequest is on).</summary>
    protected internal byte[] SentRequestHead;
    /// <summary>Request body as sent (kept when TransferredRequest is on).</summary>
    protected internal ByteBuffer SentRequestBody = new ByteBuffer();

    private ISecurityOptions securityEvents;
    private int bufferSize;
    private long transferLimit;
    private bool captureTraffic;
    private bool alwaysFireStartTransfer;
    private String verb = "";
    private String downloadFile = "", uploadFile = "";
    private bool appendDownload;
    private StreamAdapter downloadStream, uploadStream;
    private String statusLine = "", headerText = "";
    private HeaderList2 responseHeaders = new HeaderList2();
    private MemoryStream responseBody = new MemoryStream();
    private long transferred;
    private int lengthSource, bodyEnd;
    private int followRedirects;
    private String localHost = "";
    private FirewallSettings firewall;
    private ProxySettings proxy;
    private CertificateEntry acceptServerCert, clientCert, serverCert;
    private volatile HttpWebRequest current;
    private volatile bool interrupted;
    protected internal LibraryException EventError;

    public ClientBase(Object owner, Object syncObj) : base(syncObj)
    {
      Owner = owner;
      securityEvents = owner as ISecurityOptions;
    }

    public virtual void OnStartTransfer(int direction) { }
    public virtual void OnTransferData(int direction, long bytesTransferred, int percent, byte[] text) { }
    public virtual void OnEndTransfer(int direction) { }
    public virtual void OnHeader(String field, String value) { }
    public virtual void OnError(int code, String description) { }
    public virtual void OnLog(int level, String message, String type) { }

    public static int LengthOf(String value) { return value == null ? 0 : value.Length; }
    public static int u(String first, String second) { return String.Compare(first, second, StringComparison.OrdinalIgnoreCase); }
    public static int j(String first, String second) { return String.Compare(first, second, StringComparison.OrdinalIgnoreCase); }

    public void SetBufferSize(int size) { bufferSize = size; }
    public void SetTransferLimit(long limit) { transferLimit = limit; }
    public bool GetTransferredRequest() { return captureTraffic; }
    public void SetVerb(String value) { verb = value ?? ""; }
    public void SetDownloadFile(String path) { downloadFile = path ?? ""; }
    public StreamAdapter GetDownloadTarget() { return downloadStream; }
    public void SetDownloadTarget(StreamAdapter stream) { downloadStream = stream; }
    public void SetUploadSource(StreamAdapter stream) { uploadStream = stream; }
    public void SetUploadFile(String path) { uploadFile = path ?? ""; }
    public void SetAppendDownload(bool append) { appendDownload = append; }
    public String GetStatusLine() { return statusLine; }
    public String GetHeaderText() { return headerText; }
    public byte[] GetResponseBody() { return responseBody.ToArray(); }
    public HeaderList2 GetParsedHeaders() { return responseHeaders; }
    /// <summary>Bytes moved so far in the current direction.</summary>
    public long GetBytesTransferred() { return transferred; }
    /// <summary>Response length source: 1 Content-Length, 2 none.</summary>
    public int GetLengthSource() { return lengthSource; }
    /// <summary>Response body end: 1 at its length, 2 chunked or at connection close.</summary>
    public int GetBodyEnd() { return bodyEnd; }
    public bool IsIdle() { return current == null; }
    public int GetFollowRedirects() { return followRedirects; }
    public void SetFollowRedirects(int value) { followRedirects = value; }
    public String GetLocalHost() { return localHost; }
    public void SetLocalHost(String value) { localHost = value ?? ""; }
    public FirewallSettings GetFirewall() { return firewall; }
    public void SetFirewall(FirewallSettings value) { firewall = value; }
    public ProxySettings GetProxy() { return proxy; }
    public void SetProxy(ProxySettings value) { proxy = value; }
    public CertificateEntry GetSSLAcceptServerCert() { return acceptServerCert; }
    public void SetSSLAcceptServerCert(CertificateEntry value) { acceptServerCert = value; }
    public CertificateEntry GetSSLCert() { return clientCert; }
    public void SetSSLCert(CertificateEntry value) { clientCert = value; }
    public CertificateEntry GetSSLServerCert() { return serverCert; }

    /// <summary>An event handler failed: the running request stops with its error.</summary>
    public void SetEventError(LibraryException error)
    {
      EventError = error;
    }

    /// <summary>Config(): reads ("Name") or writes ("Name=Value") one setting.</summary>
    public String Config(String setting)
    {
      return ApplySetting(new ConfigReader(setting));
    }

    protected internal virtual String ApplySetting(ConfigReader setting)
    {
      if (setting.IsNamed("TransferredRequest"))
      {
        if (setting.IsQuery())
          return captureTraffic ? "True" : "False";
        captureTraffic = setting.GetBool();
      }
      else if (setting.IsNamed("AlwaysFireStartTransfer"))
      {
        if (setting.IsQuery())
          return alwaysFireStartTransfer ? "True" : "False";
        alwaysFireStartTransfer = setting.GetBool();
      }
      else if (setting.IsNamed("CloseStreamAfterTransfer"))
      {
        if (setting.IsQuery())
          return CloseStreams ? "True" : "False";
        CloseStreams = setting.GetBool();
      }
      else
        throw new LibraryException(202, "Unknown configuration setting: " + setting.Name() + ".");
      return "";
    }

    public virtual void Interrupt()
    {
      interrupted = true;
      HttpWebRequest request = current;
      if (request != null)
        request.Abort();
    }

    public virtual void ResetTransfer()
    {
      RequestUrl = "";
      RequestBody = null;
      OutgoingHeaders.Clear();
      verb = downloadFile = uploadFile = "";
      downloadStream = uploadStream = null;
      appendDownload = captureTraffic = false;
      followRedirects = 0;
      localHost = "";
      firewall = null;
      proxy = null;
      acceptServerCert = clientCert = serverCert = null;
      CloseStreams = true;
      SetTimeout(60);
      ResetResponse();
    }

    public void Dispose()
    {
      Interrupt();
    }

    private void ResetResponse()
    {
      ResponseStatus = 0;
      statusLine = headerText = "";
      responseHeaders.Clear();
      responseBody = new MemoryStream();
      Directions[0].Length = Directions[1].Length = -1;
      lengthSource = bodyEnd = 0;
      SentRequestHead = null;
      SentRequestBody.Clear();
    }

    /// <summary>
    /// Sends the request (action 1 GET, 2 POST, 3 HEAD, 5 PUT, 6 DELETE; SetVerb overrides the verb)
    /// and reads the response. A status of 300 or more throws a LibraryException with the status
    /// as its code; the body stays readable through GetResponseBody().
    /// </summary>
    protected internal void PerformRequest(int action)
    {
      String method = verb.Length > 0 ? verb : action == 1 ? "GET" : action == 2 ? "POST" : action == 3 ? "HEAD" : action == 5 ? "PUT" : action == 6 ? "DELETE" : null;
      if (method == null)
        throw new LibraryException(202, "Invalid HTTP action.");
      ResetResponse();
      interrupted = false;
      EventError = null;
      HttpWebRequest request;
      try {
        request = (HttpWebRequest) WebRequest.Create(RequestUrl);
      }
      catch (Exception e) {
        throw new LibraryException(202, "Invalid URL \"" + RequestUrl + "\": " + e.Message);
      }
      request.Method = method;
      request.AllowAutoRedirect = followRedirects != 0;
      request.Timeout = request.ReadWriteTimeout = GetTimeout() > 0 ? GetTimeout() * 1000 : System.Threading.Timeout.Infinite;
      ApplyConnectionSettings(request);
      StringBuilder head = new StringBuilder(method + " " + request.RequestUri.PathAndQuery + " HTTP/1.1\r\n");
      foreach (HeaderEntry header in OutgoingHeaders)
      {
        SetHeader(request, header.GetName(), header.GetValue());
        head.Append(header.GetName()).Append(": ").Append(header.GetValue()).Append("\r\n");
      }
      if (captureTraffic)
        SentRequestHead = Encoding.UTF8.GetBytes(head.Append("\r\n").ToString());
      OnLog(1, method + " " + RequestUrl, "Info");

      HttpWebResponse response;
      current = request;
      try {
        if (method != "GET" && method != "HEAD")
          SendBody(request);
        try {
          response = (HttpWebResponse) request.GetResponse();
        }
        catch (WebException e) {
          response = e.Response as HttpWebResponse;
          if (response == null)
            throw Failure(e);
        }
        using (response)
          ReceiveBody(response, method == "HEAD");
      }
      catch (IOException e) {
        throw new LibraryException(interrupted ? 301 : 100, interrupted ? "Interrupted." : e.Message);
      }
      finally {
        current = null;
      }
      if (EventError != null)
        throw EventError;
      if (ResponseStatus >= 300)
        throw new LibraryException(ResponseStatus, statusLine);
    }

    private LibraryException Failure(WebException e)
    {
      if (interrupted || e.Status == WebExceptionStatus.RequestCanceled)
        return new LibraryException(301, "Interrupted.");
      if (e.Status == WebExceptionStatus.Timeout)
        return new LibraryException(301, "Timeout.");
      return new LibraryException(100, e.Message);
    }

    private void ApplyConnectionSettings(HttpWebRequest request)
    {
      if (proxy != null && proxy.Server.Length > 0)
      {
        WebProxy webProxy = new WebProxy(proxy.Server, proxy.Port);
        if (proxy.User.Length > 0)
          webProxy.Credentials = new NetworkCredential(proxy.User, proxy.Password);
        request.Proxy = webProxy;
      }
      else if (firewall != null && firewall.Host.Length > 0)
      {
        // HttpWebRequest tunnels through an HTTP proxy (CONNECT); that is the firewall kind it has.
        WebProxy tunnel = new WebProxy(firewall.Host, firewall.Port);
        if (firewall.User.Length > 0)
          tunnel.Credentials = new NetworkCredential(firewall.User, firewall.Password);
        request.Proxy = tunnel;
      }
      else if (proxy == null || !proxy.AutoDetect)
        request.Proxy = null;
      if (localHost.Length > 0)
      {
        IPAddress local = Dns.GetHostAddresses(localHost)[0];
        request.ServicePoint.BindIPEndPointDelegate = (point, remote, retry) => new IPEndPoint(local, 0);
      }
      if (clientCert != null && clientCert.X509() != null)
        request.ClientCertificates.Add(clientCert.X509());
      request.ServerCertificateValidationCallback = CheckServerCertificate;
    }

    /// <summary>
    /// The server certificate is accepted when the platform finds no fault, when it is the
    /// certificate of SSLAcceptServerCert, or when the SSLServerAuthentication handler accepts it.
    /// </summary>
    private bool CheckServerCertificate(Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
    {
      byte[] encoded = certificate.GetRawCertData();
      serverCert = new CertificateEntry(encoded);
      bool[] accept = { errors == SslPolicyErrors.None || (acceptServerCert != null && acceptServerCert.GetThumbprint() == serverCert.GetThumbprint()) };
      if (securityEvents != null)
      {
        securityEvents.FireSSLStatus("Server certificate received: " + certificate.Subject);
        securityEvents.FireSSLServerAuthentication(encoded, certificate.Subject, certificate.Issuer, errors == SslPolicyErrors.None ? "" : errors.ToString(), accept);
      }
      return accept[0];
    }

    private static void SetHeader(HttpWebRequest request, String name, String value)
    {
      if (j(name, "Content-Type") == 0)
        request.ContentType = value;
      else if (j(name, "Content-Length") == 0)
        request.ContentLength = Int64.Parse(value);
      else if (j(name, "Host") == 0)
        request.Host = value;
      else if (j(name, "Range") == 0)
        SetRange(request, value);
      else if (j(name, "User-Agent") == 0)
        request.UserAgent = value;
      else if (j(name, "Accept") == 0)
        request.Accept = value;
      else if (j(name, "Expect") == 0)
        request.Expect = value;
      else
        request.Headers[name] = value;
    }

    /// <summary>"bytes=first-last" or "bytes=first-".</summary>
    private static void SetRange(HttpWebRequest request, String value)
    {
      String[] bounds = value.Substring(value.IndexOf('=') + 1).Split('-');
      if (bounds[0].Length == 0)
        request.AddRange(-Int64.Parse(bounds[1]));
      else if (bounds.Length < 2 || bounds[1].Length == 0)
        request.AddRange(Int64.Parse(bounds[0]));
      else
        request.AddRange(Int64.Parse(bounds[0]), Int64.Parse(bounds[1]));
    }

    private void SendBody(HttpWebRequest request)
    {
      Stream source = null;
      bool ownSource = false;
      if (uploadStream != null)
        source = uploadStream.BaseStream;
      else if (uploadFile.Length > 0)
      {
        try {
          source = new FileStream(uploadFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }
        catch (IOException e) {
          throw new LibraryException(611, "Cannot open file \"" + uploadFile + "\" for reading: " + e.Message);
        }
        ownSource = true;
      }
      else if (RequestBody != null)
      {
        source = new MemoryStream(RequestBody, false);
        ownSource = true;
      }
      long length = source == null ? 0 : source.CanSeek ? source.Length - source.Position : -1;
      if (length >= 0)
        request.ContentLength = length;
      else
        request.SendChunked = true;
      Directions[0].Length = length;
      transferred = 0;
      try {
        if (source == null && !alwaysFireStartTransfer)
        {
          request.GetRequestStream().Close();
          return;
        }
        OnStartTransfer(0);
        using (Stream output = request.GetRequestStream())
          if (source != null)
            Copy(source, output, 0, length);
        OnEndTransfer(0);
      }
      finally {
        if (ownSource)
          source.Close();
      }
    }

    private void ReceiveBody(HttpWebResponse response, bool head)
    {
      ResponseStatus = (int) response.StatusCode;
      statusLine = "HTTP/" + response.ProtocolVersion + " " + ResponseStatus + " " + response.StatusDescription;
      StringBuilder text = new StringBuilder();
      foreach (String name in response.Headers.AllKeys)
      {
        String value = response.Headers[name];
        responseHeaders.Add(new CookieEntry(name, value));
        text.Append(name).Append(": ").Append(value).Append("\r\n");
        OnHeader(name, value);
      }
      headerText = text.ToString();
      OnLog(1, statusLine, "Info");
      lengthSource = response.Headers["Content-Length"] != null ? 1 : 2;
      bodyEnd = lengthSource == 1 ? 1 : 2;
      Directions[1].Length = head ? 0 : response.ContentLength;
      if (head)
        return;
      bool toTarget = ResponseStatus < 300 && (downloadStream != null || downloadFile.Length > 0);
      Stream fileTarget = null;
      transferred = 0;
      OnStartTransfer(1);
      try {
        using (Stream input = response.GetResponseStream())
        {
          if (!toTarget)
            Copy(input, responseBody, 1, Directions[1].Length);
          else if (downloadStream != null)
            Copy(input, null, 1, Directions[1].Length);
          else
          {
            fileTarget = new FileStream(downloadFile, appendDownload ? FileMode.Append : FileMode.Create, FileAccess.Write);
            Copy(input, fileTarget, 1, Directions[1].Length);
          }
        }
      }
      finally {
        if (fileTarget != null)
          fileTarget.Close();
      }
      // The data has arrived: a stream that fails to close is reported, not thrown.
      if (toTarget && downloadStream != null && GetCloseStreams())
      {
        try {
          downloadStream.Close();
        }
        catch (Exception e) {
          OnError(612, "Error when closing stream: " + e.Message);
        }
      }
      OnEndTransfer(1);
    }

    /// <summary>
    /// Moves the body in buffer-sized chunks, raising OnTransferData for each; a download stops at
    /// the transfer limit (SetTransferLimit) when one is set. A null target means the download stream.
    /// </summary>
    private void Copy(Stream input, Stream output, int direction, long total)
    {
      byte[] buffer = new byte[bufferSize > 0 ? bufferSize : 65536];
      int count;
      while ((count = input.Read(buffer, 0, direction == 1 && transferLimit > 0 ? (int) Math.Min(buffer.Length, transferLimit - transferred) : buffer.Length)) > 0)
      {
        if (interrupted)
          throw new LibraryException(301, "Interrupted.");
        if (output != null)
          output.Write(buffer, 0, count);
        else
          downloadStream.Write(buffer, 0, count);
        if (direction == 0 && captureTraffic)
          SentRequestBody.SetData(Append(SentRequestBody.q(), buffer, count));
        transferred += count;
        byte[] chunk = new byte[count];
        Array.Copy(buffer, chunk, count);
        OnTransferData(direction, transferred, total > 0 ? (int) (transferred * 100 / total) : -1, chunk);
        if (EventError != null)
          throw EventError;
        if (direction == 1 && transferLimit > 0 && transferred >= transferLimit)
          break;
      }
    }

    private static byte[] Append(byte[] data, byte[] more, int count)
    {
      byte[] all = new byte[data.Length + count];
      data.CopyTo(all, 0);
      Array.Copy(more, 0, all, data.Length, count);
      return all;
    }
  }

  /// <summary>Proxy settings of the component's Proxy property.</summary>
  class ProxySettings
  {
    public bool AutoDetect;
    public String Server = "", User = "", Password = "";
    public int Port = 80;
  }

  /// <summary>Firewall settings of the component's Firewall property (an HTTP tunnel).</summary>
  class FirewallSettings
  {
    public String Host = "", User = "", Password = "";
    public int Port = 80;
  }
}
