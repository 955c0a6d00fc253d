/*
 * Carries the tag, control number, count and full segment text for the end of a transaction to
 * handlers as read-only values, while code in the same assembly fills in the internal fields.
 */
using System;

namespace nsoftware.InEDI {
	public class EdireaderEndTransactionEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Tag = null;
		public string Tag {
			get { return _Tag; }
		}
		internal string _ControlNumber = null;
		public string ControlNumber {
			get { return _ControlNumber; }
		}
		internal int _Count = 0;
		public int Count {
			get { return _Count; }
		}
		internal string _FullSegment = null;
		public string FullSegment {
			get { return _FullSegment; }
		}

		public EdireaderEndTransactionEventArgs() {

		}

	}
}
