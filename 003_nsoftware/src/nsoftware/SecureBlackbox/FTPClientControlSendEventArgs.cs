/*
 * Event argument holding one read-only text line for handlers, with an internally set Charset
 * string alongside it.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class FTPClientControlSendEventArgs : System.EventArgs
	{
    	internal String Charset;

		internal String _TextLine;
    	public String TextLine { get { return _TextLine; } }

		public FTPClientControlSendEventArgs() : base () {}

	} // class FTPClientControlSendEventArgs

} // namespace nsoftware.SecureBlackbox
