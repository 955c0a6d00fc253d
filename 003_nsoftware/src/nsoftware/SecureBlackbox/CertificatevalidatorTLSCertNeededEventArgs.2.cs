/*
 * Read-only event data with a host name and a string of CA names, set within the assembly.
 */
using System;

namespace nsoftware.SecureBlackbox {

public class CertificatevalidatorTLSCertNeededEventArgs : EventArgs {

  public string Host {
    get { return _Host; }
  }
  internal string _Host = null;

  public string CANames {
    get { return _CANames; }
  }
  internal string _CANames = null;

  internal String Charset = null;

}

}
