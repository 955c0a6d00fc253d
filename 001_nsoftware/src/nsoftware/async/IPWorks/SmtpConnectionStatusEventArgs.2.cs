/*
 * Carries a connection status report to event handlers; code inside the assembly fills the
 * internal fields, and handlers can only read them through getters.
 */
using System;
using System.ComponentModel;

using nsoftware.IPWorks;
using nsoftware.async.IPWorks;
using nsoftware.IPWorksInterop;

namespace nsoftware.async.IPWorks {
  public class SmtpConnectionStatusEventArgs : EventArgs {
  
    public string ConnectionEvent {
      get { return _ConnectionEvent; }
    }
    internal string _ConnectionEvent = null;

    public int StatusCode {
      get { return _StatusCode; }
    }
    internal int _StatusCode = 0;

    public string Description {
      get { return _Description; }
    }
    internal string _Description = null;

    /// <summary>
    /// No public getter exposes this value.
    /// </summary>
    internal string Charset = null;
  }
}
