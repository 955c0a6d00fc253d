/*
 * Gives handlers the issuer, serial number and encryption algorithm of a recipient, all read-only
 * strings backed by internal fields that stay null unless code in this assembly assigns them.
 */
namespace nsoftware.InEDI {
using System;
using System.Windows.Forms;

public class As2receiverRecipientInfoEventArgs : EventArgs {
	// Accessible from the containing class
	internal String Charset = null;

	// Properties
	public System.String Issuer {
		get { return _Issuer; }
	}

	internal System.String _Issuer = null;
	public System.String SerialNumber {
		get { return _SerialNumber; }
	}

	internal System.String _SerialNumber = null;
	public System.String EncryptionAlgorithm {
		get { return _EncryptionAlgorithm; }
	}

	internal System.String _EncryptionAlgorithm = null;
} // As2receiverRecipientInfoEventArgs
} // nsoftware.InEDI
