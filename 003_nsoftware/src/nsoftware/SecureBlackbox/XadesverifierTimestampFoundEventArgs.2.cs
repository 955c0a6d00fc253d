/*
 * Describes a found timestamp by index and by the issuer name, serial number and subject key ID it
 * carries, plus whether that certificate was found. ValidateTimestamp and ValidateChain are the
 * writable flags.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierTimestampFoundEventArgs : EventArgs {
    internal string Charset = null;
internal int _Index = 0;
internal string _IssuerRDN = null;
internal byte[] _SerialNumber = null;
internal byte[] _SubjectKeyID = null;
internal bool _CertFound = false;
internal bool _ValidateTimestamp = false;
internal bool _ValidateChain = false;


public int Index {
  get {
    return _Index;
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

public bool CertFound {
  get {
    return _CertFound;
  }
}

public bool ValidateTimestamp {
  get {
    return _ValidateTimestamp;
  }
  // Both flags default to false unless code in the assembly sets them.
  set {
    _ValidateTimestamp = value;
  }
}

public bool ValidateChain {
  get {
    return _ValidateChain;
  }
  set {
    _ValidateChain = value;
  }
}


  }
}
