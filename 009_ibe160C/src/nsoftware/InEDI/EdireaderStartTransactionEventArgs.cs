/*
 * Carries the tag, control number, code and full segment text for the start of a transaction; the
 * public getters give handlers read-only access to internal fields set within the assembly.
 */
using System;

namespace nsoftware.InEDI {
	public class EdireaderStartTransactionEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Tag = null;
		public string Tag {
			get { return _Tag; }
		}
		internal string _ControlNumber = null;
		public string ControlNumber {
			get { return _ControlNumber; }
		}
		internal string _Code = null;
		public string Code {
			get { return _Code; }
		}
		internal string _FullSegment = null;
		public string FullSegment {
			get { return _FullSegment; }
		}

		public EdireaderStartTransactionEventArgs() {

		}

	}
}
