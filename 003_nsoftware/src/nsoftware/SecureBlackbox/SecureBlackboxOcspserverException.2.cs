/*
 * Gives Ocspserver failures their own exception type on top of SecureBlackboxException, with the
 * usual message, inner-exception and serialization constructors and an internal one built from
 * sbx220w.zi.
 */
using System;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// Raised when SecureBlackbox Ocspserver fails.
  /// </summary>
  [Serializable]
  public class SecureBlackboxOcspserverException : SecureBlackboxException {
    public SecureBlackboxOcspserverException() {      
    }

    public SecureBlackboxOcspserverException(System.String msg) : base(msg) {
    }

    public SecureBlackboxOcspserverException(System.String msg, System.Exception e) : base(msg, e) {
    }

    /// <summary>
    /// Runs when the exception is deserialized, and leaves all restoring to the base class.
    /// </summary>
    protected SecureBlackboxOcspserverException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { 
		}


    /// <summary>
    /// Only forwards to the base class, so no extra state is serialized.
    /// </summary>
    [System.Security.SecurityCritical]  // Satisfies FxCop
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
      base.GetObjectData(info, context);
    }

    #region Internal methods
    internal SecureBlackboxOcspserverException(nsoftware.SecureBlackbox.sbx220w.zi e) : base(e) {}
    #endregion
  }
}
