using System;

namespace nsoftware.IPWorks {
	/// <summary>
	/// This event is fired when the class is unable to throw an exception.
	/// </summary>
	public class UdpErrorEventArgs : EventArgs {
		

		/// <summary>
		/// The error code.
		/// </summary>
		/// <remarks>
		/// If the class is unable to throw an exception, for example from a callback method, the 
		/// <b>Error</b> event is fired. 
		/// </remarks>
		public int ErrorCode { get { return _ErrorCode; } }
		
		/// <summary>
		/// A description of the error.
		/// </summary>
		/// <remarks>
		/// If the class is unable to throw an exception, for example from a callback method, 
		/// the <b>Error</b> event is fired. 
		/// </remarks>
		public string Description { get { return _Description; } }

		/// <summary>
		/// Charset is internal and nothing here reads it; it stays null unless set elsewhere in the
		/// assembly.
		/// </summary>
		internal string Charset = null;
		/// <summary>
		/// Public properties only read these fields, so internal code must fill them before raising
		/// the event.
		/// </summary>
		internal int _ErrorCode = 0;
		internal string _Description = null;

		/// <summary>
		/// A fresh instance reports code 0 and a null Description.
		/// </summary>
		public UdpErrorEventArgs() {}
	}
}
