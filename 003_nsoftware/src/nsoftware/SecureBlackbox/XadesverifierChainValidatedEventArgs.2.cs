/*
 * Reports the result of validating a chain, by index and subject name. Every property is
 * read-only, so handlers can only inspect the integer result and detail codes.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierChainValidatedEventArgs : EventArgs {
    internal string Charset = null;
internal int _Index = 0;
internal string _SubjectRDN = null;
internal int _ValidationResult = 0;
internal int _ValidationDetails = 0;


public int Index {
  get {
    return _Index;
  }
}

public string SubjectRDN {
  get {
    return _SubjectRDN;
  }
}

public int ValidationResult {
  get {
    return _ValidationResult;
  }
}

public int ValidationDetails {
  get {
    return _ValidationDetails;
  }
}


  }
}
