/*
 * Read-only event data pairing an integer error code with a text description, both set only
 * through internal fields.
 */
using System;

namespace nsoftware.SecureBlackbox {
 public class KmipserverErrorEventArgs : EventArgs {
  internal string Charset = null;

  internal int _ErrorCode = 0;  
  internal string _Description = null;  

	public int ErrorCode {
	  get {
		return _ErrorCode;
	  }
	} 

	public string Description {
	  get {
		return _Description;
	  }
	} 

 }
}
