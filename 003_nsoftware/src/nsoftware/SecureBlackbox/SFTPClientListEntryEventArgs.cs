/*
 * Delivers the file name of one listing entry to a handler as a read-only string.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class SFTPClientListEntryEventArgs : System.EventArgs {
		internal String Charset;

      internal String _FileName;
public String FileName { get { return _FileName; } }
public SFTPClientListEntryEventArgs() {}
	}
}
