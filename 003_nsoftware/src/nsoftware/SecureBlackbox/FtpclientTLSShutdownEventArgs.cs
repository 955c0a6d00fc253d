/*
 * Event data exposing a single read-only Host string to handlers.
 */
using System;

namespace nsoftware.SecureBlackbox
{
  public class FtpclientTLSShutdownEventArgs : EventArgs
  {
    internal String Charset = null;
    internal String _Host = null;
    public String Host
    {
      get { return _Host; }
    }
  }
}
