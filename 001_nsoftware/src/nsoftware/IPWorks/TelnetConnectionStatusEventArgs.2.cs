using System;
using System.ComponentModel;


namespace nsoftware.IPWorks {
	/// <summary>
	/// Filled by Telnet.FireConnectionStatus. ConnectionEvent and StatusCode are the text and
	/// numeric forms of the same event.
	/// </summary>
	public class TelnetConnectionStatusEventArgs : EventArgs {

		/// <summary>The string representation of the Connection Status.</summary>
		public String @_ConnectionEvent;
		public String ConnectionEvent {
			get {
				return @_ConnectionEvent;
			}
		}

		/// <summary>The numeric representation of the connection event.</summary>
		public int @_StatusCode;
		public int StatusCode {
			get {
				return @_StatusCode;
			}
		}

		/// <summary>A description of the Connection Status.</summary>
		public String @_Description;
		public String Description {
			get {
				return @_Description;
			}
		}

		public String Charset;
	}
}
