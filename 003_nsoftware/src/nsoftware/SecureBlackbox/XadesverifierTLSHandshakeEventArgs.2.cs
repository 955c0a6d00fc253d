/*
 * Gives a handler the host of a TLS handshake. The handler may set Abort, which starts as false.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierTLSHandshakeEventArgs : EventArgs {
    internal string Charset = null;
internal string _Host = null;
internal bool _Abort = false;


public string Host {
  get {
    return _Host;
  }
}

public bool Abort {
  get {
    return _Abort;
  }
  set {
    _Abort = value;
  }
}


  }
}
