/*
 * Read-only TripleDES error data: code and description, filled through internal fields inside the
 * assembly.
 */
using System;
namespace nsoftware.IPWorksEncrypt {
public class TripleDESErrorEventArgs : EventArgs
{
	public int ErrorCode {
		get{ 
		return _ErrorCode;
		}
	}
	public string Description {
		get{ 
		return _Description;
		}
	}

  internal string Charset = null;

	internal int _ErrorCode = 0;
	internal string _Description = null;
}
}
