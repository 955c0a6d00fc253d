/*
 * Event data exposing one read-only command string, settable only inside this assembly.
 */
namespace nsoftware.SecureBlackbox
{
	using System;

	public class ImapclientCommandEventArgs : System.EventArgs
	{
		internal string Charset = null;
				internal string _Cmd = null;

		public String Cmd       { get { return _Cmd; } }


	}
}
