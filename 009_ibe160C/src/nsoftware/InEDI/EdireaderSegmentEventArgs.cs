/*
 * Delivers one segment's tag, name, loop name and full text to handlers; the fields are internal,
 * so only code in this assembly can fill them, and any left unset read as null.
 */
using System;

namespace nsoftware.InEDI {
	public class EdireaderSegmentEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Tag = null;
		public string Tag {
			get { return _Tag; }
		}
		internal string _Name = null;
		public string Name {
			get { return _Name; }
		}
		internal string _LoopName = null;
		public string LoopName {
			get { return _LoopName; }
		}
		internal string _FullSegment = null;
		public string FullSegment {
			get { return _FullSegment; }
		}

		public EdireaderSegmentEventArgs() {

		}

	}
}
