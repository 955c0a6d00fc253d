using nsoftware.@async.IPWorksEncrypt;
using System;

namespace nsoftware.@async.IPWorksEncrypt {
  /// <summary>
  /// Information about unrecognized header parameters during sign or verification of JWS token.
  /// </summary>
  public class JWSHeaderParamEventArgs : EventArgs {

    /// <summary>
    /// Stays null unless set internally.
    /// </summary>
    internal String Charset = null;

    internal String _Name;

    internal String _Value;

    internal int _DataType;

    /// <exclude/>
    public String Name {
      // Read-only for handlers; all three values are filled inside the library.
      get {
        return _Name;
      }
    }

    /// <exclude/>
    public String Value {
      get {
        return _Value;
      }
    }

    /// <exclude/>
    public int DataType {
      get {
        return _DataType;
      }
    }
  }
}
