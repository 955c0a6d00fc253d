/*
 * Builds a write-only file stream whose constructors all funnel into the path, append and share
 * overload, passing CGz.O's result to i.
 */
using System;
using System.IO;
using nsoftware.IPWorksEncrypt;

namespace lorrezo {
	internal sealed class FileWriteStream : Cwe {
		internal FileWriteStream(CGz file) : this(file.W(), false) {}

		internal FileWriteStream(String path) : this(path, false) {}

		/// <summary>
		/// Default sharing is None.
		/// </summary>
		internal FileWriteStream(String path, bool append) : this(path, append, System.IO.FileShare.None) {}

		internal FileWriteStream(String path, bool append, System.IO.FileShare share) {
			try {
				// Without append, FileMode.Create truncates an existing file.
				i = CGz.O(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, FileAccess.Write, share);
			} catch (Exception e) {
				// Any failure surfaces as IOException, keeping the original message and inner
				// exception.
				throw new IOException(e.Message, e);
			}
		}
	}
}
