/*
 * Event data for a warning: read-only numeric code and description, zero and null by default.
 */
using System;
namespace nsoftware.ZenviRio {
  public class CheckWarningEventArgs : EventArgs {
    internal string Charset = null;

    public int Code { get { return _Code; } }
    internal int _Code = (int)0;

    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
}
