/*
 * Reports a validated signature by its index, the issuer name, serial number and subject key ID it
 * carries, and an integer validation result. Every value is read-only to the handler.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierSignatureValidatedEventArgs : EventArgs {
    internal string Charset = null;
internal int _SigIndex = 0;
internal string _IssuerRDN = null;
internal byte[] _SerialNumber = null;
internal byte[] _SubjectKeyID = null;
internal int _ValidationResult = 0;


public int SigIndex {
  get {
    return _SigIndex;
  }
}

public string IssuerRDN {
  get {
    return _IssuerRDN;
  }
}

public byte[] SerialNumber {
  get {
    return _SerialNumber;
  }
}

public byte[] SubjectKeyID {
  get {
    return _SubjectKeyID;
  }
}

public int ValidationResult {
  get {
    return _ValidationResult;
  }
}


  }
}
