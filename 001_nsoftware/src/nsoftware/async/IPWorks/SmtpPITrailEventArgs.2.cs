/*
 * Passes a message and an integer direction to event handlers as read-only values set through
 * internal fields.
 */
using System;

using nsoftware.IPWorks;
using nsoftware.async.IPWorks;
using nsoftware.IPWorksInterop;

namespace nsoftware.async.IPWorks {
  public class SmtpPITrailEventArgs : EventArgs {
  
    public int Direction {
      get { return _Direction; }
    }
    internal int _Direction = 0;

    public string Message {
      get { return _Message; }
    }
    internal string _Message = null;

    internal string Charset = null;
  }
}
