namespace nsoftware.SecureBlackbox {
  using System;

  /// <summary>
  /// KeySecret is the only settable property here, so a handler returns the secret by assigning it
  /// before the handler returns.
  /// </summary>
  public class DcauthKeySecretNeededEventArgs : EventArgs {
    #region Properties
    
    // <summary>
    /// <para>the identifier of the encryption key (supplied by DCAUTH server)</para>
    /// <para></para>
    /// <para>The key id of the cryptographic key used for OutOfBand encryption.</para>
    /// </summary>
    public string KeyId {
      get {
        return _KeyId;
      }
    }

    internal string _KeyId = null;

    // <summary>
    /// <para>the protection key used for OutOfBand encryption</para>
    /// <para></para>
    /// <para>The key secret of the cryptographic key used for OutOfBand encryption.</para>
    /// </summary>
    public string KeySecret {
      get {
        return _KeySecret;
      }
      set {
        _KeySecret = value;
      }
    }

    /// <summary>
    /// Stays null when no handler assigns a secret, so the raiser gets null back in that case.
    /// </summary>
    internal string _KeySecret = null;

    
    internal string Charset = null;

    #endregion
  }
}
