/*
 * Opens a path for writing through RMd.q, appending or creating as requested, and stores the
 * result in e.
 */
using melnoLor;
namespace melnoLor {
	internal sealed class RiS : RiR {
		internal RiS(RMd source) : this(source.G(), false) { }
		internal RiS(RMd source, bool append) : this(source.S(), append) { }
		internal RiS(string path) : this(path, false) { }
		/// <summary>
		/// With no share mode given, FileShare.None is used.
		/// </summary>
		internal RiS(string path, bool append) : this(path, append, System.IO.FileShare.None) { }
		internal RiS(string path, bool append, System.IO.FileShare share) {
			try {
				e = RMd.q(path,  
				(append ? System.IO.FileMode.Append : System.IO.FileMode.Create), 
				System.IO.FileAccess.Write, share);
			} catch (System.Exception ex) {
				// Any failure is rethrown as IOException, with the original as InnerException.
				throw new System.IO.IOException(ex.Message, ex); 
			} 		 
		}
	}
}
