/*
 * Event data for a file being prepared. Path and size are read-only, while DataSource, LocalPath
 * and Action can be written so a handler can change them.
 */
using System;

namespace nsoftware.SecureBlackbox {
#pragma warning disable 1591
	public class ArchivewriterPrepareFileEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Path = null;
		internal long _FileSize = 0;
		internal int _DataSource = 0;
		internal string _LocalPath = null;
		internal int _Action = 0;
	    public string Path { get { return _Path; }  }
	    public long FileSize { get { return _FileSize; }  }
	    /// <summary>
	    /// Setters store into the same internal fields the getters return, which start at 0 or
	    /// null.
	    /// </summary>
	    public int DataSource { get { return _DataSource; } set { _DataSource = value; } }
	    public string LocalPath { get { return _LocalPath; } set { _LocalPath = value; } }
	    public int Action { get { return _Action; } set { _Action = value; } }
	}
#pragma warning restore 1591
}
