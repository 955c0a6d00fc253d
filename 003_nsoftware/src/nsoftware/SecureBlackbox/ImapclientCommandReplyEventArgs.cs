/*
 * Event data pairing a command with its reply; both are read-only strings backed by internal
 * fields that start as null.
 */
namespace nsoftware.SecureBlackbox
{
	using System;

	public class ImapclientCommandReplyEventArgs : System.EventArgs
	{
		internal string Charset = null;
				internal string _Cmd = null;
				internal string _Reply = null;

		public String Cmd       { get { return _Cmd; } }
		public String Reply       { get { return _Reply; } }


	}
}
