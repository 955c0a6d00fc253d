/*
 * Event data naming the host for the TLSShutdown event; the host is read-only and null by default.
 */
namespace nsoftware.SecureBlackbox
{
	using System;

	public class ImapclientTLSShutdownEventArgs : System.EventArgs
	{
		internal string Charset = null;
				internal string _Host = null;

		public String Host       { get { return _Host; } }


	}
}
