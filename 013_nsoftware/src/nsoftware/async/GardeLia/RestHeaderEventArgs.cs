using System;
using FtpClient;

namespace nsoftware.@async.GardeLia {
	/// <summary>
	///   The arguments to the Header event.
	/// </summary>
	public class RestHeaderEventArgs : EventArgs {
		
		/// <summary>
		///   The name of the field.
		/// </summary>
		public string Field { 
			get {
					return _Field; }
		}
		
		/// <summary>
		///   The value of the field.
		/// </summary>
		public string Value { 
			get {
					return _Value; }
		}
		
		#region Internal Implementation
		
		/// <summary>
		/// Charset is unused; Field and Value are assigned internally per received header.
		/// </summary>
		internal string Charset = null;
		/// <summary>
		/// Each instance carries one header, so a repeated header name arrives as separate events.
		/// </summary>
		internal string _Field = null;
		internal string _Value = null;
		public RestHeaderEventArgs() {  }
		#endregion
	}
}
