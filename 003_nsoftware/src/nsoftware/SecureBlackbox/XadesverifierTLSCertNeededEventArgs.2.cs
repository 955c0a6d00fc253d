/*
 * Gives a handler the host and the CA names string for a TLS certificate request. Both values are
 * read-only.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierTLSCertNeededEventArgs : EventArgs {
    internal string Charset = null;
internal string _Host = null;
internal string _CANames = null;


public string Host {
  get {
    return _Host;
  }
}

public string CANames {
  get {
    return _CANames;
  }
}


  }
}
