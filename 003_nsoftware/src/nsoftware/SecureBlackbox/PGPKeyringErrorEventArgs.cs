/*
 * Carries the error code and description that PGPKeyring fills in for OnError handlers; both are
 * read-only to handlers, and Charset stays internal.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace nsoftware.SecureBlackbox {
public class PGPKeyringErrorEventArgs : EventArgs {

  internal string Charset;
	internal int _ErrorCode;
  internal string _Description;



  public int ErrorCode {
    get { return _ErrorCode; }
  }

  public string Description {
    get { 
      return _Description; 
    }
  }


	public PGPKeyringErrorEventArgs() {
	}
}

}
