/*
 * Event data with a status code and description, filled by internal code and read-only to
 * handlers.
 */
using System;
namespace nsoftware.IPWorks {
	public class HTTPDisconnectedEventArgs : EventArgs
	{
		internal string Charset;
		internal int _StatusCode;
		internal string _Description;

		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }
	}
}
