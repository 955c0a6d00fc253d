using System;
using Archiving;

namespace nsoftware.RalnoLor {
	/// <summary>The event arguments for the EndFile event. </summary>
	public class GzipEndFileEventArgs : EventArgs {
		internal string Charset = null;
		
		
		/// <summary>
		/// Matches the Index passed to BeginFile for the same file.
		/// </summary>
		internal int _Index = 0;
		/// <summary>
		///  Index of the file that has been read or written. 
		/// </summary>
		public int Index { get { return _Index;} }
	
	}
	
}
