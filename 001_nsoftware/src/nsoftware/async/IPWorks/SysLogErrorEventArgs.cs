/*
 * Reports an error code with its description. Both are internal fields set within the assembly and
 * read through get-only properties, and the token goes to the base class.
 */
using System.ComponentModel;
using System.Threading;

namespace nsoftware.@async.IPWorks {
  public class SysLogErrorEventArgs : AsyncEventArgs {
		internal string Charset;
  
    internal int _ErrorCode;
    internal string _Description;



		public SysLogErrorEventArgs(CancellationToken cancellationToken) : base(cancellationToken){}

    
    public int ErrorCode {
      get { return _ErrorCode; }
    }

    public string Description {
      get { return _Description; }
    }

  }
}
