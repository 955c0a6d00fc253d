/*
 * Read-only event arguments filled through internal fields; handlers see a path, a 64-bit file
 * size and a data source code.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class ArchiveWriterAfterCompressFileEventArgs : EventArgs {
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
