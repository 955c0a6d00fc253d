/*
 * Opens a file for writing, appending or recreating it, and reports any failure as an IOException.
 */
using System;
namespace Records {
	internal sealed class AppendableFileWriter : DataRecord {
		/// <summary>
		/// Defaults to recreating the file with no sharing.
		/// </summary>
		internal AppendableFileWriter(string path) : this(path, false) {
		}

		internal AppendableFileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None) {
		}

		internal AppendableFileWriter(string path, bool append, System.IO.FileShare share) {
			try {
				M = FileReference.U(path, (append ? System.IO.FileMode.Append : System.IO.FileMode.Create), System.IO.FileAccess.Write, share);
			} catch (System.Exception ex) {
				// Non-IO failures become IOException too, keeping the original message and inner
				// exception.
				throw new System.IO.IOException(ex.Message, ex);
			}
		}
	}
}
