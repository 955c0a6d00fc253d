/*
 * Carries the error code and description of a CAST error through read-only properties backed by
 * internal, assembly-settable fields.
 */
using System;
using System.ComponentModel;

namespace nsoftware.async.IPWorksEncrypt {
  public class CASTErrorEventArgs : EventArgs {
    public int ErrorCode { get { return _ErrorCode; } }

    public string Description { get { return _Description; } }

    internal string Charset = null;

    internal int _ErrorCode = 0;
    internal string _Description = null;

  public CASTErrorEventArgs() {
  }
  }
}
