/*
 * Holds an error code and its description as read-only event data, set through internal fields
 * from within the assembly.
 */
namespace nsoftware.@async.IPWorks {
	using System;
	using System.ComponentModel;

	public class IpinfoErrorEventArgs : EventArgs {
		#region Properties

		public int ErrorCode {
			get { return _ErrorCode; }
		}
		public string Description {
			get { return _Description; }
		}
		#endregion
		#region Fields

		internal string Charset = null;
		internal int _ErrorCode = 0;
		internal string _Description = null;
		#endregion
	}
}
