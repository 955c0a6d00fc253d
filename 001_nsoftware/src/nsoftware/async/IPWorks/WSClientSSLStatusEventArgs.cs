/*
 * Event data for a secure-connection status message, which handlers read through one getter-only
 * property.
 */
using System.Threading;
using Common;

namespace nsoftware.@async.IPWorks {

	public class WSClientSSLStatusEventArgs : AsyncEventArgs {

		internal string Charset;

		// constructor 
		public WSClientSSLStatusEventArgs(CancellationToken cancellationToken): base(cancellationToken) {
		}

		// property accessors

		internal string _Message; 
		public string Message
		{
			get { return _Message; }
		}


	}

}
