/*
 * Read-only event data carrying one certificate string, set within the assembly.
 */
using System;

namespace nsoftware.SecureBlackbox {

public class CertificatevalidatorCACertificateNeededEventArgs : EventArgs {

  public string Cert {
    get { return _Cert; }
  }
  internal string _Cert = null;

  internal String Charset = null;

}

}
