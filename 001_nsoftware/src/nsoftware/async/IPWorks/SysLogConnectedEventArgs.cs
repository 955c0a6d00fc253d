/*
 * Carries the details of a SysLog connection that has been made, with the cancellation token
 * passed to the base class. Its internal fields can be set only within the assembly and are
 * exposed through read-only properties.
 */
using System.ComponentModel;
using System.Threading;

namespace nsoftware.@async.IPWorks {
  public class SysLogConnectedEventArgs : AsyncEventArgs {
		internal string Charset;
  
    internal string _RemoteAddress;
    internal int _RemotePort;
    internal int _StatusCode;
    internal string _Description;



		public SysLogConnectedEventArgs(CancellationToken cancellationToken) : base(cancellationToken){}

    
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
