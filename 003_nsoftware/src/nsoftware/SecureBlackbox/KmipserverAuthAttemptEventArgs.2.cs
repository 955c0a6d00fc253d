/*
 * Event data that passes a connection id, username and password to handlers and takes an Allow
 * flag back.
 */
using System;

namespace nsoftware.SecureBlackbox {
 public class KmipserverAuthAttemptEventArgs : EventArgs {
  internal string Charset = null;

  internal long _ConnectionId = 0;  
  internal string _Username = null;  
  internal string _Password = null;  
  internal bool _Allow = false;  

	public long ConnectionId {
	  get {
		return _ConnectionId;
	  }
	} 

	public string Username {
	  get {
		return _Username;
	  }
	} 

	public string Password {
	  get {
		return _Password;
	  }
	} 

	/// <summary>
	/// Allow starts false and is the only member a handler can change.
	/// </summary>
	public bool Allow {
	  get {
		return _Allow;
	  }
	  set {
		_Allow = value;
	  }
	} 

 }
}
