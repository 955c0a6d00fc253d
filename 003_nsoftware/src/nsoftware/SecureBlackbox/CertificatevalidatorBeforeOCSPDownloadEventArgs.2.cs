/*
 * Read-only event data holding a certificate, its CA certificate and a location string; only this
 * assembly can set the internal fields.
 */
using System;

namespace nsoftware.SecureBlackbox {

public class CertificatevalidatorBeforeOCSPDownloadEventArgs : EventArgs {

  public string Cert {
    get { return _Cert; }
  }
  internal string _Cert = null;

  public string CACert {
    get { return _CACert; }
  }
  internal string _CACert = null;

  public string Location {
    get { return _Location; }
  }
  internal string _Location = null;

  internal String Charset = null;

}

}
