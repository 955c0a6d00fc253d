/*
 * Event data for a connection status change: the connection event text, status code and
 * description sit in internal fields, and handlers read them through getter-only properties.
 */
using System.ComponentModel;
using System.Threading;
using Common;

namespace nsoftware.@async.IPWorks {

	public class WSClientConnectionStatusEventArgs : AsyncEventArgs {

		internal string Charset;

		// constructor 
		public WSClientConnectionStatusEventArgs(CancellationToken cancellationToken): base(cancellationToken) {
		}

		// property accessors

		internal string _ConnectionEvent; 
		public string ConnectionEvent
		{
			get { return _ConnectionEvent; }
		}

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
