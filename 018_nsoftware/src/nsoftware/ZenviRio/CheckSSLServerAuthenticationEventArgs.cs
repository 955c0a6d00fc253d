/*
 * Event data describing a server certificate check: certificate bytes, subject, issuer and status
 * are read-only, while Accept is writable by handlers.
 */
using System;
using App.Transactions;
namespace nsoftware.ZenviRio {
  public class CheckSSLServerAuthenticationEventArgs : EventArgs {
    internal string Charset = null;
    public byte[] CertEncodedB { get { return _CertEncodedB; } }
    internal byte[] _CertEncodedB = null;

    /// <summary>
    /// The text form is computed on each read from the raw bytes and Charset.
    /// </summary>
    public string CertEncoded { get { return CertificateTextEncoder.G(CertEncodedB, Charset); }}

    public string CertSubject { get { return _CertSubject; } }
    internal string _CertSubject = null;

    public string CertIssuer { get { return _CertIssuer; } }
    internal string _CertIssuer = null;

    public string Status { get { return _Status; } }
    internal string _Status = null;

    public bool Accept { get { return _Accept; } set { _Accept = value; } }
    internal bool _Accept = (bool)false;
  }
}
