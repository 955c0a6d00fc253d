using System;
using FtpClient;

namespace nsoftware.@async.GardeLia {
	/// <summary>
	///   The arguments to the Characters event.
	/// </summary>
	public class RestCharactersEventArgs : EventArgs {
		
		/// <summary>
		///   The character data.
		/// </summary>
		public string Text { 
			get {
					return _Text; }
		}
		
		#region Internal Implementation
		
		/// <summary>
		/// Charset is set by the component, not read by Text; it is kept for parity with argument
		/// types that decode bytes.
		/// </summary>
		internal string Charset = null;
		/// <summary>
		/// Stays null until the component fills it, so a handler may see null.
		/// </summary>
		internal string _Text = null;
		public RestCharactersEventArgs() {   }
		#endregion
	}
}
