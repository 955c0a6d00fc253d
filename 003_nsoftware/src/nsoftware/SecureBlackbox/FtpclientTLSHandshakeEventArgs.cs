/*
 * Event data naming a host, with an Abort flag that handlers may set; the flag starts false.
 */
using System;

namespace nsoftware.SecureBlackbox
{
  public class FtpclientTLSHandshakeEventArgs : EventArgs
  {
    internal String Charset = null;
    internal String _Host = null;
    public String Host
    {
      get { return _Host; }
    }
    internal bool _Abort = false;
    public bool Abort
    {
      get { return _Abort; }
      set { _Abort = value; }
    }
  }
}
