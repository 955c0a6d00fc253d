/*
 * Holds the data of a chain element download event. Fields are set inside the assembly and exposed
 * read-only, except Action, which a handler can overwrite.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierChainElementDownloadEventArgs : EventArgs {
    internal string Charset = null;
internal int _Kind = 0;
internal string _CertRDN = null;
internal string _CACertRDN = null;
internal string _Location = null;
internal int _Action = 0;


public int Kind {
  get {
    return _Kind;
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

public string Location {
  get {
    return _Location;
  }
}

public int Action {
  get {
    return _Action;
  }
  // Action starts at 0 unless something writes it.
  set {
    _Action = value;
  }
}


  }
}
