using System;
namespace nsoftware.SecureBlackbox {
/// <summary>
/// Event data for a timestamp found in the message. The handler decides through the two writable
/// flags whether the timestamp and its certificate chain are validated.
/// </summary>
public class MessageVerifierTimestampFoundEventArgs : EventArgs {

	internal string Charset;
	
	internal string _IssuerRDN;
	
		/// <summary>The issuer's distinguished name of the signer's certificate</summary>
	public string IssuerRDN { get { return _IssuerRDN; } }
	
	internal byte[] _SerialNumber;
	
		/// <summary>The signer's certificate's serial number.</summary>
	public byte[] SerialNumber { get { return _SerialNumber; } }
	
	internal byte[] _SubjectKeyID;
	
		/// <summary>The Subject Key Identifier extension of the signer's certificate.</summary>
	public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
	
	/// <summary>
	/// When this is false the signer's certificate was not found, so chain validation has no
	/// certificate to start from.
	/// </summary>
	internal bool _CertFound;
	
		/// <summary>Whether the signer's certificate was found.</summary>
	public bool CertFound { get { return _CertFound; } }
	
	/// <summary>
	/// Set by the handler to control whether the timestamp itself is checked.
	/// </summary>
	internal bool _ValidateTimestamp;
	
		/// <summary>Tells the component whether the timestamp should be validated.</summary>
	public bool ValidateTimestamp {
		get { return _ValidateTimestamp; }
		set { _ValidateTimestamp = value; }
	}
	
	internal bool _ValidateChain;
	
		/// <summary>Tells the component whether the certificate chain should be validated.</summary>
	public bool ValidateChain {
		get { return _ValidateChain; }
		set { _ValidateChain = value; }
	}


	public MessageVerifierTimestampFoundEventArgs() { 
	}

}
}
