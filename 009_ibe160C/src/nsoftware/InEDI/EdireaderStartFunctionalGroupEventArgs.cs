/*
 * Carries the tag, control number and full segment text for the start of a functional group;
 * handlers can only read them, and only code in the assembly writes the internal fields.
 */
using System;

namespace nsoftware.InEDI {
	public class EdireaderStartFunctionalGroupEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Tag = null;
		public string Tag {
			get { return _Tag; }
		}
		internal string _ControlNumber = null;
		public string ControlNumber {
			get { return _ControlNumber; }
		}
		internal string _FullSegment = null;
		public string FullSegment {
			get { return _FullSegment; }
		}

		public EdireaderStartFunctionalGroupEventArgs() {

		}

	}
}
