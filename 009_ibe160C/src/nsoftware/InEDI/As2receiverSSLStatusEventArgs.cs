namespace nsoftware.InEDI {
using System;
using System.Windows.Forms;

/// <summary>
/// Carries one SSL status message. It stays null until the receiver sets it.
/// </summary>
public class As2receiverSSLStatusEventArgs : EventArgs {
	// Accessible from the containing class
	internal String Charset = null;

	// Properties
	public System.String Message {
		get { return _Message; }
	}

	internal System.String _Message = null;
} // As2receiverSSLStatusEventArgs
} // nsoftware.InEDI
