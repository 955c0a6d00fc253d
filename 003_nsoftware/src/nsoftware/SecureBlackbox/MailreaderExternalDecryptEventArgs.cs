/*
 * Passes an operation id, algorithm, parameters and encrypted data to handlers as strings, and
 * lets them return a string result through Data, the only property with a setter.
 */
using System;
using sbx220w;
namespace nsoftware.SecureBlackbox {
  public class MailreaderExternalDecryptEventArgs : EventArgs {
    internal string Charset = null;
    internal string _OperationId = null;
    public string OperationId {
      get {
        return _OperationId;
      }
    }    
    internal string _Algorithm = null;
    public string Algorithm {
      get {
        return _Algorithm;
      }
    }    
    internal string _Pars = null;
    public string Pars {
      get {
        return _Pars;
      }
    }    
    internal string _EncryptedData = null;
    public string EncryptedData {
      get {
        return _EncryptedData;
      }
    }    
    /// <summary>
    /// Stays null unless a handler assigns it.
    /// </summary>
    internal string _Data = null;
    public string Data {
      get {
        return _Data;
      }
      set {
        _Data = value;
      }
    }
  }
}
