/*
 * Holds the inputs of an external signing request for a handler: operation id, hash algorithm,
 * parameters and data are read-only, while SignedData is the one property a handler can write
 * back.
 */
using System;

namespace nsoftware.SecureBlackbox {
public class MessagesignerExternalSignEventArgs : System.EventArgs {

  
  
  public string OperationId { get { return _OperationId; } }
  public string HashAlgorithm { get { return _HashAlgorithm; } }
  public string Pars { get { return _Pars; } }
  public string Data { get { return _Data; } }
  /// <summary>
  /// Stays null unless a handler or assembly code assigns it.
  /// </summary>
  public string SignedData { get { return _SignedData; } set { _SignedData = value; } }
  internal string Charset = null;
  internal string _OperationId = null;
  internal string _HashAlgorithm = null;
  internal string _Pars = null;
  internal string _Data = null;
  internal string _SignedData = null;
  public MessagesignerExternalSignEventArgs() {}
}

}
