/*
 * Carries only the host name of a TLS shutdown, read-only to handlers.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierTLSShutdownEventArgs : EventArgs {
    internal string Charset = null;
internal string _Host = null;


public string Host {
  get {
    return _Host;
  }
}


  }
}
