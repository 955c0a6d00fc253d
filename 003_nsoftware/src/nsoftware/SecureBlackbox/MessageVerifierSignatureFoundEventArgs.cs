using System;
namespace nsoftware.SecureBlackbox {
/// <summary>
/// Event data for a signature found in the message. The handler can switch signature checking and
/// chain checking on or off through the two writable flags.
/// </summary>
public class MessageVerifierSignatureFoundEventArgs : EventArgs {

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
	
	/// <summary>
	/// Writable so the handler can tell the component whether to validate this signature.
	/// </summary>
	internal bool _ValidateSignature;
	
		/// <summary>Used by the component to decide whether the signature should be validated.</summary>
	public bool ValidateSignature {
		get { return _ValidateSignature; }
		set { _ValidateSignature = value; }
	}
	
	/// <summary>
	/// Writable so the handler can tell the component whether to build and validate this signer's
	/// chain.
	/// </summary>
	internal bool _ValidateChain;
	
		/// <summary>Used by the component to decide whether the chain should be built and validated.</summary>
	public bool ValidateChain {
		get { return _ValidateChain; }
		set { _ValidateChain = value; }
	}


	public MessageVerifierSignatureFoundEventArgs() { 
	}

}
}
