/*
 * Gives a handler the index and URI of a reference to resolve. Neither property can be written
 * through this class.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierResolveReferenceEventArgs : EventArgs {
    internal string Charset = null;
internal int _ReferenceIndex = 0;
internal string _URI = null;


public int ReferenceIndex {
  get {
    return _ReferenceIndex;
  }
}

public string URI {
  get {
    return _URI;
  }
}


  }
}
