/*
 * Progress event data with the processed and total counts for the current item and for the whole
 * operation, all read-only, plus a Cancel flag a handler may set.
 */
using System;

namespace nsoftware.SecureBlackbox {
#pragma warning disable 1591
	public class ArchivewriterProgressEventArgs : EventArgs {
		internal string Charset = null;
		internal long _Processed = 0;
		internal long _Total = 0;
		internal long _OverallProcessed = 0;
		internal long _OverallTotal = 0;
		internal bool _Cancel = false;
	    public long Processed { get { return _Processed; }  }
	    public long Total { get { return _Total; }  }
	    public long OverallProcessed { get { return _OverallProcessed; }  }
	    public long OverallTotal { get { return _OverallTotal; }  }
	    /// <summary>
	    /// Cancel starts out false and is the only property here with a setter.
	    /// </summary>
	    public bool Cancel { get { return _Cancel; }  set { _Cancel = value; } }
	}
#pragma warning restore 1591
}
