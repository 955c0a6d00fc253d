using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace PaymentGateway {
  /// <summary>
  /// Name-value-pair gateway client the request classes build on: credentials, the endpoint URL,
  /// the request fields (S) and the response fields (ey) of one HTTP POST.
  /// </summary>
  internal class IPaymentCredentials : ITimeoutSettings {
    private readonly List<KeyValuePair<string, string>> request = new List<KeyValuePair<string, string>>();
    private readonly List<KeyValuePair<string, string>> customFields = new List<KeyValuePair<string, string>>();
    private readonly Dictionary<string, string> response = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    private string url = "", user = "", password = "", signature = "";
    private volatile HttpWebRequest active;
    private FirewallSettings firewall;
    private ProxyData proxy;
    private CertificateData acceptServerCert, clientCert, serverCert;

    public IPaymentCredentials(object owner, object context) : base(context) {}

    public override void FireError(int code, string message) {}

    public void Sw(string value) { url = value; }
    public string GetUrl() { return url; }
    public void SetUrl(string value) { url = value; }
    public string GetUser() { return user; }
    public void SetUser(string value) { user = value; }
    public void SetPassword(string value) { password = value; }
    public void SetSignature(string value) { signature = value; }
    public string GetPassword() { return password; }
    public string GetSignature() { return signature; }
    public string GetAck() { return ey("ACK"); }
    // The same members under the names other callers use.
    public new string L() { return user; }
    public new string X() { return password; }
    public string B() { return signature; }
    public string i() { return GetAck(); }
    public string Dv() { return url; }
    public void ec(string value) { SetUser(value); }
    public void ee(string value) { SetPassword(value); }
    public void y(string value) { SetSignature(value); }
    public void E(string name, string value) { AddCustomField(name, value); }
    public string eg(string name) { return GetResponseVar(name); }

    /// <summary>Idle when no request is under way.</summary>
    public bool DD() { return active == null; }
    /// <summary>Requests run synchronously, so there are no pending events to process.</summary>
    public void HH() {}
    /// <summary>Aborts the request under way.</summary>
    public void rb() { HttpWebRequest r = active; if (r != null) r.Abort(); }
    public FirewallSettings Wt() { return firewall; }
    public void Kc(FirewallSettings value) { firewall = value; }
    public ProxyData DC() { return proxy; }
    public void SH(ProxyData value) { proxy = value; }
    public CertificateData tF() { return acceptServerCert; }
    public void ct(CertificateData value) { acceptServerCert = value; }
    public CertificateData rA() { return clientCert; }
    public void rM(CertificateData value) { clientCert = value; }
    /// <summary>The certificate the server presented on the last HTTPS request.</summary>
    public CertificateData tR() { return serverCert; }
    public FirewallSettings GetFirewall() { return Wt(); }
    public void SetFirewall(FirewallSettings value) { Kc(value); }
    public ProxyData GetProxy() { return DC(); }
    public void SetProxy(ProxyData value) { SH(value); }
    public CertificateData GetSSLAcceptServerCert() { return tF(); }
    public void SetSSLAcceptServerCert(CertificateData value) { ct(value); }
    public CertificateData GetSSLCert() { return rA(); }
    public void SetSSLCert(CertificateData value) { rM(value); }
    public CertificateData GetSSLServerCert() { return tR(); }
    public bool IsIdle() { return DD(); }
    public void DoEvents() { HH(); }
    public void Interrupt() { rb(); }
    public void AddCustomField(string name, string value) { customFields.Add(new KeyValuePair<string, string>(name, value)); }
    public string GetResponseVar(string name) { return ey(name); }

    protected void S(string name, string value) { request.Add(new KeyValuePair<string, string>(name, value ?? "")); }
    protected string ey(string name) { string v; return response.TryGetValue(name, out v) ? v : ""; }

    protected internal virtual int WriteParameters() {
      S("USER", user); S("PWD", password);
      if (signature.Length > 0) S("SIGNATURE", signature);
      foreach (KeyValuePair<string, string> f in customFields) S(f.Key, f.Value);
      return 0;
    }

    /// <summary>A Failure acknowledgement becomes an error with the gateway's code and message; a warning goes to the Error event.</summary>
    protected internal virtual int ReadParameters() {
      string ack = ey("ACK");
      int code; int.TryParse(ey("L_ERRORCODE0"), out code);
      if (ack.StartsWith("Failure", StringComparison.OrdinalIgnoreCase))
        throw new GatewayException(code, ey("L_LONGMESSAGE0").Length > 0 ? ey("L_LONGMESSAGE0") : ey("L_SHORTMESSAGE0"));
      if (ack.StartsWith("SuccessWithWarning", StringComparison.OrdinalIgnoreCase))
        FireError(code, ey("L_LONGMESSAGE0"));
      return 0;
    }

    public virtual void Reset() { request.Clear(); response.Clear(); customFields.Clear(); }

    protected internal virtual string ProcessField(FieldRequest request) { return base.m(request.Configuration); }
    public override string m(string configuration) { return ProcessField(new FieldRequest(configuration)); }

    /// <summary>Posts METHOD and the request fields to the URL and reads the reply fields.</summary>
    protected void eW(string method) {
      request.Clear(); response.Clear();
      S("METHOD", method);
      WriteParameters();
      var body = new StringBuilder();
      foreach (KeyValuePair<string, string> f in request)
        body.Append(body.Length > 0 ? "&" : "").Append(HttpUtility.UrlEncode(f.Key)).Append('=').Append(HttpUtility.UrlEncode(f.Value));
      string reply;
      try {
        HttpWebRequest http = (HttpWebRequest)WebRequest.Create(url);
        http.Method = "POST";
        http.ContentType = "application/x-www-form-urlencoded";
        http.Timeout = J() * 1000;
        byte[] data = Encoding.UTF8.GetBytes(body.ToString());
        active = http;
        using (Stream s = http.GetRequestStream()) s.Write(data, 0, data.Length);
        using (WebResponse r = http.GetResponse())
        using (StreamReader reader = new StreamReader(r.GetResponseStream())) reply = reader.ReadToEnd();
        if (http.ServicePoint.Certificate != null) serverCert = new CertificateData(http.ServicePoint.Certificate.GetRawCertData());
      } catch (WebException ex) {
        throw new GatewayException(ex, 151, "HTTP request failed: " + ex.Message);
      } finally {
        active = null;
      }
      foreach (string pair in reply.Split('&')) {
        int eq = pair.IndexOf('=');
        if (eq > 0) response[HttpUtility.UrlDecode(pair.Substring(0, eq))] = HttpUtility.UrlDecode(pair.Substring(eq + 1));
      }
      ReadParameters();
    }
  }
}
