using System;
using System.ComponentModel;


namespace nsoftware.IPWorks {
	/// <summary>
	/// Filled by Telnet.FireDisconnected, which fires for both normal and abnormal closes.
	/// </summary>
	public class TelnetDisconnectedEventArgs : EventArgs {

		/// <summary>This parameter indicates the cause of the connection being closed.</summary>
		public int @_StatusCode;
		public int StatusCode {
			get {
				return @_StatusCode;
			}
		}

		/// <summary>This parameter includes a description of the connection being closed.</summary>
		public String @_Description;
		public String Description {
			get {
				return @_Description;
			}
		}

		public String Charset;
	}
}
