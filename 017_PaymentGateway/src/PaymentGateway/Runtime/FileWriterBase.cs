using System;
using System.IO;
using System.Net;

namespace PaymentGateway {
  /// <summary>A component that receives the file builder's events.</summary>
  internal interface ILicensedComponent {
    void FireStatus(string message);
    void FireError(int errorCode, string description);
  }

  /// <summary>
  /// Base of the file builder: settings through Config (HandleProperty) and the FTP upload of the built file
  /// (user Kp, password KK, host rk, port Ki, timeout rn, transfer mode KA, local file rV, remote file KJ, remote path KR).
  /// </summary>
  internal class FileWriterBase : StringHelper {
    private readonly object owner;
    private string user, password, host, localFile, remoteFile, remotePath;
    private int port, timeout, transferMode;
    private bool busy, loggedOn;
    private int sslStartMode = 3;
    private CertificateData acceptServerCert, clientCert, serverCert;
    private volatile FtpWebRequest active;

    public FileWriterBase(object owner, object context) : base(context) { this.owner = owner; rZ(); }

    public virtual void ReportStatus(int code, string message) {}
    public void FireError(int code, string message) {
      if (owner is ILicensedComponent) ((ILicensedComponent)owner).FireError(code, message);
    }

    protected void rZ() { user = password = host = localFile = remoteFile = remotePath = ""; port = 21; timeout = 60; transferMode = 0; loggedOn = false; }
    protected void Kp(string value) { user = value; }
    protected void KK(string value) { password = value; }
    protected void rk(string value) { host = value; }
    protected void Ki(int value) { port = value; }
    protected void rn(int seconds) { timeout = seconds; }
    protected void rs(bool value) { busy = value; }
    protected void KA(int mode) { transferMode = mode; }
    protected void rV(string value) { localFile = value; }
    protected void KJ(string value) { remoteFile = value; }
    protected void KR(string value) { remotePath = value; }
    protected string QG() { return remoteFile; }

    /// <summary>SSL start mode: 3 (none) is plain FTP, any other value asks for TLS on the control connection.</summary>
    public int GetSSLStartMode() { return sslStartMode; }
    public void SetSSLStartMode(int value) { sslStartMode = value; }
    public CertificateData GetSSLAcceptServerCert() { return acceptServerCert; }
    public void SetSSLAcceptServerCert(CertificateData value) { acceptServerCert = value; }
    public CertificateData GetSSLCert() { return clientCert; }
    public void SetSSLCert(CertificateData value) { clientCert = value; }
    /// <summary>The certificate the server presented on the last TLS connection.</summary>
    public CertificateData GetSSLServerCert() { return serverCert; }
    /// <summary>Transfers run synchronously, so there are no pending events to process.</summary>
    public void DoEvents() {}
    /// <summary>Aborts the transfer under way.</summary>
    public void Interrupt() { FtpWebRequest r = active; if (r != null) r.Abort(); }

    /// <summary>Logs on: the server's working directory is asked for with the credentials.</summary>
    protected void z() {
      using (FtpWebResponse r = Send(Request(WebRequestMethods.Ftp.PrintWorkingDirectory, ""))) {}
      loggedOn = true;
    }
    protected void L() { loggedOn = false; }

    /// <summary>Whether the remote file exists (its size can be read).</summary>
    protected bool QC() {
      try {
        using (FtpWebResponse r = Send(Request(WebRequestMethods.Ftp.GetFileSize, remoteFile))) return true;
      } catch (GatewayException e) {
        if (e.T() == (int)FtpStatusCode.ActionNotTakenFileUnavailable) return false;
        throw;
      }
    }

    /// <summary>Uploads the local file under the remote name.</summary>
    protected void QB() {
      if (!loggedOn) throw new GatewayException(-1, "Not logged on.");
      FtpWebRequest request = Request(WebRequestMethods.Ftp.UploadFile, remoteFile);
      byte[] data = File.ReadAllBytes(localFile);
      try {
        active = request;
        using (Stream s = request.GetRequestStream()) s.Write(data, 0, data.Length);
      } catch (WebException e) { throw Failure(e); }
      finally { active = null; }
      using (FtpWebResponse r = Send(request)) {}
    }

    private FtpWebRequest Request(string method, string file) {
      string path = remotePath.Trim('/');
      FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + host + ":" + port + "/" + (path.Length > 0 ? path + "/" : "") + file);
      request.Method = method;
      request.Credentials = new NetworkCredential(user, password);
      request.Timeout = timeout * 1000;
      request.UseBinary = transferMode != 1;
      request.KeepAlive = false;
      request.EnableSsl = sslStartMode != 3;
      return request;
    }

    private FtpWebResponse Send(FtpWebRequest request) {
      try {
        FtpWebResponse r = (FtpWebResponse)request.GetResponse();
        if (request.EnableSsl && request.ServicePoint.Certificate != null) serverCert = new CertificateData(request.ServicePoint.Certificate.GetRawCertData());
        ReportStatus((int)r.StatusCode, r.StatusDescription);
        return r;
      } catch (WebException e) { throw Failure(e); }
    }

    private GatewayException Failure(WebException e) {
      FtpWebResponse r = e.Response as FtpWebResponse;
      if (r == null) return new GatewayException(e, -1, e.Message);
      ReportStatus((int)r.StatusCode, r.StatusDescription);
      return new GatewayException(e, (int)r.StatusCode, r.StatusDescription);
    }

    protected internal virtual string HandleProperty(FieldRequest request) { return base.m(request.Configuration); }
    public override string m(string configuration) { return HandleProperty(new FieldRequest(configuration)); }
  }
}
