/*
 * Carries a TLS status message for a SysLog connection, together with the remote address and port.
 * All three can be read only from outside the assembly, and the token goes to the base class.
 */
using System.Threading;

namespace nsoftware.@async.IPWorks {
  public class SysLogSSLStatusEventArgs : AsyncEventArgs {
		internal string Charset;
  
    internal string _RemoteAddress;
    internal int _RemotePort;
    internal string _Message;



		public SysLogSSLStatusEventArgs(CancellationToken cancellationToken) : base(cancellationToken){}

    
    public string RemoteAddress {
      get { return _RemoteAddress; }
    }

    public int RemotePort {
      get { return _RemotePort; }
    }

    public string Message {
      get { return _Message; }
    }

  }
}
