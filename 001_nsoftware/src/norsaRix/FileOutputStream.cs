/*
 * Opens a file as a write-only OutputStream; each constructor chains down to the last one, which
 * chooses append or create mode and the sharing.
 */
using System;
using System.IO;

namespace norsarix {

	sealed class FileOutputStream : OutputStream {
		internal FileOutputStream(FileEntry file) : this(file.GetPath(), false) {}

		internal FileOutputStream(FileEntry file, bool append) : this(file.GetFullPath(), append) {}

		internal FileOutputStream(string path) : this(path, false) {}

		internal FileOutputStream(string path, bool append) : this(path, append, FileShare.None) {}

		internal FileOutputStream(string path, bool append, FileShare share) {
			try {
				// FileMode.Create truncates an existing file; the shorter constructors pass
				// FileShare.None, which locks out other openers.
				stream = FileEntry.OpenStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			} catch (Exception e) {
				// Any failure reaches callers as an IOException, with the original as the inner
				// exception.
				throw new IOException(e.Message, e);
			}
		}
	}

}
