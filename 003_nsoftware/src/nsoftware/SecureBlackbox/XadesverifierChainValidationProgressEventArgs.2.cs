/*
 * Passes chain validation progress to a handler as an event kind string plus certificate and CA
 * names.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierChainValidationProgressEventArgs : EventArgs {
    internal string Charset = null;
internal string _EventKind = null;
internal string _CertRDN = null;
internal string _CACertRDN = null;
internal int _Action = 0;


public string EventKind {
  get {
    return _EventKind;
  }
}

public string CertRDN {
  get {
    return _CertRDN;
  }
}

public string CACertRDN {
  get {
    return _CACertRDN;
  }
}

public int Action {
  get {
    return _Action;
  }
  // The only writable property. It stays 0 if nothing writes it.
  set {
    _Action = value;
  }
}


  }
}
