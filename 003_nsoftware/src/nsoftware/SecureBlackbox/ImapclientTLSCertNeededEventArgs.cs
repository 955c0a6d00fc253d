/*
 * Event data naming the host and a CANames string for the TLSCertNeeded event; both are read-only
 * and null by default.
 */
namespace nsoftware.SecureBlackbox
{
	using System;

	public class ImapclientTLSCertNeededEventArgs : System.EventArgs
	{
		internal string Charset = null;
				internal string _Host = null;
				internal string _CANames = null;

		public String Host       { get { return _Host; } }
		public String CANames       { get { return _CANames; } }


	}
}
