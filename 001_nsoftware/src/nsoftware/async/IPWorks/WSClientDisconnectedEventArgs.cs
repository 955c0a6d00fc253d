/*
 * Event data for a disconnect, passing the status code and description to an async handler through
 * getter-only properties backed by internal fields.
 */
using System.ComponentModel;
using System.Threading;
using Common;

namespace nsoftware.@async.IPWorks {

	public class WSClientDisconnectedEventArgs : AsyncEventArgs {

		internal string Charset;

		// constructor 
		public WSClientDisconnectedEventArgs(CancellationToken cancellationToken): base(cancellationToken) {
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
