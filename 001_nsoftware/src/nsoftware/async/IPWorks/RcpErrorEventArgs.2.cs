/*
 * Error event data: an error code and description, readable publicly but settable only through
 * internal fields in the same assembly.
 */
using System;
namespace nsoftware.async.IPWorks {
	public class RcpErrorEventArgs : System.EventArgs {
		#region " Properties "
		internal string Charset = null;
		public int ErrorCode {
			get {
				return _ErrorCode;
			}
		}
		internal int _ErrorCode = 0;

		public string Description {
			get {
				return _Description;
			}
		}
		internal string _Description = null;

		#endregion

		// Constructor
		public RcpErrorEventArgs() {
		}
	}
}
