using System;
using FtpClient;

namespace nsoftware.@async.GardeLia {
	/// <summary>
	///   The arguments to the Redirect event.
	/// </summary>
	public class RestRedirectEventArgs : EventArgs {
		
		/// <summary>
		///   The URL to be redirected to.
		/// </summary>
		public string Location { 
			get {
					return _Location; }
		}
		
		/// <summary>
		///   Set this parameter to 1 to accept the redirection, or 0 to decline.
		/// </summary>
		public bool Accept { 
			get {
					return _Accept; }
			// The handler's choice is read back by the component after the event returns.
			set {
					_Accept = value; }
		}
		
		#region Internal Implementation
		
		internal string Charset = null;
		internal string _Location = null;
		/// <summary>
		/// Defaults to false, so the redirect is declined unless a handler sets Accept.
		/// </summary>
		internal bool _Accept = false;
		public RestRedirectEventArgs() {   }
		#endregion
	}
}
