/*
 * Event data with a read-only connection id and three key settings that a handler may change.
 */
using System;

namespace nsoftware.SecureBlackbox {
 public class KmipserverBeforeGenerateKeyEventArgs : EventArgs {
  internal string Charset = null;
  internal long _ConnectionId = 0;  
  internal string _KeyAlgorithm = null;  
  internal int _KeyLength = 0;  
  internal string _DefaultECCurve = null;  

	public long ConnectionId {
	  get {
		return _ConnectionId;
	  }
	} 

	/// <summary>
	/// KeyAlgorithm, KeyLength and DefaultECCurve have setters, so a handler can replace them; they
	/// default to null, 0 and null.
	/// </summary>
	public string KeyAlgorithm {
	  get {
		return _KeyAlgorithm;
	  }
	  set {
		_KeyAlgorithm = value;
	  }
	} 

	public int KeyLength {
	  get {
		return _KeyLength;
	  }
	  set {
		_KeyLength = value;
	  }
	} 

	public string DefaultECCurve {
	  get {
		return _DefaultECCurve;
	  }
	  set {
		_DefaultECCurve = value;
	  }
	} 

 }
}
