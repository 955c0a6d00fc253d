/*
 * Presents a server certificate to handlers as raw encoded bytes plus subject, issuer and status
 * strings, all read-only, while Accept starts false and is the only property a handler can set.
 */
using ibe160C;
namespace nsoftware.InEDI {
using System;
using System.Windows.Forms;

public class As2receiverSSLServerAuthenticationEventArgs : EventArgs {
	// Accessible from the containing class
	internal String Charset = null;

	// Properties
	public byte[] CertEncodedB {
		get { return _CertEncodedB; }
	}

	internal byte[] _CertEncodedB = null;
	public System.String CertEncoded {
		// Recomputed from the raw bytes and the Charset field on each read instead of being
		// stored.
		get { return Kb.U(CertEncodedB, Charset); }
	}

	public System.String CertSubject {
		get { return _CertSubject; }
	}

	internal System.String _CertSubject = null;
	public System.String CertIssuer {
		get { return _CertIssuer; }
	}

	internal System.String _CertIssuer = null;
	public System.String Status {
		get { return _Status; }
	}

	internal System.String _Status = null;
	public bool Accept {
		get { return _Accept; }
		set { _Accept = value; }
	}

	internal bool _Accept = false;
} // As2receiverSSLServerAuthenticationEventArgs
} // nsoftware.InEDI
