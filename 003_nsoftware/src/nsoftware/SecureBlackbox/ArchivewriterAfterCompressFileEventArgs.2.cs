/*
 * Carries read-only details of a file the archive writer has just compressed: its path, its size
 * and its data source, all set through the internal fields.
 */
using System;

namespace nsoftware.SecureBlackbox {
#pragma warning disable 1591
	public class ArchivewriterAfterCompressFileEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Path = null;
		internal long _FileSize = 0;
		internal int _DataSource = 0;
	    public string Path { get { return _Path; }  }
	    public long FileSize { get { return _FileSize; }  }
	    public int DataSource { get { return _DataSource; }  }
	}
#pragma warning restore 1591
}
