/*
 * Event data that carries an error code and its description; both fields are internal, so only
 * this assembly can set them.
 */
using System;
using nsoftware.core;
using nsoftware.core.j2cs;
namespace nsoftware.IPWorks
{
  public class SnmpErrorEventArgs : EventArgs
  {
    internal int _ErrorCode;
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    internal string _Description;
    public string Description {
      get { return _Description; }
    }
  }
}
