/*
 * Event data with a redirect location; Accept is the only writable member, so a handler can return
 * its decision.
 */
using System;
namespace nsoftware.IPWorks {
	public class HTTPRedirectEventArgs : EventArgs
	{
		internal string Charset;
		internal string _Location;
		internal bool _Accept;

		public string Location { get { return _Location; } }
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
	}
}
