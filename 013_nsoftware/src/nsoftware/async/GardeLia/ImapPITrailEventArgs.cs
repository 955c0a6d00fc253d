/*
 * Carries a Message string and an int Direction for the PITrail event. Both are read-only and
 * default to null and 0.
 */
using System;

namespace nsoftware.@async.GardeLia {
  public class ImapPITrailEventArgs : EventArgs {

  internal String Charset = null;

    public int Direction {
      get { return _Direction; } 
    }
    internal int _Direction = 0;

    public string Message {
      get { return _Message; } 
    }
    internal string _Message = null;

    public ImapPITrailEventArgs() { }

  }
}
