/*
 * Carries the server host and IP for TLS certificate validation. The handler answers by setting
 * Accept.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierTLSCertValidateEventArgs : EventArgs {
    internal string Charset = null;
internal string _ServerHost = null;
internal string _ServerIP = null;
internal bool _Accept = false;


public string ServerHost {
  get {
    return _ServerHost;
  }
}

public string ServerIP {
  get {
    return _ServerIP;
  }
}

public bool Accept {
  get {
    return _Accept;
  }
  // Accept starts as false, so leaving it unset keeps false.
  set {
    _Accept = value;
  }
}


  }
}
