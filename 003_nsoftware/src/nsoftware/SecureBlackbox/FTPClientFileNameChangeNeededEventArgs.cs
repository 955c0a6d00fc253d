/*
 * Event argument whose FileName and Force properties are both writable. A handler can therefore
 * replace the file name and set the Force flag before the code that raised the event reads them
 * back.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class FTPClientFileNameChangeNeededEventArgs : System.EventArgs
	{
    	internal String Charset;
		
		internal String _FileName;
    	public String FileName { get { return _FileName; } set { _FileName = value; } }

    	internal bool _Force;
    	public bool Force { get { return _Force; } set { _Force = value; } }

		public FTPClientFileNameChangeNeededEventArgs() : base () {}

	} // class FTPClientFileNameChangeNeededEventArgs

} // namespace nsoftware.SecureBlackbox
