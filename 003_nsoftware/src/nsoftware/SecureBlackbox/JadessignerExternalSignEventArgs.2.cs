/*
 * Event data for signing done outside the component. OperationId, HashAlgorithm, Pars and Data
 * arrive as read-only strings, and the handler returns its result by assigning SignedData, the
 * only writable property.
 */
using System;
using sbx220w;

namespace nsoftware.SecureBlackbox {
  
  public class JadessignerExternalSignEventArgs : EventArgs {

    internal String Charset = null;

    internal String _OperationId = null;
    internal String _HashAlgorithm = null;
    internal String _Pars = null;
    internal String _Data = null;
    /// <summary>
    /// SignedData stays null unless the handler sets it.
    /// </summary>
    internal String _SignedData = null;
    public String OperationId 
    { 
      get {
        return _OperationId;
      }
    }
    public String HashAlgorithm 
    { 
      get {
        return _HashAlgorithm;
      }
    }
    public String Pars 
    { 
      get {
        return _Pars;
      }
    }
    public String Data 
    { 
      get {
        return _Data;
      }
    }
    public String SignedData 
    { 
      get {
        return _SignedData;
      }
      set {
        _SignedData = value;
      }
    }

    public JadessignerExternalSignEventArgs() {}
  }

}
