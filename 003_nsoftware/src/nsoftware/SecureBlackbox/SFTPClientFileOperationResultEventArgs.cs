/*
 * Reports the outcome of a file operation: its code, remote and local paths, an ErrorCode and a
 * Comment. All of these are read-only, and a writable Cancel flag is added for the handler.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class SFTPClientFileOperationResultEventArgs : System.EventArgs {
		internal String Charset;

      internal int _Operation;
public int Operation { get { return _Operation; } }
      internal String _RemotePath;
public String RemotePath { get { return _RemotePath; } }
      internal String _LocalPath;
public String LocalPath { get { return _LocalPath; } }
      internal int _ErrorCode;
public int ErrorCode { get { return _ErrorCode; } }
      internal String _Comment;
public String Comment { get { return _Comment; } }
      /// <summary>
      /// Starts false. It is the only field in this class that a handler can change.
      /// </summary>
      internal bool _Cancel;
public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }
public SFTPClientFileOperationResultEventArgs() {}
	}
}
