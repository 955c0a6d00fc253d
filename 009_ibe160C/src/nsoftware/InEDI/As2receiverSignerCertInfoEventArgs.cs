/*
 * Gives handlers the issuer and serial number of a signer certificate as read-only strings, each
 * backed by an internal field that is null until set within the assembly.
 */
namespace nsoftware.InEDI {
using System;
using System.Windows.Forms;

public class As2receiverSignerCertInfoEventArgs : EventArgs {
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
} // As2receiverSignerCertInfoEventArgs
} // nsoftware.InEDI
