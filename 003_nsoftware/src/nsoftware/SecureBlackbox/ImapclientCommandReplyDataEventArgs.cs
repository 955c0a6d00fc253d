/*
 * Event data pairing a command with reply data, both read-only strings whose fields only this
 * assembly can set.
 */
namespace nsoftware.SecureBlackbox
{
	using System;

	public class ImapclientCommandReplyDataEventArgs : System.EventArgs
	{
		internal string Charset = null;
				internal string _Cmd = null;
				internal string _Data = null;

		public String Cmd       { get { return _Cmd; } }
		public String Data       { get { return _Data; } }


	}
}
