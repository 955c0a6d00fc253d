using System;
using FtpClient;

namespace nsoftware.@async.GardeLia {
	/// <summary>
	///   The arguments to the StartPrefixMapping event.
	/// </summary>
	public class RestStartPrefixMappingEventArgs : EventArgs {
		
		/// <summary>
		///   The prefix.
		/// </summary>
		public string Prefix { 
			get {
					return _Prefix; }
		}
		
		/// <summary>
		///   The namespace URI.
		/// </summary>
		public string URI { 
			get {
					return _URI; }
		}
		
		#region Internal Implementation
		
		/// <summary>
		/// Charset is unused; the prefix and URI are assigned together before the event fires.
		/// </summary>
		internal string Charset = null;
		internal string _Prefix = null;
		internal string _URI = null;
		public RestStartPrefixMappingEventArgs() {  }
		#endregion
	}
}
