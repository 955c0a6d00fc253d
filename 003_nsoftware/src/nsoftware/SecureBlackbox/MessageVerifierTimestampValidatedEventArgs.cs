using System;
namespace nsoftware.SecureBlackbox {
/// <summary>
/// Event data raised after a timestamp has been checked. It holds the time, the timestamp
/// validation result, and the result and details of the signer's chain validation as separate
/// values.
/// </summary>
public class MessageVerifierTimestampValidatedEventArgs : EventArgs {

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
	/// Time is given as text, not as a date value.
	/// </summary>
	internal string _Time;
	
		/// <summary>The time at which the timestamp was made.</summary>
	public string Time { get { return _Time; } }
	
	internal Int32 _ValidationResult;
	
		/// <summary>Stores the result of the timestamp validation.</summary>
	public Int32 ValidationResult { get { return _ValidationResult; } }
	
	/// <summary>
	/// The chain result and its details are separate from the timestamp result, so a timestamp can
	/// pass while its chain fails.
	/// </summary>
	internal Int32 _ChainValidationResult;
	
		/// <summary>Stores the result of the signer's certificate chain validation.</summary>
	public Int32 ChainValidationResult { get { return _ChainValidationResult; } }
	
	internal Int32 _ChainValidationDetails;
	
		/// <summary>Stores additional details of the signer's certificate chain validation.</summary>
	public Int32 ChainValidationDetails { get { return _ChainValidationDetails; } }


	public MessageVerifierTimestampValidatedEventArgs() { 
	}

}
}
