/*
 * Event data for one cookie sent by the server, giving an async handler its name, value, expiry,
 * domain, path and secure flag, all read-only.
 */
using System.Threading;
using Common;

namespace nsoftware.@async.IPWorks {

	public class WSClientSetCookieEventArgs : AsyncEventArgs {

		internal string Charset;

		// constructor 
		public WSClientSetCookieEventArgs(CancellationToken cancellationToken): base(cancellationToken) {
		}

		// property accessors

		internal string _Name; 
		public string Name
		{
			get { return _Name; }
		}

		internal string _Value; 
		public string Value
		{
			get { return _Value; }
		}

		/// <summary>
		/// Kept as a string, so no date parsing happens here.
		/// </summary>
		internal string _Expires; 
		public string Expires
		{
			get { return _Expires; }
		}

		internal string _Domain; 
		public string Domain
		{
			get { return _Domain; }
		}

		internal string _Path; 
		public string Path
		{
			get { return _Path; }
		}

		internal bool _Secure; 
		public bool Secure
		{
			get { return _Secure; }
		}


	}

}
