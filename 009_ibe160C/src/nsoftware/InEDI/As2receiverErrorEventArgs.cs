/*
 * Hands an error code and description to handlers as read-only values; the code defaults to 0 and
 * the description to null until set within the assembly.
 */
namespace nsoftware.InEDI {
using System;
using System.Windows.Forms;

public class As2receiverErrorEventArgs : EventArgs {
	// Accessible from the containing class
	internal String Charset = null;

	// Properties
	public int ErrorCode {
		get { return _ErrorCode; }
	}

	internal int _ErrorCode = 0;
	public System.String Description {
		get { return _Description; }
	}

	internal System.String _Description = null;
} // As2receiverErrorEventArgs
} // nsoftware.InEDI
