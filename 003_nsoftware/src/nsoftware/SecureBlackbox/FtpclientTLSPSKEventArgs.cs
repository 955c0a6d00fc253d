/*
 * Event data giving handlers a host name and a hint string, both read-only.
 */
using System;

namespace nsoftware.SecureBlackbox
{
  public class FtpclientTLSPSKEventArgs : EventArgs
  {
    internal String Charset = null;
    internal String _Host = null;
    public String Host
    {
      get { return _Host; }
    }
    internal String _Hint = null;
    public String Hint
    {
      get { return _Hint; }
    }
  }
}
