using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;

namespace PaymentGateway {
  /// <summary>
  /// Connection layer of the multi-gateway engines: the connection settings (proxy, certificates),
  /// interrupt, and a raw TCP connection (TLS when cq(1)) that sends a request and reads the reply until the
  /// peer closes it.
  /// </summary>
  internal partial class GatewayRequestState : ITimeoutSettings {
    /// <summary>TLS settings of the raw connection: afx 2 asks for TLS 1.2, afz 1 starts TLS on connect.</summary>
    protected internal int afx, afz;
    private int sslMode;
    private CertificateData socketCert;
    private TcpClient tcp;
    private Stream stream;
    private ProxyData proxy;
    private CertificateData acceptServerCert, clientCert;
    protected CertificateData serverCert;
    protected volatile HttpWebRequest active;
    protected byte[] responseBytes = new byte[0];

    public GatewayRequestState(object owner, object syncRoot) : base(syncRoot) { base.W = owner; }

    public void cq(int mode) { sslMode = mode; }
    public void Ko(CertificateData cert) { socketCert = cert; }

    /// <summary>Connects to host:port, with TLS when cq(1) was set.</summary>
    public void t(string host, int port) {
      try {
        tcp = new TcpClient();
        tcp.ReceiveTimeout = tcp.SendTimeout = J() * 1000;
        if (!tcp.ConnectAsync(host, port).Wait(J() > 0 ? J() * 1000 : -1)) { rs(false); throw new GatewayException(301, "Timeout connecting to " + host + "."); }
        stream = tcp.GetStream();
        if (sslMode == 1) {
          SslStream ssl = new SslStream(stream, false, CheckServer);
          X509CertificateCollection certs = new X509CertificateCollection();
          if (socketCert != null && socketCert.GetEncoded() != null && socketCert.GetEncoded().Length > 0) certs.Add(new X509Certificate2(socketCert.GetEncoded()));
          ssl.AuthenticateAsClient(host, certs, afx == 2 ? System.Security.Authentication.SslProtocols.Tls12 : System.Security.Authentication.SslProtocols.Default, false);
          stream = ssl;
        }
      } catch (Exception e) when (!(e is GatewayException)) {
        rs(false);
        throw new GatewayException(e, 301, "Connection to " + host + " failed: " + e.Message);
      }
    }

    private bool CheckServer(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors errors) {
      serverCert = new CertificateData(cert.GetRawCertData());
      return errors == SslPolicyErrors.None || (acceptServerCert != null && acceptServerCert.GetEncoded() != null
        && Convert.ToBase64String(acceptServerCert.GetEncoded()) == Convert.ToBase64String(cert.GetRawCertData()));
    }

    /// <summary>Sends data on the open connection and reads the reply until the peer closes it.</summary>
    public void P(byte[] data) {
      if (stream == null) throw new GatewayException(302, "Not connected.");
      try {
        stream.Write(data, 0, data.Length);
        stream.Flush();
        MemoryStream reply = new MemoryStream();
        stream.CopyTo(reply);
        responseBytes = reply.ToArray();
      } catch (IOException e) { throw new GatewayException(e, 303, "Connection error: " + e.Message); }
    }

    /// <summary>Closes the connection.</summary>
    public void rs(bool graceful) {
      if (stream != null) { try { stream.Dispose(); } catch (IOException) {} stream = null; }
      if (tcp != null) { tcp.Close(); tcp = null; }
    }
    public new void W() { rs(true); }

    public ProxyData DC() { return proxy; }
    public void SH(ProxyData value) { proxy = value; }
    public CertificateData tF() { return acceptServerCert; }
    public void ct(CertificateData value) { acceptServerCert = value; }
    public CertificateData rA() { return clientCert; }
    public void rM(CertificateData value) { clientCert = value; }
    public CertificateData tR() { return serverCert; }
    /// <summary>Requests run synchronously, so there are no pending events to process.</summary>
    public void HH() {}
    /// <summary>Aborts the request under way.</summary>
    public void rb() { HttpWebRequest r = active; if (r != null) r.Abort(); rs(false); }
    public override void Dispose() { rb(); }
  }

