/*
 * Presents the server certificate to handlers as raw bytes, text, subject, issuer and status. A
 * handler may set Accept, which starts false.
 */
using System;

namespace nsoftware.@async.GardeLia {
  public class ImapSSLServerAuthenticationEventArgs : EventArgs {

  internal String Charset = null;

    public byte[] CertEncodedB {
      get { return _CertEncodedB; }
    }
    internal byte[] _CertEncodedB = null;

    /// <summary>
    /// The text is recomputed from CertEncodedB with the Charset field on every read and is not
    /// cached.
    /// </summary>
    public String CertEncoded {
      get { return FtpClient.TextCodec.i(CertEncodedB, Charset); }
    }

    public string CertSubject {
      get { return _CertSubject; }
    }
    internal string _CertSubject = null;

    public string CertIssuer {
      get { return _CertIssuer; }
    }
    internal string _CertIssuer = null;

    public string Status {
      get { return _Status; }
    }
    internal string _Status = null;

    public bool Accept {
      get { return _Accept; }
      set { _Accept = value; }
    }
    internal bool _Accept = false;

    public ImapSSLServerAuthenticationEventArgs() { }
  }
}
