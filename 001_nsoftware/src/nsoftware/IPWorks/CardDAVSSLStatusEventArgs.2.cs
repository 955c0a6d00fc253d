using System;
#pragma warning disable CS1591

namespace nsoftware.IPWorks {
	/// <summary>
	///   Fired when secure connection progress messages are available.
	/// </summary>
	/// <remarks>
	///   This event is fired to show the progress of the secure connection (TLS/SSL) with the remote host.
	/// </remarks>
	public class CardDAVSSLStatusEventArgs : EventArgs {
		/// <summary>
		/// Set by the component when raising the event. The public constructor and the copy
		/// property leave it null.
		/// </summary>
		private String _charset;

		/// <summary>
		/// The character set used by the control. UTF-8 is used if no value is set. Other commonly used values include Windows-1252 and ISO-8859-1.
		/// </summary>
		public String Charset { get { return _charset; } set { _charset = value; } }

	  

		/// <summary>
		/// The message from the server.
		/// </summary> 
		public string Message { get { return _Message;} }

		/// <summary>
		/// Progress text for the TLS handshake, meant for display or logging.
		/// </summary>
		internal string _Message;

		/// <summary>Internal constructor for specialized SSLStatus event.</summary>
		internal CardDAVSSLStatusEventArgs() {
		}

		/// <exclude/>
		public CardDAVSSLStatusEventArgs(string message) {
			_Message = message;
		}
		/// <exclude/>
		public CardDAVSSLStatusEventArgs SSLStatusEventArgs {
		  // Copies the message only. Charset is not carried over.
		  get { return new CardDAVSSLStatusEventArgs(_Message); }
		}
	}
}
