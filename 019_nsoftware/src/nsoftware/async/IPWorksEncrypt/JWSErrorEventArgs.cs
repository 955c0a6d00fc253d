using nsoftware.@async.IPWorksEncrypt;
using System;
using System.ComponentModel;

namespace nsoftware.@async.IPWorksEncrypt {
  /// <summary>
  /// Information about errors during sign/verification of JWS token.
  /// </summary>
  public class JWSErrorEventArgs : EventArgs {

    /// <summary>
    /// Stays null unless set internally.
    /// </summary>
    internal String Charset = null;

    internal int _ErrorCode;

    internal String _Description;

    /// <exclude/>
    public int ErrorCode {
      // Read-only for handlers; the value is assigned inside the library.
      get {
        return _ErrorCode;
      }
    }

    /// <exclude/>
    public String Description {
      get {
        return _Description;
      }
    }
  }
}
