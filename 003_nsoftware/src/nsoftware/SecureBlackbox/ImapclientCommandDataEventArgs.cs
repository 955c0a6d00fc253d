/*
 * Event data exposing a command and its data as read-only strings; their fields can be set only
 * from inside this assembly.
 */
namespace nsoftware.SecureBlackbox
{
	using System;

	public class ImapclientCommandDataEventArgs : System.EventArgs
	{
		internal string Charset = null;
				internal string _Cmd = null;
				internal string _Data = null;

		public String Cmd       { get { return _Cmd; } }
		public String Data       { get { return _Data; } }


	}
}
