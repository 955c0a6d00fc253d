using System;
using FtpClient;

namespace nsoftware.@async.GardeLia {
	/// <summary>
	///   The arguments to the PI event.
	/// </summary>
	public class RestPIEventArgs : EventArgs {
		
		/// <summary>
		///   The processing instruction data.
		/// </summary>
		public string Text { 
			get {
					return _Text; }
		}
		
		#region Internal Implementation
		
		/// <summary>
		/// Charset is unused; Text stays null until the component assigns the processing
		/// instruction data.
		/// </summary>
		internal string Charset = null;
		internal string _Text = null;
		public RestPIEventArgs() {   }
		#endregion
	}
}
