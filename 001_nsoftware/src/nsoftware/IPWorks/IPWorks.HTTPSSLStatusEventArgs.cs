/*
 * Event data carrying one read-only status message string.
 */
using System;
namespace nsoftware.IPWorks {
	public class HTTPSSLStatusEventArgs : EventArgs
	{
		internal string Charset;
		internal string _Message;

		public string Message { get { return _Message; } }
	}
}
