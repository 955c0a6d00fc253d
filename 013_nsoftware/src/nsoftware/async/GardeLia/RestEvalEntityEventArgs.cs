using System;
using FtpClient;

namespace nsoftware.@async.GardeLia {
	/// <summary>
	///   The arguments to the EvalEntity event.
	/// </summary>
	public class RestEvalEntityEventArgs : EventArgs {
		
		/// <summary>
		///   The stand-alone entity.
		/// </summary>
		public string Entity { 
			get {
					return _Entity; }
		}
		
		/// <summary>
		///   The value to use for the entity.
		/// </summary>
		public string Value { 
			get {
					return _Value; }
			// Value is the only writable member; the handler sets it and the component reads it
			// back after the event returns.
			set {
					_Value = value; }
		}
		
		#region Internal Implementation
		
		internal string Charset = null;
		internal string _Entity = null;
		/// <summary>
		/// Stays null unless a handler assigns it, so null means no replacement was supplied.
		/// </summary>
		internal string _Value = null;
		public RestEvalEntityEventArgs() {  }
		#endregion
	}
}
