/*
 * Opens a file for writing as an output stream, either appending to it or replacing its contents,
 * and reports any open failure as an IOException.
 */
using System;
using System.IO;

namespace nsoftware.core.j2cs {
	class FileOutputStream : OutputStream {
		internal FileOutputStream(JFile file) : this(file.GetPath(), false) {}
		internal FileOutputStream(JFile file, bool append) : this(file.GetFullPath(), append) {}
		internal FileOutputStream(String path) : this(path, false) {}
		internal FileOutputStream(String path, bool append) {
			try {
				// Append writes after existing content and creates the file if absent; Create
				// truncates an existing file to empty.
				stream = new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write);
			} catch (Exception e) {
				// Any open failure surfaces as IOException, keeping the original exception as
				// inner.
				throw new IOException(e.Message, e);
			}
		}
	}
}
