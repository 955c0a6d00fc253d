/*
 * Read-only event data naming a certificate and a location string; the fields are filled inside
 * the assembly.
 */
using System;

namespace nsoftware.SecureBlackbox {

public class CertificatevalidatorBeforeCACertificateDownloadEventArgs : EventArgs {

  public string Cert {
    get { return _Cert; }
  }
  internal string _Cert = null;

  public string Location {
    get { return _Location; }
  }
  internal string _Location = null;

  internal String Charset = null;

}

}
