/*
 * Event data handed to an async handler when a connect completes, carrying the status code and
 * description in internal fields that handlers read through getter-only properties.
 */
using System.ComponentModel;
using System.Threading;
using Common;

namespace nsoftware.@async.IPWorks {

	public class WSClientConnectedEventArgs : AsyncEventArgs {

		internal string Charset;

		// constructor 
		public WSClientConnectedEventArgs(CancellationToken cancellationToken): base(cancellationToken) {
		}

		// property accessors

		internal int _StatusCode; 
		public int StatusCode
		{
			get { return _StatusCode; }
		}

		internal string _Description; 
		public string Description
		{
			get { return _Description; }
		}


	}

}
