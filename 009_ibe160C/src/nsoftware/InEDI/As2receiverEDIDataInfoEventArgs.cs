/*
 * Describes EDI data to handlers: Name and DataType are read-only and null until set within the
 * assembly, while Duplicate starts false and is the one property a handler can change.
 */
namespace nsoftware.InEDI {
using System;
using System.Windows.Forms;

public class As2receiverEDIDataInfoEventArgs : EventArgs {
	// Accessible from the containing class
	internal String Charset = null;

	// Properties
	public System.String Name {
		get { return _Name; }
	}

	internal System.String _Name = null;
	public System.String DataType {
		get { return _DataType; }
	}

	internal System.String _DataType = null;
	public bool Duplicate {
		get { return _Duplicate; }
		set { _Duplicate = value; }
	}

	internal bool _Duplicate = false;
} // As2receiverEDIDataInfoEventArgs
} // nsoftware.InEDI
