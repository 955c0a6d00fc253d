/*
 * Event data holding the HTTP version string, numeric status code and description text, all
 * read-only to handlers.
 */
using System;
namespace nsoftware.IPWorks {
	public class HTTPStatusEventArgs : EventArgs
	{
		internal string Charset;
		internal string _HTTPVersion;
		internal int _StatusCode;
		internal string _Description;

		public string HTTPVersion { get { return _HTTPVersion; } }
		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }
	}
}
