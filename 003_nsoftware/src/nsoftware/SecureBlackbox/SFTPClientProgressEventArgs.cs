/*
 * Reports progress as Current out of Total, both 64-bit counts, and lets a handler stop the work
 * by setting Cancel.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class SFTPClientProgressEventArgs : System.EventArgs {
		internal String Charset;

      /// <summary>
      /// Typed as long rather than int, so values above int's limit of 2,147,483,647, such as
      /// 3,000,000,000, still fit.
      /// </summary>
      internal long _Total;
public long Total { get { return _Total; } }
      internal long _Current;
public long Current { get { return _Current; } }
      internal bool _Cancel;
public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }
public SFTPClientProgressEventArgs() {}
	}
}
