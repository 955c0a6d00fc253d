/*
 * Event data with host, version and cipher suite strings, a connection id byte array, and a
 * writable Abort flag for handlers.
 */
using System;

namespace nsoftware.SecureBlackbox
{
  public class FtpclientTLSEstablishedEventArgs : EventArgs
  {
    internal String Charset = null;
    internal String _Host = null;
    public String Host
    {
      get { return _Host; }
    }
    internal String _Version = null;
    public String Version
    {
      get { return _Version; }
    }
    internal String _Ciphersuite = null;
    public String Ciphersuite
    {
      get { return _Ciphersuite; }
    }
    /// <summary>
    /// The getter hands out the stored array itself, not a copy.
    /// </summary>
    internal byte[] _ConnectionId = null;
    public byte[] ConnectionId
    {
      get { return _ConnectionId; }
    }
    internal bool _Abort = false;
    public bool Abort
    {
      get { return _Abort; }
      set { _Abort = value; }
    }
  }
}
