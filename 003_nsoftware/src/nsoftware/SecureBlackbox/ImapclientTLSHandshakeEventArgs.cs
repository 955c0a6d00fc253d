/*
 * Event data naming the host for the TLSHandshake event, with an Abort flag that starts false and
 * is the one member a handler can set.
 */
namespace nsoftware.SecureBlackbox
{
	using System;

	public class ImapclientTLSHandshakeEventArgs : System.EventArgs
	{
		internal string Charset = null;
				internal string _Host = null;
				internal bool _Abort = false;

		public String Host       { get { return _Host; } }
		public bool Abort       { 
			get { return _Abort; }
			set { _Abort = value; }
		}


	}
}
