/*
 * Event data that tells a handler which authentication type failed, as a read-only integer.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class SFTPClientAuthFailedEventArgs : System.EventArgs {
		internal String Charset;

      internal int _AuthType;
public int AuthType { get { return _AuthType; } }
public SFTPClientAuthFailedEventArgs() {}
	}
}
