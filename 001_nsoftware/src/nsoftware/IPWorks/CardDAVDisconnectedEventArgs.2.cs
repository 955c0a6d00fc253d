using System;
#pragma warning disable CS1591

namespace nsoftware.IPWorks {
	/// <summary>
	///   Fired when a connection is closed.
	/// </summary>
	/// <remarks>
	///   When a connection is closed this event will fire. Additionally, StatusCode and Description will contain the reason for the closed connection.  Normal disconnects will fire this event with a zero StatusCode.
	/// </remarks>
	public class CardDAVDisconnectedEventArgs : EventArgs {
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
		/// The status code.
		/// </summary> 
		public int StatusCode { get { return _StatusCode;} }

		/// <summary>
		/// The accompanying description (if any).
		/// </summary> 
		public string Description { get { return _Description;} }

		/// <summary>
		/// A zero StatusCode means a normal close. Any other value names the reason.
		/// </summary>
		internal int _StatusCode;
		internal string _Description;

		/// <summary>Internal constructor for specialized Disconnected event.</summary>
		internal CardDAVDisconnectedEventArgs() {
		}

		/// <exclude/>
		public CardDAVDisconnectedEventArgs(int statusCode, string description) {
			_StatusCode = statusCode;
			_Description = description;
		}
		/// <exclude/>
		public CardDAVDisconnectedEventArgs DisconnectedEventArgs {
		  // Copies code and description only. Charset is not carried over.
		  get { return new CardDAVDisconnectedEventArgs(_StatusCode, _Description); }
		}
	}
}
