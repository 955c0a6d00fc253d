/*
 * Handlers read the entry path and 64-bit size and may overwrite DataSource, LocalPath and Action;
 * these setters write straight to internal fields, so changes show wherever this instance is held.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class ArchiveWriterPrepareFileEventArgs : EventArgs {
		internal string Charset;
		internal string _Path;
		internal long _FileSize;
		internal int _DataSource;
		internal string _LocalPath;
		internal int _Action;

		public string Path {
			get { return	_Path; }
		}

		public long FileSize {
			get { return	_FileSize; }
		}

		public int DataSource {
			get { return	_DataSource; }
			set { _DataSource = value; }
		}

		public string LocalPath {
			get { return	_LocalPath; }
			set { _LocalPath = value; }
		}

		public int Action {
			get { return	_Action; }
			set { _Action = value; }
		}

	}
}
