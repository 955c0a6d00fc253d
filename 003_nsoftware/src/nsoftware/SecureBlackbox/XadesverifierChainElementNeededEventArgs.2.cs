/*
 * Carries a kind and the certificate and CA names for a chain element needed event. All three
 * values are read-only and are filled through internal fields.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierChainElementNeededEventArgs : EventArgs {
    internal string Charset = null;
internal int _Kind = 0;
internal string _CertRDN = null;
internal string _CACertRDN = null;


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


  }
}
