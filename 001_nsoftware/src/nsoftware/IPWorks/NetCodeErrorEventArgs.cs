/*
 * Carries an error code and description to error handlers; only this assembly sets them.
 */
namespace nsoftware.IPWorks {
	using System;

	public class NetCodeErrorEventArgs : EventArgs {
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode {
			get {
				return _ErrorCode;
			}
		}
		public string Description {
			get {
				return _Description;
			}
		}
	}
}
