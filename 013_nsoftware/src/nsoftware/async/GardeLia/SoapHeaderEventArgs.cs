/*
 * Event data for one header as a field name and value pair, both read-only to handlers and null
 * until set.
 */
namespace nsoftware.@async.GardeLia {
	using System;
	public class SoapHeaderEventArgs : EventArgs {
		internal string Charset = null;
		public string Field {
			get {
				return _Field;
			}
		}
		internal string _Field = null;

		public string Value {
			get {
				return _Value;
			}
		}
		internal string _Value = null;    
		public SoapHeaderEventArgs() {}
	}
}
