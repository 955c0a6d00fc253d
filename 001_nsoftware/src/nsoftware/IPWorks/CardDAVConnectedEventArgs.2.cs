using System;
#pragma warning disable CS1591

namespace nsoftware.IPWorks {
	/// <summary>
	///   Fired immediately after a connection completes (or fails).
	/// </summary>
	/// <remarks>
	///   This event is fired when the component completes its connection attempt to the host. If a connection attempt fails, StatusCode contains the error that occurred, and Description contains a description of that error.
	/// </remarks>
	public class CardDAVConnectedEventArgs : EventArgs {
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
		/// The error code.
		/// </summary> 
		public int StatusCode { get { return _StatusCode;} }

		/// <summary>
		/// The accompanying error description (if any).
		/// </summary> 
		public string Description { get { return _Description;} }

		/// <summary>
		/// Internal so the component can fill a parameterless instance before raising it.
		/// </summary>
		internal int _StatusCode;
		internal string _Description;

		/// <summary>Internal constructor for specialized Connected event.</summary>
		internal CardDAVConnectedEventArgs() {
		}

		/// <exclude/>
		public CardDAVConnectedEventArgs(int statusCode, string description) {
			_StatusCode = statusCode;
			_Description = description;
		}
		/// <exclude/>
		public CardDAVConnectedEventArgs ConnectedEventArgs {
		  // Copies code and description only. Charset is not carried over.
		  get { return new CardDAVConnectedEventArgs(_StatusCode, _Description); }
		}
	}
}
