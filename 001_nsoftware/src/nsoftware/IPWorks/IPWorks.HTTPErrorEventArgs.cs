/*
 * Event data with an integer error code and description text, both read-only to event handlers.
 */
using System;
namespace nsoftware.IPWorks {
	public class HTTPErrorEventArgs : EventArgs
	{
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
	}
}
