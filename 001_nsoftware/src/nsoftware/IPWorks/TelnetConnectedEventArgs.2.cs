using System;
using System.ComponentModel;


namespace nsoftware.IPWorks {
	/// <summary>
	/// Filled by Telnet.FireConnected. The read-only properties expose the public backing fields.
	/// </summary>
	public class TelnetConnectedEventArgs : EventArgs {

		/// <summary>The status code returned by the server.</summary>
		public int @_StatusCode;
		public int StatusCode {
			get {
				return @_StatusCode;
			}
		}

		/// <summary>A description of the server.</summary>
		public String @_Description;
		public String Description {
			get {
				return @_Description;
			}
		}

		public String Charset;
	}
}
