/*
 * Holds one SSL status message, read-only to handlers. Charset is stored but not exposed.
 */
using System;

namespace nsoftware.@async.IPWorks {
	public class SnppSSLStatusEventArgs : EventArgs {
		#region Properties
		internal string Charset = null;
		internal string _Message = null;
		public string Message {
			get { return _Message; }
		}
		#endregion
	} // SnppSSLStatusEventArgs


}
