/*
 * Event data exposing a single read-only text line to handlers, plus an internal Charset string.
 */
using System;

namespace nsoftware.SecureBlackbox
{
  public class FtpclientControlSendEventArgs : EventArgs
  {
    internal String Charset = null;
    internal String _TextLine = null;
    public String TextLine
    {
      get { return _TextLine; }
    }
  }
}
