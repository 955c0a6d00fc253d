/*
 * Progress report with per-item and overall counters, all 64-bit and read-only, plus a Cancel flag
 * a handler can set.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class ArchiveWriterProgressEventArgs : EventArgs {
		internal string Charset;
		internal long _Processed;
		internal long _Total;
		internal long _OverallProcessed;
		internal long _OverallTotal;
		internal bool _Cancel;

		public long Processed {
			get { return	_Processed; }
		}

		public long Total {
			get { return	_Total; }
		}

		public long OverallProcessed {
			get { return	_OverallProcessed; }
		}

		public long OverallTotal {
			get { return	_OverallTotal; }
		}

		/// <summary>
		/// Cancel is the only settable member, so it is the handler's one way to reply.
		/// </summary>
		public bool Cancel {
			get { return	_Cancel; }
			set { _Cancel = value; }
		}

	}
}
