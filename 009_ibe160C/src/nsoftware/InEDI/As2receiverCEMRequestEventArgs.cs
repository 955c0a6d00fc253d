/*
 * Passes a request ID and AS2 From value to handlers through read-only properties, each backed by
 * an internal field left null until set within the assembly.
 */
namespace nsoftware.InEDI {
using System;
using System.Windows.Forms;

public class As2receiverCEMRequestEventArgs : EventArgs {
	// Accessible from the containing class
	internal String Charset = null;

	// Properties
	public System.String RequestId {
		get { return _RequestId; }
	}

	internal System.String _RequestId = null;
	public System.String As2From {
		get { return _As2From; }
	}

	internal System.String _As2From = null;
} // As2receiverCEMRequestEventArgs
} // nsoftware.InEDI
