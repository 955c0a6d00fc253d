using System;
using System.IO;

namespace ipc220m {
	/// <summary>
	/// A file class that allows write access to the file system.
	/// </summary>
	internal sealed class Tfz : TfK {
		// constructors

		/// <summary>
		/// Initializes a new instance of the <code>Tfz</code> class to write to the file
		/// represented by the specified file object. An existing file's contents are cleared.
		/// </summary>
		/// <param name="fileSpec">a file object that represents the path name of the file to
		/// be accessed</param>
		internal Tfz(TfA fileSpec) : this(fileSpec.L(), false) {}

		/// <summary>
		/// Initializes a new instance of the <code>Tfz</code> class to write to the named file.
		/// If the named file does not exist, it is created; otherwise its contents are cleared.
		/// </summary>
		/// <param name="filename">a <code>String</code> that represents the path name of the file to
		/// be accessed</param>
		internal Tfz(string filename) : this(filename, false) {}

		/// <summary>
		/// Initializes a new instance of the <code>Tfz</code> class to write to the named file.
		/// If the named file does not exist, it is created. If <code>append</code> is <code>true</code>
		/// and an existing file is accessed, data is written to its end; otherwise the file's
		/// contents are cleared.
		/// </summary>
		/// <param name="filename">a <code>String</code> that represents the path name of the file to
		/// be accessed</param>
		/// <param name="append"><code>true</code> to append to an existing file, <code>false</code> to
		/// overwrite it</param>
		internal Tfz(string filename, bool append) : this(filename, append, FileShare.None) {}

		/// <summary>
		/// Initializes a new instance of the <code>Tfz</code> class to write to the named file.
		/// If the named file does not exist, it is created. If <code>append</code> is <code>true</code>
		/// and an existing file is accessed, data is written to its end; otherwise the file's
		/// contents are cleared.
		/// </summary>
		/// <param name="filename">a <code>String</code> that represents the path name of the file to
		/// be accessed</param>
		/// <param name="append"><code>true</code> to append to an existing file, <code>false</code> to
		/// overwrite it</param>
		/// <param name="fileAccess">specifies how the file may be shared with other streams.</param>
		internal Tfz(string filename, bool append, FileShare fileAccess) {
			// Any failure to open the file, including argument or permission errors, leaves this
			// constructor as an IOException, so callers need to catch only that one type.
			try {
				// Append creates a missing file and positions writes at its end, while Create
				// creates the file or truncates it to zero length. FileMode.Append works only with
				// write-only access, which is why FileAccess.Write is used.
				S = TfA.N(filename, append ? FileMode.Append : FileMode.Create, FileAccess.Write, fileAccess);
			} catch (System.Exception e) { // convert any exceptions to IOException
				// The message is kept and the original exception stays reachable as
				// InnerException, so the cause survives the conversion.
				throw new IOException(e.Message, e);
			}
		}
	}
}
