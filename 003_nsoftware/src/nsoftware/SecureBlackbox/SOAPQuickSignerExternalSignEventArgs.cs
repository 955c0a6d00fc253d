using System;

using Core;

namespace nsoftware.SecureBlackbox{
///<summary><p>Fired for each hash or raw signature when using external signing or raw encryption/decryption.</p></summary>
///<remarks><p>Fired for each hash when <link SOAPQuickSigner.UseHashes, UseHashes> is true and for each to-be-signed raw signature when using external signing. Also fired for each raw data in the external raw decryption mode.</p></remarks>
public class SOAPQuickSignerExternalSignEventArgs : EventArgs {
	/// <summary>
	/// Internal encoding used to convert SignedData and the other string members; handlers do not
	/// see it.
	/// </summary>
	internal string Charset;

	///<summary>
	///<p>The ID of the operation being signed.</p>
	///</summary>
	///<remarks>
	///<p>This parameter contains the non-unique identifier for the object being signed, and should not be used to identify the signing operation. For the hash-based signing, an operation ID can repeat.</p>
	///</remarks>
	public string OperationId {
	  get {
		return _OperationId;
	  }
	}
	/// <summary>
	/// The same id can come up more than once in hash-based signing, so a handler must not use it
	/// as a unique key for matching requests to results.
	/// </summary>
	internal string _OperationId;

	///<summary>
	///<p>Hash algorithm.</p>
	///</summary>
	///<remarks>
	///<p>Hash algorithm the Data has been hashed with.</p>
	///</remarks>
	public string HashAlgorithm {
	  get {
		return _HashAlgorithm;
	  }
	}
	internal string _HashAlgorithm;

	///<summary>
	///<p>Additional parameters of the signing operation.</p>
	///</summary>
	///<remarks>
	///<p>Additional parameters for the signing operation. For instance, when signing certificates this parameter will carry associated sequence number and revocation date.</p>
	///</remarks>
	public string Pars {
	  get {
		return _Pars;
	  }
	}
	internal string _Pars;

	///<summary>
	///<p>Hash or raw data to be signed.</p>
	///</summary>
	///<remarks>
	///<p>Hash value or raw data to be signed or decrypted with raw key.</p>
	///</remarks>
	public string Data {
	  get {
		return _Data;
	  }
	}
	/// <summary>
	/// Read-only: the handler gets the hash or raw input here and returns its result through
	/// SignedData, never by changing this value.
	/// </summary>
	internal string _Data;

	///<summary>
	///<p>Raw signature to be returned to the BlackBox.</p>
	///</summary>
	///<remarks>
	///<p>This parameter needs to be set to the binary signature value, in raw form (no surrounding tags, raw r/s components for DSA, PKCS#1 for RSA, and so on). When using PKCS#11 signing, use the raw signature that comes from C_Sign. Return the decrypted value here in the raw decryption mode. To skip the signing operation, leave this parameter empty.</p>
	///</remarks>
	public string SignedData {
	  get {
		return _SignedData;
	  }
	  // Leaving this empty tells the core to skip the operation, so a handler that fails must not
	  // write partial output here.
	  set {
		  _SignedData = value;
	   }
	}
	/// <summary>
	/// Stays null until a handler assigns it; the core reads it after the handler returns.
	/// </summary>
	internal string _SignedData;

}
}
