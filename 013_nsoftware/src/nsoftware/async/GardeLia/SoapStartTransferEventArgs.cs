/*
 * Event data with a single read-only Direction value, assigned internally and defaulting to 0.
 */
namespace nsoftware.@async.GardeLia {
	using System;
	public class SoapStartTransferEventArgs : EventArgs {
		internal string Charset = null;
		public int Direction {
			get {
				return _Direction;
			}
		}
		internal int _Direction = 0;
		public SoapStartTransferEventArgs() {}
	}
}
