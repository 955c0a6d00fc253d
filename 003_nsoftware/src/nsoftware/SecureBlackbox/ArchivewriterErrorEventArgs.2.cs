/*
 * Holds an error code and its description as read-only event data. Both are filled through the
 * internal fields, which start at 0 and null.
 */
using System;

namespace nsoftware.SecureBlackbox {
#pragma warning disable 1591
	public class ArchivewriterErrorEventArgs : EventArgs {
		internal string Charset = null;
		internal int _ErrorCode = 0;
		internal string _Description = null;
	    public int ErrorCode { get { return _ErrorCode; }  }
	    public string Description { get { return _Description; }  }
	}
#pragma warning restore 1591
}
