using System;

namespace nsoftware.@async.IPWorks {
	/// <summary> Fires when the connection status changes. </summary>
	public class HtmlmailerConnectionStatusEventArgs : System.EventArgs {
		/// <summary>
		/// Charset is internal and never read here; it only travels with the event data for code
		/// inside the assembly.
		/// </summary>
		internal string Charset = null;

		/// <summary>Specifies the connection event that fired.</summary>
		public string ConnectionEvent {
			get { return _ConnectionEvent; }
		}
		/// <summary>
		/// Properties are read-only for handlers; the values are filled through these internal
		/// fields, so an unset field reads as null or 0.
		/// </summary>
		internal string _ConnectionEvent = null;

		/// <summary>Specifies the status code for the connection event.</summary>
		public int StatusCode {
			get { return _StatusCode; }
		}
		internal int _StatusCode = 0;

		/// <summary>Provides additional information about the connection event.</summary>
		public string Description {
			get { return _Description; }
		}
		internal string _Description = null;

		public HtmlmailerConnectionStatusEventArgs() { }
	}
}
