/*
 * Event data carrying a read-only error code and description, filled in through internal fields.
 */
using System;
namespace nsoftware.ZenviRio {
  public class CheckErrorEventArgs : EventArgs {
    internal string Charset = null;

    public int ErrorCode { get { return _ErrorCode; } }
    internal int _ErrorCode = (int)0;

    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
}
