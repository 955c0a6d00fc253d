/*
 * Event data giving total and current counts as 64-bit values, with a Cancel flag that handlers
 * may set to true.
 */
using System;

namespace nsoftware.SecureBlackbox
{
  public class FtpclientProgressEventArgs : EventArgs
  {
    internal String Charset = null;
    internal long _Total = 0;
    public long Total
    {
      get { return _Total; }
    }
    internal long _Current = 0;
    public long Current
    {
      get { return _Current; }
    }
    internal bool _Cancel = false;
    public bool Cancel
    {
      get { return _Cancel; }
      set { _Cancel = value; }
    }
  }
}
