using System;
using Archiving;

namespace nsoftware.RalnoLor {
	/// <summary>The event arguments for the Overwrite event. </summary>
	public class GzipOverwriteEventArgs : EventArgs {
		internal string Charset = null;
		
		internal string _Filename = null;
		/// <summary>
		///  Filename of the file that already exists. 
		/// </summary><remarks>
		/// Used to specify the new pathname to save the existing file to.
		/// </remarks>
		public string Filename {
			get {
				return _Filename;
			}
			set {
				// A handler may replace the name here to save the existing file under a new path.
				_Filename = value;
			}
		}
		
		/// <summary>
		/// Default false: unless a handler sets it, the existing file is not overwritten.
		/// </summary>
		internal bool _Overwrite = false;
		/// <summary>
		///  Set to True to overwrite the existing file. 
		/// </summary><remarks>
		/// Set to true to force an overwrite of the existing file.
		/// </remarks>
		public bool Overwrite {
			get {
				return _Overwrite;
			}
			set {
				_Overwrite = value;
			}
		}
		
	}
}
