/*
 * Reports a validated signature through the signer's issuer RDN, serial number and subject key ID
 * together with an integer ValidationResult; the fields are set inside the assembly and exposed
 * read-only.
 */
using System;
namespace nsoftware.SecureBlackbox {
public class MessageVerifierSignatureValidatedEventArgs : EventArgs {

	internal string Charset;
	
	internal string _IssuerRDN;
	
	public string IssuerRDN { get { return _IssuerRDN; } }
	
	internal byte[] _SerialNumber;
	
	public byte[] SerialNumber { get { return _SerialNumber; } }
	
	internal byte[] _SubjectKeyID;
	
	public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
	
	internal Int32 _ValidationResult;
	
		/// <summary>The signature validation result.</summary>
	public Int32 ValidationResult { get { return _ValidationResult; } }


	public MessageVerifierSignatureValidatedEventArgs() { 
	}

}
}
