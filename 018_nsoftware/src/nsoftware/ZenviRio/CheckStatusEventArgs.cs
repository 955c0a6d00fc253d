/*
 * Event data with one read-only message string, null by default.
 */
using System;
namespace nsoftware.ZenviRio {
  public class CheckStatusEventArgs : EventArgs {
    internal string Charset = null;

    public string Message { get { return _Message; } }
    internal string _Message = null;
  }
}
