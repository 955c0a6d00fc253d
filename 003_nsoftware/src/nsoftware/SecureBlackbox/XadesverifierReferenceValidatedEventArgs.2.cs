/*
 * Reports one validated reference: its index, ID, URI and type, and whether its digest matched.
 * All properties are read-only, and DigestValid stays false until code in the assembly sets it.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierReferenceValidatedEventArgs : EventArgs {
    internal string Charset = null;
internal int _ReferenceIndex = 0;
internal string _ID = null;
internal string _URI = null;
internal string _RefType = null;
internal bool _DigestValid = false;


public int ReferenceIndex {
  get {
    return _ReferenceIndex;
  }
}

public string ID {
  get {
    return _ID;
  }
}

public string URI {
  get {
    return _URI;
  }
}

public string RefType {
  get {
    return _RefType;
  }
}

public bool DigestValid {
  get {
    return _DigestValid;
  }
}


  }
}
