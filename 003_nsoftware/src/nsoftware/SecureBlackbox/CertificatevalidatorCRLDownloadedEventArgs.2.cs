using System;

namespace nsoftware.SecureBlackbox {

/// <summary>
/// Read-only event data with a certificate, its CA certificate and a location, exposed through
/// getters over internal, assembly-set fields.
/// </summary>
public class CertificatevalidatorCRLDownloadedEventArgs : EventArgs {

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
