/*
 * Hands an error code and its description to a handler. Both are read-only and are filled through
 * internal fields.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierErrorEventArgs : EventArgs {
    internal string Charset = null;
internal int _ErrorCode = 0;
internal string _Description = null;


public int ErrorCode {
  get {
    return _ErrorCode;
  }
}

public string Description {
  get {
    return _Description;
  }
}


  }
}
