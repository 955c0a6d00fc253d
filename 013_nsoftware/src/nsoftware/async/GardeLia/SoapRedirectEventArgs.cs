/*
 * Event data for a redirect to Location; Accept is the only writable member, so a handler can
 * change it from its default of false.
 */
namespace nsoftware.@async.GardeLia {
	using System;
	public class SoapRedirectEventArgs : EventArgs {
		internal string Charset = null;
		public string Location {
			get {
				return _Location;
			}
		}
		internal string _Location = null;

		public bool Accept {
			get {
				return _Accept;
			}
			set {
				_Accept = value;
			}
		}
		internal bool _Accept = false;    
		public SoapRedirectEventArgs() {}
	}
}
