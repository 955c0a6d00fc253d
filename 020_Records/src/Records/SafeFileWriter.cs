/*
 * Opens a file for writing through NameSplitter.OpenFile and stores it in the inherited stream
 * field, rethrowing any open failure as an IOException.
 */
using System;

namespace Records {
	internal sealed class SafeFileWriter: ProxyStream {
		internal SafeFileWriter(string path): this(path, false) {}
		/// <summary>
		/// Defaults to no sharing while the file is open.
		/// </summary>
		internal SafeFileWriter(string path, bool append): this(path, append, System.IO.FileShare.None) {}
		internal SafeFileWriter(string path, bool append, System.IO.FileShare share) {
			try {
				stream = NameSplitter.OpenFile(path, append?System.IO.FileMode.Append:System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
			} catch (Exception e) {
				// Keeps the original message and exception as inner.
				throw new System.IO.IOException(e.Message, e);
			}
		}
	}
}
