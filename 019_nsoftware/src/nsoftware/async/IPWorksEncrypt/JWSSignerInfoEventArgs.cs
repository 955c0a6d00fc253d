using nsoftware.@async.IPWorksEncrypt;
using System;

namespace nsoftware.@async.IPWorksEncrypt {
  /// <summary>
  /// Information about the signer of a JWS token.
  /// </summary>
  public class JWSSignerInfoEventArgs : EventArgs {

    /// <summary>
    /// Stays null unless set internally.
    /// </summary>
    internal String Charset = null;

    internal String _KeyId;

    internal String _Algorithm;

    /// <exclude/>
    public String KeyId {
      // Read-only for handlers; the value is assigned inside the library.
      get {
        return _KeyId;
      }
    }

    /// <exclude/>
    public String Algorithm {
      get {
        return _Algorithm;
      }
    }
  }
}
