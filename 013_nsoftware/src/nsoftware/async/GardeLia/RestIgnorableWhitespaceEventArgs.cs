using System;
using FtpClient;

namespace nsoftware.@async.GardeLia {
	/// <summary>
	///   The arguments to the IgnorableWhitespace event.
	/// </summary>
	public class RestIgnorableWhitespaceEventArgs : EventArgs {
		
		/// <summary>
		///   The whitespace.
		/// </summary>
		public string Text { 
			get {
					return _Text; }
		}
		
		#region Internal Implementation
		
		/// <summary>
		/// Charset is not read; Text stays null until the component assigns the whitespace run.
		/// </summary>
		internal string Charset = null;
		internal string _Text = null;
		public RestIgnorableWhitespaceEventArgs() {   }
		#endregion
	}
}
