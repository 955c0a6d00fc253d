/*
 * Event data giving a server host name and an IP address as read-only strings, plus a writable
 * Accept flag.
 */
using System;

namespace nsoftware.SecureBlackbox
{
  public class FtpclientTLSCertValidateEventArgs : EventArgs
  {
    internal String Charset = null;
    internal String _ServerHost = null;
    public String ServerHost
    {
      get { return _ServerHost; }
    }
    internal String _ServerIP = null;
    public String ServerIP
    {
      get { return _ServerIP; }
    }
    /// <summary>
    /// Starts false, and only a handler assignment changes it.
    /// </summary>
    internal bool _Accept = false;
    public bool Accept
    {
      get { return _Accept; }
      set { _Accept = value; }
    }
  }
}
