/*
 * Reports two pairs of 64-bit counters, one plain and one prefixed Overall, all read-only to
 * handlers. Cancel is the only value a handler can write.
 */
using System;
namespace nsoftware.SecureBlackbox {
	/// <summary>
	///   Provides data for the Progress event.
	/// </summary>
	public class ArchivereaderProgressEventArgs : EventArgs {
	
		internal string Charset = null;
		internal long _Processed = 0;
		public long Processed { get { return _Processed; } }
		internal long _Total = 0;
		public long Total { get { return _Total; } }
		internal long _OverallProcessed = 0;
		public long OverallProcessed { get { return _OverallProcessed; } }
		internal long _OverallTotal = 0;
		public long OverallTotal { get { return _OverallTotal; } }
		/// <summary>
		/// Defaults to false, so a handler that leaves it untouched does not ask for cancellation.
		/// </summary>
		internal bool _Cancel = false;
public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }
	
	}
	
}
