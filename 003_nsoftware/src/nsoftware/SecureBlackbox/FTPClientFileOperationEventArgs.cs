/*
 * Event argument describing one file operation through a read-only operation code, remote path and
 * local path. Handlers can set Skip or Cancel, the two writable flags, for the raising code to
 * read afterwards.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class FTPClientFileOperationEventArgs : System.EventArgs
	{
    	internal String Charset;
		
    	internal int _Operation;
		public int Operation { get { return _Operation; } }
    
    	internal String _RemotePath;
    	public String RemotePath { get { return _RemotePath; } }

    	internal String _LocalPath;
    	public String LocalPath { get { return _LocalPath; } }

    	internal bool _Skip;
    	public bool Skip { get { return _Skip; } set { _Skip = value; } }

    	internal bool _Cancel;
    	public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }

		public FTPClientFileOperationEventArgs() : base () {}

	} // class FTPClientFileOperationEventArgs

} // namespace nsoftware.SecureBlackbox
