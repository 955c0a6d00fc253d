/*
 * Hands a FileName to list-entry handlers as a read-only string.
 */
using System;
namespace nsoftware.SecureBlackbox
{
	public class WebDAVClientListEntryEventArgs : EventArgs
	{
        internal string Charset;

        internal string _FileName;

        public string FileName { get { return _FileName; } }
	}
}
