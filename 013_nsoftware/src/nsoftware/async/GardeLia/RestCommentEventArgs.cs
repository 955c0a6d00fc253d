using System;
using FtpClient;

namespace nsoftware.@async.GardeLia {
	/// <summary>
	///   The arguments to the Comment event.
	/// </summary>
	public class RestCommentEventArgs : EventArgs {
		
		/// <summary>
		///   The comment.
		/// </summary>
		public string Text { 
			get {
					return _Text; }
		}
		
		#region Internal Implementation
		
		/// <summary>
		/// Charset is not used by Text here; it is kept so every argument type has the same shape.
		/// </summary>
		internal string Charset = null;
		/// <summary>
		/// Null until the component assigns the comment text.
		/// </summary>
		internal string _Text = null;
		public RestCommentEventArgs() {   }
		#endregion
	}
}
