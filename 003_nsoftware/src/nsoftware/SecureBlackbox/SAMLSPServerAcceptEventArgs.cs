/*
 * Passes an incoming connection's remote address and port to a handler; Accept is the only
 * writable value, and the other fields are set internally.
 */
using System;
namespace nsoftware.SecureBlackbox{
  public class SAMLSPServerAcceptEventArgs : EventArgs{
		internal string Charset;
    internal string _RemoteAddress;
    internal int _RemotePort;
    internal bool _Accept;

    public string RemoteAddress{
      get { return _RemoteAddress; }
    }

    public int RemotePort{
      get { return _RemotePort; }
    }

    public bool Accept{
      get { return _Accept; }
      set { _Accept = value; }
    }
  }
}
