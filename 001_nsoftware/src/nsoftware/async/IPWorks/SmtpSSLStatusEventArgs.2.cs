/*
 * Gives event handlers one read-only message string, set by the assembly through an internal
 * field.
 */
using System;

using nsoftware.IPWorks;
using nsoftware.async.IPWorks;
using nsoftware.IPWorksInterop;

namespace nsoftware.async.IPWorks {
  public class SmtpSSLStatusEventArgs : EventArgs {
  
    public string Message {
      get { return _Message; }
    }
    internal string _Message = null;

    internal string Charset = null;
  }
}
