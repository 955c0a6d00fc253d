/*
 * Carries the error code and description of a CRL manager error event; handlers can only read both
 * values.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
public class CrlmanagerErrorEventArgs : EventArgs {
  internal string Charset = null;
internal int    _ErrorCode    = 0;
public int 		ErrorCode {
  get { return _ErrorCode; }
}

internal string _Description   = null;
public string Description {
  get { return _Description; }
}

public CrlmanagerErrorEventArgs() {}
}

}
