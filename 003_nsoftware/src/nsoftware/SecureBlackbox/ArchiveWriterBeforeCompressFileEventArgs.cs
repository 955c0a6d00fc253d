/*
 * Read-only path, 64-bit file size and data source code for handlers; the values arrive through
 * internal fields, so handlers cannot change them.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class ArchiveWriterBeforeCompressFileEventArgs : EventArgs {
		internal string Charset;
		internal string _Path;
		internal long _FileSize;
		internal int _DataSource;

		public string Path {
			get { return	_Path; }
		}

		public long FileSize {
			get { return	_FileSize; }
		}

		public int DataSource {
			get { return	_DataSource; }
		}

	}
}
