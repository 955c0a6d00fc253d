/*
 * Read-only event data with a certificate and its CA certificate, both null until set within the
 * assembly.
 */
using System;

namespace nsoftware.SecureBlackbox {

public class CertificatevalidatorBeforeCertificateValidationEventArgs : EventArgs {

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
