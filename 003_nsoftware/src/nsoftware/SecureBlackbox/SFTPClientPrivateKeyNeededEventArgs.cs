/*
 * Event data whose only member is a writable Skip flag, which stays false unless a handler sets
 * it.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class SFTPClientPrivateKeyNeededEventArgs : System.EventArgs {
		internal String Charset;

    internal bool _Skip;
public bool Skip { get { return _Skip; } set { _Skip = value; } }
public SFTPClientPrivateKeyNeededEventArgs() {}
	}
}
