/*
 * Read-only event data carrying a single host string.
 */
using System;

namespace nsoftware.SecureBlackbox {

public class CertificatevalidatorTLSShutdownEventArgs : EventArgs {

  public string Host {
    get { return _Host; }
  }
  internal string _Host = null;

  internal String Charset = null;

}

}
