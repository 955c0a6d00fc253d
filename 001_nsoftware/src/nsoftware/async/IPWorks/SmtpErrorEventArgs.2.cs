/*
 * Hands an error code and description to event handlers through read-only properties whose
 * internal fields the assembly sets.
 */
using System;
using System.ComponentModel;

using nsoftware.IPWorks;
using nsoftware.async.IPWorks;
using nsoftware.IPWorksInterop;

namespace nsoftware.async.IPWorks {
  public class SmtpErrorEventArgs : EventArgs {
  
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    /// <summary>
    /// Reads as 0 if never set.
    /// </summary>
    internal int _ErrorCode = 0;

    public string Description {
      get { return _Description; }
    }
    internal string _Description = null;

    internal string Charset = null;
  }
}
