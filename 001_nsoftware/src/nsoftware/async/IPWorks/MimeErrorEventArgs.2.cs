using System;

namespace nsoftware.async.IPWorks {
	/// <summary>
	///   The event args object for the ErrorEvent event.
	/// </summary>
	/// <remarks>
	///   The Mime class fires an error event when an error has occurred.
	///   Clients should use the ErrorCode parameter to determine the type of error that occurred.
	/// </remarks>
	public class MimeErrorEventArgs : EventArgs {
		#region Constructors

		/// <summary>
		/// The parameterless constructor leaves every value at its default.
		/// </summary>
		public MimeErrorEventArgs() { } 
		#endregion
                    
		#region Public Properties
		/// <summary>
		///   The error code.
		/// </summary>
		public int ErrorCode { get { return _ErrorCode; } }    

		/// <summary>
		///   Returns a description of the error.
		/// </summary>
		public string Description { get { return _Description; } }    
		#endregion

		internal string Charset = null;
		internal int _ErrorCode = 0;
		/// <summary>
		/// Read-only to callers through Description; only code in the same assembly sets these
		/// fields, and both stay null or zero until it does.
		/// </summary>
		internal string _Description = null;
	}

}
