/*
 * Carries an error's numeric code and description as read-only properties that are set through
 * internal fields.
 */
namespace nsoftware.@async.IPWorksEncrypt {
using System;

public class EzCryptErrorEventArgs : EventArgs {
  public int ErrorCode {
    get { return _ErrorCode; }
  }

  public String Description {
    get { return _Description; }
  }

  internal String Charset = null;
  internal int _ErrorCode = 0;
  internal String _Description = null;
}
}
