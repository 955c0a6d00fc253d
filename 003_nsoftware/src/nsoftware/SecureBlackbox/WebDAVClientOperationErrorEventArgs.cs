/*
 * Reports an operation's URL, Status, Error and Description to handlers, all as strings set
 * through internal fields and exposed read-only.
 */
using System;
namespace nsoftware.SecureBlackbox
{
	public class WebDAVClientOperationErrorEventArgs : EventArgs
	{
        internal string Charset;

        internal string _URL;
        internal string _Status;
        internal string _Error;
        internal string _Description;

        public string URL { get { return _URL; } }
        public string Status { get { return _Status; } }
        public string Error { get { return _Error; } }
        public string Description { get { return _Description; } }
	}
}
