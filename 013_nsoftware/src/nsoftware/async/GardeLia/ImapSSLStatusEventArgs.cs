/*
 * Carries one SSL status Message to handlers; it is read-only and null until this assembly sets
 * it.
 */
using System;

namespace nsoftware.@async.GardeLia {
  public class ImapSSLStatusEventArgs : EventArgs {

  internal String Charset = null;

    public string Message {
      get { return _Message; } 
    }
    internal string _Message = null;

    public ImapSSLStatusEventArgs() { }
  }
}
