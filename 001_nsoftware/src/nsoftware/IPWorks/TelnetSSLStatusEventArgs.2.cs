using System;


namespace nsoftware.IPWorks {
	/// <summary>
	/// Filled by Telnet.FireSSLStatus with the message from the native client. Charset is read when
	/// the event is raised.
	/// </summary>
	public class TelnetSSLStatusEventArgs : EventArgs {

		/// <summary>This parameter contains the message sent by the server.</summary>
		/// <remarks>
		/// The parameter Message is the security message from the server and returned to Telnet.
		/// 
		/// The content of Message is implementation specific and is provided for informational purposes only. Users should not programmatically rely on the content of status messages.
		/// </remarks>
		public String @_Message;
		public String Message {
			get {
				return @_Message;
			}
		}

		public String Charset;
	}
}
