/*
 * Summarizes one message for handlers: id, subject, date, sender and flags as read-only strings,
 * plus a Size. MessageDate is kept as a raw string, so any date parsing is left to the handler.
 */
using System;

namespace nsoftware.@async.GardeLia {
  public class ImapMessageInfoEventArgs : EventArgs {

  internal String Charset = null;

    public string MessageId {
      get { return _MessageId; } 
    }
    internal string _MessageId = null;

    public string Subject {
      get { return _Subject; } 
    }
    internal string _Subject = null;

    public string MessageDate {
      get { return _MessageDate; } 
    }
    internal string _MessageDate = null;

    public string From {
      get { return _From; } 
    }
    internal string _From = null;

    public string Flags {
      get { return _Flags; } 
    }
    internal string _Flags = null;

    /// <summary>
    /// A long, so sizes beyond int range still fit.
    /// </summary>
    public long Size {
      get { return _Size; } 
    }
    internal long _Size = 0;

    public ImapMessageInfoEventArgs() { }
  }
}
