/*
 * Read-only event data with a connection id and a unique identifier; only code in this assembly
 * can fill the internal fields.
 */
using System;

namespace nsoftware.SecureBlackbox {
 public class KmipserverAfterGenerateKeyEventArgs : EventArgs {
  internal string Charset = null;

  internal long _ConnectionId = 0;  
  internal string _UniqueIdentifier = null;  

	public long ConnectionId {
	  get {
		return _ConnectionId;
	  }
	} 

	public string UniqueIdentifier {
	  get {
		return _UniqueIdentifier;
	  }
	} 

 }
}
