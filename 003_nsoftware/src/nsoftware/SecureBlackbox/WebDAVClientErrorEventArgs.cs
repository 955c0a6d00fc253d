/*
 * Gives error handlers a read-only code and description; the internal Charset field has no public
 * accessor.
 */
using System;
namespace nsoftware.SecureBlackbox
{
	public class WebDAVClientErrorEventArgs : EventArgs
	{
        internal string Charset;

        internal int _ErrorCode;
        internal string _Description;

        public int ErrorCode { get { return _ErrorCode; } }
        public string Description { get { return _Description; } }
	}
}
