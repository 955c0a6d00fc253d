/*
 * Reports a validated timestamp: its index, the issuer name, serial number and subject key ID it
 * carries, and the time as a string. It also has three integer codes for the timestamp result and
 * for the chain result and details. Every property is read-only, so handlers can only inspect
 * these values.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierTimestampValidatedEventArgs : EventArgs {
    internal string Charset = null;
internal int _Index = 0;
internal string _IssuerRDN = null;
internal byte[] _SerialNumber = null;
internal byte[] _SubjectKeyID = null;
internal string _Time = null;
internal int _ValidationResult = 0;
internal int _ChainValidationResult = 0;
internal int _ChainValidationDetails = 0;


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

public string Time {
  get {
    return _Time;
  }
}

public int ValidationResult {
  get {
    return _ValidationResult;
  }
}

public int ChainValidationResult {
  get {
    return _ChainValidationResult;
  }
}

public int ChainValidationDetails {
  get {
    return _ChainValidationDetails;
  }
}


  }
}
