using System;

namespace nsoftware.SecureBlackbox {

/// <summary>
/// Read-only error event data: an integer code defaulting to zero and a description string
/// defaulting to null.
/// </summary>
public class CertificatevalidatorErrorEventArgs : EventArgs {

  public int ErrorCode {
    get { return _ErrorCode; }
  }
  internal int _ErrorCode = 0;

  public string Description {
    get { return _Description; }
  }
  internal string _Description = null;

  internal String Charset = null;

}

}
