/*
 * Event data exposing only a read-only connection id, set through its internal field.
 */
using System;

namespace nsoftware.SecureBlackbox {
 public class KmipserverBeforeGenerateCertEventArgs : EventArgs {
  internal string Charset = null;

  internal long _ConnectionId = 0;  

	public long ConnectionId {
	  get {
		return _ConnectionId;
	  }
	} 

 }
}
