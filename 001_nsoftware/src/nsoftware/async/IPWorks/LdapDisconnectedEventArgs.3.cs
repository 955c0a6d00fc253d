using System;

namespace nsoftware.@async.IPWorks {

/// <summary>
///   This event fires when a connection is closed. 
/// </summary>
public class LdapDisconnectedEventArgs : EventArgs {

  /// <summary>
  /// Read-only copy of _StatusCode, which defaults to 0 if the component leaves it unset.
  /// </summary>
  public int StatusCode {
    get {
      return _StatusCode;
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

  internal int _StatusCode = 0;

  internal string _Description = null;

  // Constructor
  public LdapDisconnectedEventArgs() {}

} // End class
} // End namespace
