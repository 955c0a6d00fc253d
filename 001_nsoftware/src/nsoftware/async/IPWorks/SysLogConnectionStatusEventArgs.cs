/*
 * Holds one connection status change for a SysLog component: the event name, a status code and its
 * description. Each is set through an internal field and read back through a get-only property.
 */
using System.ComponentModel;
using System.Threading;

namespace nsoftware.@async.IPWorks {
  public class SysLogConnectionStatusEventArgs : AsyncEventArgs {
		internal string Charset;
  
    internal string _ConnectionEvent;
    internal int _StatusCode;
    internal string _Description;



		public SysLogConnectionStatusEventArgs(CancellationToken cancellationToken) : base(cancellationToken){}

    
    public string ConnectionEvent {
      get { return _ConnectionEvent; }
    }

    public int StatusCode {
      get { return _StatusCode; }
    }

    public string Description {
      get { return _Description; }
    }

  }
}
