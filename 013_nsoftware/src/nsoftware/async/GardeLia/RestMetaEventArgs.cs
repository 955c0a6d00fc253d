using System;
using FtpClient;

namespace nsoftware.@async.GardeLia {
	/// <summary>
	///   The arguments to the Meta event.
	/// </summary>
	public class RestMetaEventArgs : EventArgs {
		
		/// <summary>
		///   The meta-information text.
		/// </summary>
		public string Text { 
			get {
					return _Text; }
		}
		
		#region Internal Implementation
		
		/// <summary>
		/// Charset is not read; Text stays null until the component supplies the meta text.
		/// </summary>
		internal string Charset = null;
		internal string _Text = null;
		public RestMetaEventArgs() {  }
		#endregion
	}
}
