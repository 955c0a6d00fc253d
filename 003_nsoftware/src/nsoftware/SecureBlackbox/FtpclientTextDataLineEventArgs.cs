/*
 * Event data handing handlers a single read-only text line, set within the assembly.
 */
using System;

namespace nsoftware.SecureBlackbox
{
  public class FtpclientTextDataLineEventArgs : EventArgs
  {
    internal String Charset = null;
    internal String _TextLine = null;
    public String TextLine
    {
      get { return _TextLine; }
    }
  }
}
