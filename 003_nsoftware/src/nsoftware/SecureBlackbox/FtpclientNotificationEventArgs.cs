/*
 * Event data carrying an event identifier and its parameter as read-only strings, null until
 * assembly code fills them.
 */
using System;

namespace nsoftware.SecureBlackbox
{
  public class FtpclientNotificationEventArgs : EventArgs
  {
    internal String Charset = null;
    internal String _EventID = null;
    public String EventID
    {
      get { return _EventID; }
    }
    internal String _EventParam = null;
    public String EventParam
    {
      get { return _EventParam; }
    }
  }
}
