/*
 * Event data giving the host and a hint string for the TLSPSK event; both are read-only.
 */
namespace nsoftware.SecureBlackbox
{
	using System;

	public class ImapclientTLSPSKEventArgs : System.EventArgs
	{
		internal string Charset = null;
				internal string _Host = null;
				internal string _Hint = null;

		public String Host       { get { return _Host; } }
		public String Hint       { get { return _Hint; } }


	}
}
