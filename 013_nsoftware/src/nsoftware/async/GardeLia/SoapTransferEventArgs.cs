/*
 * Progress data for a transfer: direction, a byte count and a percent-done value, all assigned
 * internally and all starting at zero.
 */
namespace nsoftware.@async.GardeLia {
	using System;
	public class SoapTransferEventArgs : EventArgs {
		internal string Charset = null;
		public int Direction {
			get {
				return _Direction;
			}
		}
		internal int _Direction = 0;

		/// <summary>
		/// The byte count is a long, so it can hold values beyond the int range.
		/// </summary>
		public long BytesTransferred {
			get {
				return _BytesTransferred;
			}
		}
		internal long _BytesTransferred = 0; 

		public int PercentDone {
			get {
				return _PercentDone;
			}
		}
		internal int _PercentDone = 0;    
		public SoapTransferEventArgs() {}
	}


}
