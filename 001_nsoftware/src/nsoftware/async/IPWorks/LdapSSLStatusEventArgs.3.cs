using System;

namespace nsoftware.@async.IPWorks {

/// <summary>
///   This event is fired to show the progress of the SSL/TLS handshake. 
/// </summary>
public class LdapSSLStatusEventArgs : EventArgs {

  /// <summary>
  /// The only public value on this event; it is null if _Message was never assigned.
  /// </summary>
  public string Message {
    get {
      return _Message;
    }
  }

  /// <summary>
  /// Internal only and never read here.
  /// </summary>
  internal string Charset = null;

  internal string _Message = null;

  // Constructor
  public LdapSSLStatusEventArgs() {}

} // End class
} // End namespace
