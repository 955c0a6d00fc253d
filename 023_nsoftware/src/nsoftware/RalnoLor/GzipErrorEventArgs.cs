using System;
using System.ComponentModel;
using Archiving;

namespace nsoftware.RalnoLor {
	/// <summary>The event arguments for the Error event. </summary>
	public class GzipErrorEventArgs : EventArgs {
		internal string Charset = null;
		
		internal string _Description = null;
		/// <summary>
		///  A description of the exception.
		/// </summary>
		public string Description { get { return _Description;} }
	
		/// <summary>
		/// The code is set by the component; Description gives the matching text.
		/// </summary>
		internal int _ErrorCode = 0;
		/// <summary>
		///  An error code specified by this component. 
		/// </summary>
		public int ErrorCode { get { return _ErrorCode;} }
	
		internal int _Index = 0;
		/// <summary>
		///  The index of the file when an error occurred. 
		/// </summary>
		public int Index { get { return _Index;} }
	
		internal string _Filename = null;
		/// <summary>
		///  The name of the file when an error occurred 
		/// </summary>
		public string Filename { get { return _Filename;} }
	
		
		/// <summary>
		/// Default false: unless a handler sets it, the error is not ignored.
		/// </summary>
		internal bool _Ignore = false;
		/// <summary>
		///  Set to True to ignore errors. 
		/// </summary><remarks>
		/// Totally ignores the error, this file is skipped and the next file is processed.
		/// </remarks>
		public bool Ignore {
			get {
				return _Ignore;
			}
			set {
				// True skips the failing file and carries on with the next one.
				_Ignore = value;
			}
		}
		
	}
}
