/*
 * Reports a warning to handlers: a code and message, the segment's number and tag, three string
 * error codes and an element position, all read-only from outside the assembly.
 */
using System;

namespace nsoftware.InEDI {
	public class EdireaderWarningEventArgs : EventArgs {
		internal string Charset = null;
		internal int _WarnCode = 0;
		public int WarnCode {
			get { return _WarnCode; }
		}
		internal string _Message = null;
		public string Message {
			get { return _Message; }
		}
		/// <summary>
		/// The integer fields default to 0, so a handler sees 0 for the segment number or element
		/// position when none was assigned.
		/// </summary>
		internal int _SegmentNumber = 0;
		public int SegmentNumber {
			get { return _SegmentNumber; }
		}
		internal string _SegmentTag = null;
		public string SegmentTag {
			get { return _SegmentTag; }
		}
		internal string _TechnicalErrorCode = null;
		public string TechnicalErrorCode {
			get { return _TechnicalErrorCode; }
		}
		internal string _SegmentErrorCode = null;
		public string SegmentErrorCode {
			get { return _SegmentErrorCode; }
		}
		internal string _ElementErrorCode = null;
		public string ElementErrorCode {
			get { return _ElementErrorCode; }
		}
		internal int _ElementPosition = 0;
		public int ElementPosition {
			get { return _ElementPosition; }
		}

		public EdireaderWarningEventArgs() {

		}

	}
}
