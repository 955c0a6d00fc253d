using System;

using norviNor;

namespace nsoftware.IPWorks {
	/// <summary>
	/// Arguments for the Error event. When built by ReportEventError, Charset is null and ErrorCode
	/// is -1 for handler failures.
	/// </summary>
	public class JsonErrorEventArgs : EventArgs {

		/// <summary>The character set for the document.</summary>
		public string Charset { get { return _Charset; } }
		private string _Charset;
		
		/// <summary>An error code for the error condition.</summary>
		public int ErrorCode { get { return _ErrorCode; } }
		internal int _ErrorCode;
		
		/// <summary>A description of the error condition.</summary>
		public string Description { get { return _Description; } }
		internal string _Description;
		
		#pragma warning disable 109
		/// <summary>
		/// Shared instance with a null charset and description, and an error code of 0.
		/// </summary>
		new public static readonly EventArgs Empty = new JsonErrorEventArgs(null);
		#pragma warning restore 109

		internal JsonErrorEventArgs(string charset) { _Charset = charset; }

		internal JsonErrorEventArgs(string charset, int errorCode, string description) {
			_Charset = charset;
			_ErrorCode = errorCode;
			_Description = description;
		}
	}
}
