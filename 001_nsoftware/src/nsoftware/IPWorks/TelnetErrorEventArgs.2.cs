using System;
using System.ComponentModel;


namespace nsoftware.IPWorks {
	/// <summary>
	/// Filled by FireError or ReportEventError. In the second case Charset stays null.
	/// </summary>
	public class TelnetErrorEventArgs : EventArgs {

		/// <summary>The error code that indicates the type of error.</summary>
		public int @_ErrorCode;
		public int ErrorCode {
			get {
				return @_ErrorCode;
			}
		}

		/// <summary>A description of the error.</summary>
		public String @_Description;
		public String Description {
			get {
				return @_Description;
			}
		}

		public String Charset;
	}
}
