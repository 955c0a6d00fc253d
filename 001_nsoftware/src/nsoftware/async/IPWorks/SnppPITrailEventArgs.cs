/*
 * Holds a trail entry, made of an integer direction code and message text, exposed read-only to
 * event handlers.
 */
using System;

namespace nsoftware.@async.IPWorks {
	public class SnppPITrailEventArgs : EventArgs {
		#region Properties
		internal string Charset = null;
		internal int _Direction = 0;
		public int Direction {
			get { return _Direction; }
		}
		internal string _Message = null;
		public string Message {
			get { return _Message; }
		}
		#endregion
	} // SnppPITrailEventArgs


}
