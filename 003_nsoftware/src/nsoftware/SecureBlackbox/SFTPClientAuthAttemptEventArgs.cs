/*
 * Event data that tells a handler which authentication type is being attempted, as a read-only
 * integer.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class SFTPClientAuthAttemptEventArgs : System.EventArgs {
		internal String Charset;

      internal int _AuthType;
public int AuthType { get { return _AuthType; } }
public SFTPClientAuthAttemptEventArgs() {}
	}
}
