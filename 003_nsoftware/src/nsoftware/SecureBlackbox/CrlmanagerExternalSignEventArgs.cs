using System;

namespace nsoftware.SecureBlackbox {
/// <summary>
/// Event data for an external signing request from the CRL manager. Handlers can only read the
/// operation id, hash algorithm, parameters and data, and they write their result into SignedData.
/// </summary>
public class CrlmanagerExternalSignEventArgs : EventArgs {
  internal string Charset = null;
internal string    _OperationId    = null;
public string OperationId {
  get { return _OperationId; }
}

internal string _HashAlgorithm    = null;
public string HashAlgorithm {
  get { return _HashAlgorithm; }
}

internal string _Pars    = null;
public string Pars {
  get { return _Pars; }
}

internal string _Data    = null;
public string Data {
  get { return _Data; }
}

internal string _SignedData    = null;
/// <summary>
/// SignedData is the only settable property, so it is the one value a handler can pass back.
/// </summary>
public string SignedData {
  get { return _SignedData; }
  set { _SignedData = value; }
}

public CrlmanagerExternalSignEventArgs() {}
}

}
