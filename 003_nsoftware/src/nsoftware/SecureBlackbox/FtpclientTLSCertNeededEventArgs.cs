/*
 * Event data naming a host and a CANames string, both read-only and null until set within the
 * assembly.
 */
using System;

namespace nsoftware.SecureBlackbox
{
  public class FtpclientTLSCertNeededEventArgs : EventArgs
  {
    internal String Charset = null;
    internal String _Host = null;
    public String Host
    {
      get { return _Host; }
    }
    internal String _CANames = null;
    public String CANames
    {
      get { return _CANames; }
    }
  }
}
