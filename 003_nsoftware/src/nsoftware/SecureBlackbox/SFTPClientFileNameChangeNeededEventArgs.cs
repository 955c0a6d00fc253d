/*
 * Lets a handler replace the file name and set the Force flag. Both properties are writable, so
 * the handler's choice stays on this object.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class SFTPClientFileNameChangeNeededEventArgs : System.EventArgs {
		internal String Charset;

    internal String _FileName;
public String FileName { get { return _FileName; } set { _FileName = value; } }
    internal bool _Force;
public bool Force { get { return _Force; } set { _Force = value; } }
public SFTPClientFileNameChangeNeededEventArgs() {}
	}
}
