/*
 * Event data holding an error code and a description, assigned through internal fields and read by
 * handlers through getters.
 */
namespace nsoftware.@async.GardeLia {
	using System;
	using System.ComponentModel;
	public class SoapErrorEventArgs : EventArgs {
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
		public SoapErrorEventArgs() {}
	}
}
