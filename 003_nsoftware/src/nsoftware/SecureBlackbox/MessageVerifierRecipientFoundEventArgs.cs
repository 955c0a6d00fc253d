/*
 * Describes a found recipient by issuer RDN, serial number and subject key ID, with CertFound
 * telling whether its certificate was found; all fields are set inside the assembly and read-only
 * outside it.
 */
using System;
namespace nsoftware.SecureBlackbox {
public class MessageVerifierRecipientFoundEventArgs : EventArgs {

	internal string Charset;
	
	internal string _IssuerRDN;
	
	public string IssuerRDN { get { return _IssuerRDN; } }
	
	internal byte[] _SerialNumber;
	
	public byte[] SerialNumber { get { return _SerialNumber; } }
	
	internal byte[] _SubjectKeyID;
	
	public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
	
	internal bool _CertFound;
	
		/// <summary>Whether the certificate was found.</summary>
	public bool CertFound { get { return _CertFound; } }


	public MessageVerifierRecipientFoundEventArgs() { 
	}

}
}
