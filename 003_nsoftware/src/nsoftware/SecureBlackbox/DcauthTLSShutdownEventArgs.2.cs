namespace nsoftware.SecureBlackbox {
  using System;

  /// <summary>
  /// Only the host is reported, and handlers cannot change it. The field stays null unless the
  /// raising code assigns it.
  /// </summary>
  public class DcauthTLSShutdownEventArgs : EventArgs {
    #region Properties
    
    // <summary>
    /// <para>The name of the host that initiates the shutdown.</para>
    /// <para></para>
    /// <para>This event signals you that the host has decided to revoke the current secure connection and revert to plaintext communications.</para>
    /// </summary>
    public string Host {
      get {
        return _Host;
      }
    }

    internal string _Host = null;

    
    internal string Charset = null;

    #endregion
  }
}
