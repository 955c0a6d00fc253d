/*
 * Event data for an error, giving an async handler the error code and its description through
 * getter-only properties backed by internal fields.
 */
using System.ComponentModel;
using System.Threading;
using Common;

namespace nsoftware.@async.IPWorks {

	public class WSClientErrorEventArgs : AsyncEventArgs {

		internal string Charset;

		// constructor 
		public WSClientErrorEventArgs(CancellationToken cancellationToken): base(cancellationToken) {
		}

		// property accessors

		internal int _ErrorCode; 
		public int ErrorCode
		{
			get { return _ErrorCode; }
		}

		internal string _Description; 
		public string Description
		{
			get { return _Description; }
		}


	}

}