  /// <summary>HTTP client of the engines: URL, method, content type, body, credentials and headers of one request,
  /// and the status line, headers and body of its reply.</summary>
  internal partial class ApiRequest : GatewayRequestState {
    private string url = "", contentType = "", user = "", password = "", otherHeaders = "", authorization = "", method = "",
      accept = "", userAgent = "", referer = "", statusLine = "", responseHeaders = "";
    private byte[] postData = new byte[0];
    private int authScheme, followRedirects;
    private bool keepAlive, redirects;
    private int status;
    /// <summary>The request line and headers of the last request.</summary>
    protected internal byte[] aib;

    public ApiRequest(object owner, object syncRoot) : base(owner, syncRoot) {}

    public void Sw(string value) { url = value ?? ""; }
    public void Su(string value) { contentType = value ?? ""; }
    public void SD(byte[] value) { postData = value ?? new byte[0]; }
    public byte[] Dg() { return postData; }
    public void Sy(string value) { user = value ?? ""; }
    public void Sx(string value) { password = value ?? ""; }
    /// <summary>Extra request headers, "Name: value" lines.</summary>
    public void Ac(string value) { otherHeaders = value ?? ""; }
    public void SG(string value) { authorization = value ?? ""; }
    /// <summary>Authentication scheme: 0 basic (User/Password), 6 the Authorization value as given.</summary>
    public void Sz(int value) { authScheme = value; }
    public void AT(string value) { method = value ?? ""; }
    public void Ak(string value) { accept = value ?? ""; }
    public void AS(string value) { userAgent = value ?? ""; }
    public string DJ() { return userAgent; }
    public void AF(string value) { referer = value ?? ""; }
    public string DT() { return referer; }
    public void SP(bool value) { keepAlive = value; }
    public void SN(bool value) { redirects = value; }
    /// <summary>Redirects: 0 as SN says, 1 always followed, 2 never.</summary>
    public void Ar(int value) { followRedirects = value; }
    public void C(int value) { Ar(value); }
    /// <summary>Clears the request settings of the last request (the URL and credentials stay).</summary>
    public void K(int level) {
      contentType = otherHeaders = authorization = method = accept = referer = "";
      postData = new byte[0]; authScheme = 0; followRedirects = 0;
    }
    public string Dn() { return statusLine; }
    public string vK() { return responseHeaders; }
    public byte[] vv() { return responseBytes; }
    public string DB() { return ByteTransform.@as(postData); }
    /// <summary>True when the last reply had a 2xx status.</summary>
    public bool B() { return status >= 200 && status < 300; }

    /// <summary>Sends the request: action 1 a GET (no body), 2 a POST of the body set with SD.</summary>
    public void SO(int action) { Send(action == 1 ? "GET" : "POST", action == 1 ? null : postData); }

