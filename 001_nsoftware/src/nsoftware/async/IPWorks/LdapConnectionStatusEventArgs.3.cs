using System;

namespace nsoftware.@async.IPWorks {

/// <summary>
///   This event fires every time a connection status changes. 
/// </summary>
public class LdapConnectionStatusEventArgs : EventArgs {

  /// <summary>
  /// Null unless the component assigns _ConnectionEvent before the event is raised.
  /// </summary>
  public string ConnectionEvent {
    get {
      return _ConnectionEvent;
    }
  }

  /// <summary>
  /// Defaults to 0 when _StatusCode is never assigned, so 0 alone does not show that a status was
  /// reported.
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
  /// Internal only and unused here; it starts null like the other string fields.
  /// </summary>
  internal string Charset = null;

  internal string _ConnectionEvent = null;

  internal int _StatusCode = 0;

  internal string _Description = null;

  // Constructor
  public LdapConnectionStatusEventArgs() {}

} // End class
} // End namespace
