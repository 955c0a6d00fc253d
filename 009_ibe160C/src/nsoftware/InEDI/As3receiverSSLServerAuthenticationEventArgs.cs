/*
 * Event data for checking a server certificate: the encoded certificate bytes, subject, issuer and
 * status are read-only, while Accept is the one value a handler can set.
 */
namespace nsoftware.InEDI {
  using System;

  public class As3receiverSSLServerAuthenticationEventArgs : System.EventArgs {
    internal string Charset = null;

    public byte[] CertEncodedB {get {return _CertEncodedB;}}
    public string CertEncoded {get {return ibe160C.Kb.U(CertEncodedB, Charset);}}
    internal byte[] _CertEncodedB = null;

    public string CertSubject {get {return _CertSubject;}}
    internal string _CertSubject = null;

    public string CertIssuer {get {return _CertIssuer;}}
    internal string _CertIssuer = null;

    public string Status {get {return _Status;}}
    internal string _Status = null;

    /// <summary>
    /// Defaults to false unless a handler sets it; it is the only property here with a setter.
    /// </summary>
    public bool Accept {get {return _Accept;} set {_Accept = value;}}
    internal bool _Accept = false;

  }
}
