/*
 * Describes one file operation by its numeric Operation code, remote path and local path. A
 * handler answers through the writable Skip and Cancel flags.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class SFTPClientFileOperationEventArgs : System.EventArgs {
		internal String Charset;

      internal int _Operation;
public int Operation { get { return _Operation; } }
      internal String _RemotePath;
public String RemotePath { get { return _RemotePath; } }
      internal String _LocalPath;
public String LocalPath { get { return _LocalPath; } }
      /// <summary>
      /// Skip and Cancel both start false, the bool default, so a handler that leaves them alone
      /// sets neither flag.
      /// </summary>
      internal bool _Skip;
public bool Skip { get { return _Skip; } set { _Skip = value; } }
      internal bool _Cancel;
public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }
public SFTPClientFileOperationEventArgs() {}
	}
}
