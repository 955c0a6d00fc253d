/*
 * Event data for a redirect that exposes the target location and lets the handler write back its
 * decision.
 */
using System.Threading;
using Common;

namespace nsoftware.@async.IPWorks {

	public class WSClientRedirectEventArgs : AsyncEventArgs {

		internal string Charset;

		// constructor 
		public WSClientRedirectEventArgs(CancellationToken cancellationToken): base(cancellationToken) {
		}

		// property accessors

		internal string _Location; 
		public string Location
		{
			get { return _Location; }
		}

		/// <summary>
		/// The only settable member here, so a handler's choice is stored in this object for code
		/// holding the same instance to read.
		/// </summary>
		internal bool _Accept; 
		public bool Accept
		{
			get { return _Accept; }
			set { _Accept = value; }
		}


	}

}
