using System;
using System.IO;
#pragma warning disable CS1591

namespace nsoftware.IPWorks {
	/// <summary>
	///   Fired when information is available about errors during data delivery.
	/// </summary>
	/// <remarks>
	///   The event is fired whenever an error occurs during runtime. The ErrorCode and Description parameters contain information about the cause of the error.  For a list of valid error codes, please see the related topics section.
	/// </remarks>
	public class CardDAVErrorEventArgs : EventArgs {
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
		/// The error code as it would be returned by the server.
		/// </summary> 
		public int ErrorCode { get { return _ErrorCode;} }

		/// <summary>
		/// A description of the error.
		/// </summary> 
		public string Description { get { return _Description;} }

		/// <summary>
		/// For handler failures the component passes -1, so negative codes come from handler code
		/// rather than the server.
		/// </summary>
		internal int _ErrorCode;
		internal string _Description;

		/// <summary>Internal constructor for specialized Error event.</summary>
		internal CardDAVErrorEventArgs() {
		}

		/// <exclude/>
		public CardDAVErrorEventArgs(int errorCode, string description) {
			_ErrorCode = errorCode;
			_Description = description;
		}
		/// <exclude/>
		public CardDAVErrorEventArgs ErrorEventArgs {
		  // Copies code and description only. Charset is not carried over.
		  get { return new CardDAVErrorEventArgs(_ErrorCode, _Description); }
		}
	}
}
