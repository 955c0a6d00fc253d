using System;
#pragma warning disable CS1591

namespace nsoftware.IPWorks {
	/// <summary>
	///   Fired to indicate changes in the connection state.
	/// </summary>
	/// <remarks>
	///   The ConnectionEvent parameter describes the change that has occurred.
	///   
	///   ConnectionEvent may contain a message similar to those included in the status messages produced by the OnLog event. A brief explanation of some typical status messages is provided below.
	///   
	///   
	///   Client Status Messages
	///   <table>
	///   <b>Status Message</b>	<b>Explanation</b>
	///   Resolving host [remote host name]	Indicates the server is attempting to resolve the host name into an IP address (if the host name is specified).
	///   Connecting to [remote host name]	Indicates the server is attempting to connect to the remote host.
	///   Connected to [remote host name]	Indicates the server has connected to the remote host.
	///   Host is ready	Indicates the host to which the component has connected is ready to receive new messages.
	///   </table>
	/// </remarks>
	public class CardDAVConnectionStatusEventArgs : EventArgs {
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
		/// The connection description.
		/// </summary> 
		public string ConnectionEvent { get { return _ConnectionEvent;} }

		/// <summary>
		/// The status code.
		/// </summary> 
		public int StatusCode { get { return _StatusCode;} }

		/// <summary>
		/// The accompanying description (if any).
		/// </summary> 
		public string Description { get { return _Description;} }

		/// <summary>
		/// ConnectionEvent is free text like "Connecting to host", so it should be shown, not
		/// parsed. StatusCode and Description carry any error.
		/// </summary>
		internal string _ConnectionEvent;
		internal int _StatusCode;
		internal string _Description;

		/// <summary>Internal constructor for specialized ConnectionStatus event.</summary>
		internal CardDAVConnectionStatusEventArgs() {
		}

		/// <exclude/>
		public CardDAVConnectionStatusEventArgs(string connectionEvent, int statusCode, string description) {
			_ConnectionEvent = connectionEvent;
			_StatusCode = statusCode;
			_Description = description;
		}
		/// <exclude/>
		public CardDAVConnectionStatusEventArgs ConnectionStatusEventArgs {
		  // Copies the three values only. Charset is not carried over.
		  get { return new CardDAVConnectionStatusEventArgs(_ConnectionEvent, _StatusCode, _Description); }
		}
	}
}
