/*
 * Read-only event data holding an event id and its parameter as strings, both set only through
 * internal fields.
 */
using System;

namespace nsoftware.SecureBlackbox {
 public class KmipserverNotificationEventArgs : EventArgs {
  internal string Charset = null;

  internal string _EventID = null;  
  internal string _EventParam = null;  

	public string EventID {
	  get {
		return _EventID;
	  }
	} 

	public string EventParam {
	  get {
		return _EventParam;
	  }
	} 

 }
}
