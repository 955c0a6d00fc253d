namespace nsoftware.SecureBlackbox {
  using System;

  /// <summary>
  /// Host and CANames are read-only, and this class gives handlers no member through which to
  /// return a certificate.
  /// </summary>
  public class DcauthTLSCertNeededEventArgs : EventArgs {
    #region Properties
    
    // <summary>
    /// <para>The name of the host that requests the client certificate.</para>
    /// <para></para>
    /// <para>This event is fired when a server asks you to authenticate with a client certificate.</para>
    /// </summary>
    public string Host {
      get {
        return _Host;
      }
    }

    internal string _Host = null;

    // <summary>
    /// <para>The names of the certification authorities trusted by the server.</para>
    /// <para></para>
    /// <para>This is an optional list of names of certificate authorities that the client is requested to use when selecting a certificate to authenticate itself with the server.</para>
    /// </summary>
    public string CANames {
      get {
        return _CANames;
      }
    }

    /// <summary>
    /// Held as a single string rather than a list, and null when no names were assigned.
    /// </summary>
    internal string _CANames = null;

    
    internal string Charset = null;

    #endregion
  }
}
