namespace nsoftware.SecureBlackbox {
  using System;

  /// <summary>
  /// Only ErrorCode and Description are exposed, both read-only, so handlers can inspect the error
  /// but cannot change it. The fields stay internal so the raising code fills them in before the
  /// event fires.
  /// </summary>
  public class DcauthErrorEventArgs : EventArgs {
    #region Properties
    
    // <summary>
    /// <para>The respond code.</para>
    /// <para></para>
    /// <para>This value contains the raw protocol-level error code. For example, an HTTP communication error might be accompanied by a 401 or 403 Error Code.</para>
    /// </summary>
    public int ErrorCode {
      get {
        return _ErrorCode;
      }
    }

    /// <summary>
    /// Stays zero when no code was assigned.
    /// </summary>
    internal int _ErrorCode = 0;

    // <summary>
    /// <para>The detailed error message.</para>
    /// <para></para>
    /// <para>This parameter contains a detailed error message sent by the server. </para>
    /// </summary>
    public string Description {
      get {
        return _Description;
      }
    }

    internal string _Description = null;

    
    internal string Charset = null;

    #endregion
  }
}
