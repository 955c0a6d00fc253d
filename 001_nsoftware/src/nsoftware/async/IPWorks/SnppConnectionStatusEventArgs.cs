/*
 * Holds a connection event's name, status code and description for handlers. The getters only read
 * internal fields, which only code in the same assembly can set.
 */
using System;

namespace nsoftware.@async.IPWorks {
	public class SnppConnectionStatusEventArgs : EventArgs {
		#region Properties
		/// <summary>
		/// Charset is stored here but has no public getter.
		/// </summary>
		internal string Charset = null;
		internal string _ConnectionEvent = null;
		public string ConnectionEvent {
			get { return _ConnectionEvent; }
		}
		internal int _StatusCode = 0;
		public int StatusCode {
			get { return _StatusCode; }
		}
		internal string _Description = null;
		public string Description {
			get { return _Description; }
		}
		#endregion
	} // SnppConnectionStatusEventArgs


}
