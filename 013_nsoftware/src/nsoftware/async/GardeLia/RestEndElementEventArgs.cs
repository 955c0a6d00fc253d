using System;
using FtpClient;

namespace nsoftware.@async.GardeLia {
	/// <summary>
	///   The arguments to the EndElement event.
	/// </summary>
	public class RestEndElementEventArgs : EventArgs {
		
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
		///  Whether or not the element is empty.
		/// </summary>
		public bool IsEmpty { 
			get {
					return _IsEmpty; }
		}
		
		#region Internal Implementation
		
		/// <summary>
		/// Charset is not read here; these fields mirror the matching StartElement arguments.
		/// </summary>
		internal string Charset = null;
		internal string _Namespace = null;
		internal string _Element = null;
		internal string _QName = null;
		/// <summary>
		/// Defaults to false; when true, this end event belongs to a self-closing element rather
		/// than a separate closing tag.
		/// </summary>
		internal bool _IsEmpty = false;
		public RestEndElementEventArgs() {  }
		#endregion
	}
}
