/*
 * Read-only event data with a certificate and a location string, each null unless the assembly
 * sets it.
 */
using System;

namespace nsoftware.SecureBlackbox {

public class CertificatevalidatorCACertificateDownloadedEventArgs : EventArgs {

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
