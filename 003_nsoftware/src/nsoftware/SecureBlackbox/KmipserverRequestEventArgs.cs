/*
 * Event data that passes a connection id, operation name and username to handlers and takes a
 * Reject flag back.
 */
using System;

namespace nsoftware.SecureBlackbox {
 public class KmipserverRequestEventArgs : EventArgs {
  internal string Charset = null;
  internal long _ConnectionId = 0;  
  internal string _Operation = null;  
  internal string _Username = null;  
  internal bool _Reject = false;  

	public long ConnectionId {
	  get {
		return _ConnectionId;
	  }
	} 

	public string Operation {
	  get {
		return _Operation;
	  }
	} 

	public string Username {
	  get {
		return _Username;
	  }
	} 

	/// <summary>
	/// Reject starts false and is the only member a handler can change.
	/// </summary>
	public bool Reject {
	  get {
		return _Reject;
	  }
	  set {
		_Reject = value;
	  }
	} 

 }
}
