/*
 * Event data describing a server certificate during SSL authentication: handlers read its encoded
 * bytes, subject, issuer and status, and may set Accept.
 */
using System;

namespace nsoftware.async.IPWorks {
  public class FilemailerSSLServerAuthenticationEventArgs : EventArgs {
    internal string Charset = null;

    internal byte[] _CertEncodedB = null;
    public byte[] CertEncodedB {
      get { return _CertEncodedB; }
    }
    /// <summary>
    /// Converts the raw certificate bytes to text on each read, using this instance's Charset.
    /// </summary>
    public string CertEncoded {
      get { return norviNor.XQG.E(_CertEncodedB, Charset); }
    }

    internal string _CertSubject = null;
    public string CertSubject {
      get { return _CertSubject; }
    }

    internal string _CertIssuer = null;
    public string CertIssuer {
      get { return _CertIssuer; }
    }

    internal string _Status = null;
    public string Status {
      get { return _Status; }
    }

    internal bool _Accept = false;
    public bool Accept {
      get { return _Accept; }
      set { _Accept = value; }
    }

  }
}
