using System;
namespace nsoftware.SecureBlackbox {
	/// <summary>
	///   Provides data for the Error event.
	/// </summary>
	public class ArchivereaderErrorEventArgs : EventArgs {
	
		internal string Charset = null;
		/// <summary>
		/// ErrorCode defaults to zero and Description to null until the component fills them in.
		/// </summary>
		internal int _ErrorCode = 0;
		public int ErrorCode { get { return _ErrorCode; } }
		internal string _Description = null;
		public string Description { get { return _Description; } }
	
	}
	
}
