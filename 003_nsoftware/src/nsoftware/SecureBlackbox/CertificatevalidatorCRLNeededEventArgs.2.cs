using System;

namespace nsoftware.SecureBlackbox {

/// <summary>
/// Read-only event data with a certificate and its CA certificate, null until set within the
/// assembly.
/// </summary>
public class CertificatevalidatorCRLNeededEventArgs : EventArgs {

  public string Cert {
    get { return _Cert; }
  }
  internal string _Cert = null;

  public string CACert {
    get { return _CACert; }
  }
  internal string _CACert = null;

  internal String Charset = null;

}

}
