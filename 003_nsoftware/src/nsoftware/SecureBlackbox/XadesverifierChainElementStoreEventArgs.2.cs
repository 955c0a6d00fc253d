/*
 * Carries a chain element's kind and body bytes to a handler. URI is the one writable property, so
 * a handler can supply it.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierChainElementStoreEventArgs : EventArgs {
    internal string Charset = null;
internal int _Kind = 0;
internal byte[] _Body = null;
internal string _URI = null;


public int Kind {
  get {
    return _Kind;
  }
}

public byte[] Body {
  get {
    return _Body;
  }
}

public string URI {
  get {
    return _URI;
  }
  set {
    _URI = value;
  }
}


  }
}
