/*
 * Event data with a status code and description, set inside the assembly and read-only to
 * handlers.
 */
using System;
namespace nsoftware.IPWorks {
	public class HTTPConnectedEventArgs : EventArgs
	{
		internal string Charset;
		internal int _StatusCode;
		internal string _Description;

		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }
	}
}
