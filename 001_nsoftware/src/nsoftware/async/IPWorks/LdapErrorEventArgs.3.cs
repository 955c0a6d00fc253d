using System;

namespace nsoftware.@async.IPWorks {

/// <summary>
///   This event fires when the connection encounters an error. 
/// </summary>
public class LdapErrorEventArgs : EventArgs {

  /// <summary>
  /// Read-only; _ErrorCode starts at 0, so a handler sees 0 if no code was assigned.
  /// </summary>
  public int ErrorCode {
    get {
      return _ErrorCode;
    }
  }

  public string Description {
    get {
      return _Description;
    }
  }

  /// <summary>
  /// Internal only and never read within this class.
  /// </summary>
  internal string Charset = null;

  internal int _ErrorCode = 0;

  internal string _Description = null;

  // Constructor
  public LdapErrorEventArgs() {}

} // End class
} // End namespace
