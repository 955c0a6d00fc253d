using System;
using FtpClient;

namespace nsoftware.@async.GardeLia {
	/// <summary>
	///   The arguments to the EndPrefixMapping event.
	/// </summary>
	public class RestEndPrefixMappingEventArgs : EventArgs {
		
		/// <summary>
		///   The prefix.
		/// </summary>
		public string Prefix { 
			get {
					return _Prefix; }
		}
		
		#region Internal Implementation
		
		/// <summary>
		/// Charset is unused; Prefix stays null until the component assigns the prefix whose
		/// mapping ends.
		/// </summary>
		internal string Charset = null;
		internal string _Prefix = null;
		public RestEndPrefixMappingEventArgs() {  }
		#endregion
	}
}
