/*
 * Reports the reason a connection closed as a read-only integer CloseReason code.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class SFTPClientDisconnectEventArgs : System.EventArgs {
		internal String Charset;

      internal int _CloseReason;
public int CloseReason { get { return _CloseReason; } }
public SFTPClientDisconnectEventArgs() {}
	}
}