    protected void Send(string defaultMethod, byte[] body) {
      statusLine = responseHeaders = ""; responseBytes = new byte[0]; status = 0;
      HttpWebRequest http;
      try { http = (HttpWebRequest)WebRequest.Create(url); } catch (Exception e) { throw new GatewayException(e, 150, "Invalid URL: " + url); }
      http.Method = method.Length > 0 ? method : defaultMethod;
      http.Timeout = http.ReadWriteTimeout = J() > 0 ? J() * 1000 : System.Threading.Timeout.Infinite;
      http.KeepAlive = keepAlive;
      http.AllowAutoRedirect = followRedirects == 1 || (followRedirects == 0 && redirects);
      if (accept.Length > 0) http.Accept = accept;
      if (userAgent.Length > 0) http.UserAgent = userAgent;
      if (referer.Length > 0) http.Referer = referer;
      if (authScheme == 6 && authorization.Length > 0) http.Headers["Authorization"] = authorization;
      else if (user.Length > 0) http.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
      foreach (string line in otherHeaders.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries)) {
        int colon = line.IndexOf(':');
        if (colon > 0) http.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
      }
      http.ServerCertificateValidationCallback = (s, c, ch, e) => {
        serverCert = new CertificateData(c.GetRawCertData());
        return e == SslPolicyErrors.None || (tF() != null && tF().GetEncoded() != null && Convert.ToBase64String(tF().GetEncoded()) == Convert.ToBase64String(c.GetRawCertData()));
      };
      if (rA() != null && rA().GetEncoded() != null && rA().GetEncoded().Length > 0) http.ClientCertificates.Add(new X509Certificate2(rA().GetEncoded()));
      active = http;
      try {
        if (body != null) {
          http.ContentType = contentType.Length > 0 ? contentType : "application/x-www-form-urlencoded";
          using (Stream s = http.GetRequestStream()) s.Write(body, 0, body.Length);
        }
        aib = Encoding.ASCII.GetBytes(http.Method + " " + url + " HTTP/1.1\r\n" + http.Headers + "\r\n");
        HttpWebResponse resp;
        try { resp = (HttpWebResponse)http.GetResponse(); }
        catch (WebException e) when (e.Response is HttpWebResponse) { resp = (HttpWebResponse)e.Response; }
        using (resp) {
          status = (int)resp.StatusCode;
          statusLine = "HTTP/" + resp.ProtocolVersion + " " + status + " " + resp.StatusDescription;
          responseHeaders = resp.Headers.ToString().TrimEnd();
          MemoryStream ms = new MemoryStream();
          resp.GetResponseStream().CopyTo(ms);
          responseBytes = ms.ToArray();
        }
      } catch (WebException e) {
        throw new GatewayException(e, 151, "HTTP error: " + e.Message);
      } finally { active = null; }
      if (status >= 400) throw new GatewayException(151, "HTTP protocol error. " + statusLine);
    }
  }

  /// <summary>Form fields of a gateway request: S adds one, C() posts them URL-encoded; text helpers of the engines.</summary>
  internal partial class GatewayBase : ApiRequest {
    private readonly FormFieldList fields = new FormFieldList();

    public GatewayBase(object owner, object syncRoot) : base(owner, syncRoot) {}

    public void S(string name, string value) { fields.Add(new FormDataPart(name, value ?? "")); }
    public int T() { return fields.Count; }
    public FormDataPart q(int index) { return fields[index]; }
    /// <summary>The form fields.</summary>
    public FormFieldList q() { return fields; }
    /// <summary>Keeps the first count form fields (P(0) clears them).</summary>
    public new void P(int count) { if (count < fields.Count) fields.RemoveRange(count, fields.Count - count); }
    public new void P(byte[] data) { base.P(data); }

    /// <summary>Posts the form fields URL-encoded to the URL.</summary>
    public void C() {
      StringBuilder body = new StringBuilder();
      foreach (FormDataPart f in fields)
        body.Append(body.Length > 0 ? "&" : "").Append(HttpUtility.UrlEncode(f.J())).Append('=').Append(HttpUtility.UrlEncode(f.GetFieldName()));
      SD(Encoding.UTF8.GetBytes(body.ToString()));
      Send("POST", Dg());
    }

    public virtual void ResetState() { P(0); K(2); }
    /// <summary>Receives a line of the connection's log (the engines keep it as their result text).</summary>
    public virtual void AddFlags(string line, bool[] endOfLine) {}
    /// <summary>Receives one name/value of a reply (the engines store it with its name).</summary>
    public virtual void Notify(string name, string value, string charset, string type, string extra, bool replace) {}
    /// <summary>Config goes to the engine's settings (ProcessSetting).</summary>
    public override string m(string configuration) { return ProcessSetting(new FieldRequest(configuration)); }

    // Text comparisons (0 when equal, as the engines test them).
    public int o(string a, string b) { return string.CompareOrdinal(a ?? "", b ?? ""); }
    public int R(string a, string b) { return string.Compare(a ?? "", b ?? "", StringComparison.OrdinalIgnoreCase); }
    public int G(string a, string b, int count) { return string.CompareOrdinal(a ?? "", 0, b ?? "", 0, count); }
    /// <summary>The status code of an HTTP status line ("HTTP/1.1 404 Not Found" gives "404").</summary>
    public string SA(string statusLine) { string[] parts = (statusLine ?? "").Split(' '); return parts.Length > 1 ? parts[1] : ""; }
  }

  /// <summary>The form fields of a request: P(index) removes one.</summary>
  internal sealed class FormFieldList : List<FormDataPart> {
    public void P(int index) { RemoveAt(index); }
  }
}
