/*
 * Carries an error code and a description, both set internally, to async-completion handlers as
 * read-only properties.
 */
using System;
namespace nsoftware.SecureBlackbox
{
	public class WebDAVClientAsyncCompletedEventArgs : EventArgs
	{
        internal int _ErrorCode;
        internal string _Description;

        public int ErrorCode { get { return _ErrorCode; } }
        public string Description { get { return _Description; } }
	}
}
