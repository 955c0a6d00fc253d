/*
 * Holds an error's code and description for event handlers. These values are read-only outside the
 * assembly.
 */
using System;

namespace nsoftware.@async.IPWorks {
	public class SnppErrorEventArgs : EventArgs {
		#region Properties
		internal string Charset = null;
		internal int _ErrorCode = 0;
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		internal string _Description = null;
		public string Description {
			get { return _Description; }
		}
		#endregion
	} // SnppErrorEventArgs


}
