/*
 * Reports Total and Current as longs. Cancel is writable, so a handler can send a request back to
 * the code that raised the event.
 */
using System;
namespace nsoftware.SecureBlackbox
{
	public class WebDAVClientProgressEventArgs : EventArgs
	{
        internal string Charset;

        internal long _Total;
        internal long _Current;
        internal bool _Cancel;

        public long Total { get { return _Total; } }
        public long Current { get { return _Current; } }
        public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }
	}
}
