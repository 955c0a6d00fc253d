/*
 * Event data that passes connection, operation, hash algorithm, parameters and data strings to a
 * handler and takes SignedData back.
 */
using System;

namespace nsoftware.SecureBlackbox {
 public class KmipserverExternalSignEventArgs : EventArgs {
  internal string Charset = null;

  internal long _ConnectionID = 0;  
  internal string _OperationId = null;  
  internal string _HashAlgorithm = null;  
  internal string _Pars = null;  
  internal string _Data = null;  
  internal string _SignedData = null;  

	public long ConnectionID {
	  get {
		return _ConnectionID;
	  }
	} 

	public string OperationId {
	  get {
		return _OperationId;
	  }
	} 

	public string HashAlgorithm {
	  get {
		return _HashAlgorithm;
	  }
	} 

	public string Pars {
	  get {
		return _Pars;
	  }
	} 

	public string Data {
	  get {
		return _Data;
	  }
	} 

	/// <summary>
	/// SignedData starts null and is the only writable property, so a handler places its result
	/// here as a string.
	/// </summary>
	public string SignedData {
	  get {
		return _SignedData;
	  }
	  set {
		_SignedData = value;
	  }
	} 

 }
}
