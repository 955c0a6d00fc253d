/*
 * Event data for one header, giving an async handler the field name and its value as getter-only
 * strings.
 */
using System.Threading;
using Common;

namespace nsoftware.@async.IPWorks {

	public class WSClientHeaderEventArgs : AsyncEventArgs {

		internal string Charset;

		// constructor 
		public WSClientHeaderEventArgs(CancellationToken cancellationToken): base(cancellationToken) {
		}

		// property accessors

		internal string _Field; 
		public string Field
		{
			get { return _Field; }
		}

		internal string _Value; 
		public string Value
		{
			get { return _Value; }
		}


	}

}
