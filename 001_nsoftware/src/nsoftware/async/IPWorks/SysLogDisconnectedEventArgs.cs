/*
 * Carries the details of a closed SysLog connection: the remote endpoint, a status code and its
 * description. The internal fields are writable only inside the assembly, and the properties
 * expose them read-only.
 */
using System.ComponentModel;
using System.Threading;

namespace nsoftware.@async.IPWorks {
  public class SysLogDisconnectedEventArgs : AsyncEventArgs {
		internal string Charset;
  
    internal string _RemoteAddress;
    internal int _RemotePort;
    internal int _StatusCode;
    internal string _Description;



		public SysLogDisconnectedEventArgs(CancellationToken cancellationToken) : base(cancellationToken){}

    
    public string RemoteAddress {
      get { return _RemoteAddress; }
    }

    public int RemotePort {
      get { return _RemotePort; }
    }

    public int StatusCode {
      get { return _StatusCode; }
    }

    public string Description {
      get { return _Description; }
    }

  }
}
