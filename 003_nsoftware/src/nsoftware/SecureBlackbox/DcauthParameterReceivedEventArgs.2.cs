namespace nsoftware.SecureBlackbox {
  using System;

  /// <summary>
  /// Name and Value are read-only to handlers. Each stays null unless the raising code assigns it
  /// before firing.
  /// </summary>
  public class DcauthParameterReceivedEventArgs : EventArgs {
    #region Properties
    
    // <summary>
    /// <para>Parameter name.</para>
    /// <para></para>
    /// <para>This property holds the name of the received parameter.</para>
    /// </summary>
    public string Name {
      get {
        return _Name;
      }
    }

    internal string _Name = null;

    // <summary>
    /// <para>Parameter value.</para>
    /// <para></para>
    /// <para>This property carries the value of the received parameter.</para>
    /// </summary>
    public string Value {
      get {
        return _Value;
      }
    }

    internal string _Value = null;

    
    internal string Charset = null;

    #endregion
  }
}
