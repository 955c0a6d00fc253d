using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// Information about the errors during PGP key and keyring processing.
  /// </summary>
  public class PGPKeyManagerErrorEventArgs : EventArgs {
    /// <summary>
    /// Internal encoding of string values passed with this error event.
    /// </summary>
    internal String Charset;
    
    /// <summary>
    /// The error code.
    /// </summary>
    public int ErrorCode { get { return _ErrorCode; } }
    /// <summary>
    /// Error details are read-only for handlers and are filled in by the component.
    /// </summary>
    internal int _ErrorCode;
    
    /// <summary>
    /// The error description.
    /// </summary>
    public string Description { get { return _Description; } }
    internal string _Description;
    
  }
}
