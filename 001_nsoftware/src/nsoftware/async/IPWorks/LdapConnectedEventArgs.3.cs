using System;

namespace nsoftware.@async.IPWorks {

/// <summary>
///   This event fires when a connection request is accepted by the server. 
/// </summary>
public class LdapConnectedEventArgs : EventArgs {

  /// <summary>
  /// Read-only; the value comes from the internal _StatusCode field, which stays 0 unless the
  /// component sets it before raising the event.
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
  /// Internal only and never read in this class; it starts null.
  /// </summary>
  internal string Charset = null;

  internal int _StatusCode = 0;

  internal string _Description = null;

  // Constructor
  public LdapConnectedEventArgs() {}

} // End class
} // End namespace
