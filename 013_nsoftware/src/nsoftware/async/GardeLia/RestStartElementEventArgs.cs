using System;
using FtpClient;

namespace nsoftware.@async.GardeLia {
	/// <summary>
	///   The arguments to the StartElement event.
	/// </summary>
	public class RestStartElementEventArgs : EventArgs {
		
		/// <summary>
		///   The namespace.
		/// </summary>
		public string Namespace { 
			get {
					return _Namespace; }
		}
		
		/// <summary>
		///   The element.
		/// </summary>
		public string Element { 
			get {
					return _Element; }
		}
		
		/// <summary>
		///   The qualified name.
		/// </summary>
		public string QName { 
			get {
					return _QName; }
		}
		
		/// <summary>
		///   Whether or not the element is empty.
		/// </summary>
		public bool IsEmpty { 
			get {
					return _IsEmpty; }
		}
		
		#region Internal Implementation
		
		/// <summary>
		/// Charset is not read; these fields pair with the EndElement arguments for the same
		/// element.
		/// </summary>
		internal string Charset = null;
		internal string _Namespace = null;
		internal string _Element = null;
		internal string _QName = null;
		/// <summary>
		/// Defaults to false; when true, the element has no content and a matching EndElement
		/// follows at once.
		/// </summary>
		internal bool _IsEmpty = false;
		public RestStartElementEventArgs() {  }
		#endregion
	}
}
