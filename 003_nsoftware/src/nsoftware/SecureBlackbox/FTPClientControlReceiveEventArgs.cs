/*
 * Event argument holding one text line that handlers can read but not change, plus an internally
 * set Charset string.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class FTPClientControlReceiveEventArgs : System.EventArgs
	{
    	internal String Charset;
		
		internal String _TextLine;
    	public String TextLine { get { return _TextLine; } }

		public FTPClientControlReceiveEventArgs() : base () {}

	} // class FTPClientControlReceiveEventArgs

} // namespace nsoftware.SecureBlackbox
