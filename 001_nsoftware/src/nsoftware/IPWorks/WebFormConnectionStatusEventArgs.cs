using System;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
// <summary>
///   The event arguments for the <see cref="WebFormConnectionStatus"/> event of <see cref="WebForm"/>.
// </summary>
// <remarks>
///   The event arguments for the <see cref="WebFormConnectionStatus"/> event of <see cref="WebForm"/>.
// </remarks>
public class WebFormConnectionStatusEventArgs : System.EventArgs {
/// <summary>
/// Internal and set by the component along with the other fields; handlers cannot read it.
/// </summary>
internal string Charset;

  // <summary>
  ///   A string representing the current state of the connection.
  // </summary>
  // <remarks>
  ///   This parameter represents a string describing the state of the current connection,
  ///   and will change depending on the authentication scheme, if any, that the server
  ///   requests.
  /// </remarks>
  public string ConnectionEvent {
    get { return _ConnectionEvent; }
  }
  /// <summary>
  /// The text changes with the authentication scheme the server requests, so a handler should not
  /// expect one fixed set of values.
  /// </summary>
  internal string _ConnectionEvent;

  // <summary>
  ///   The status code.
  // </summary>
  // <remarks>
  ///   This parameter contains the HTTP response code to the connection attempt. This is a
  ///   three-digit code divided into three classes:
  ///   1xx: Informational - Provides feedback while the request is being processed.
  ///   2xx: Success - Confirms successful reception, understanding, and acceptance of the
  ///   request.
  ///   3xx: Redirection - Indicates that further action is needed by the client to
  ///   fulfill the request.
  /// </remarks>
  public int StatusCode {
    get { return _StatusCode; }
  }
  /// <summary>
  /// Only meaningful together with ConnectionEvent. The same code can appear in several successive
  /// status events.
  /// </summary>
  internal int _StatusCode;

  // <summary>
  ///   The message from the server.
  // </summary>
  // <remarks>
  ///   This parameter contains the HTTP response description to the connection attempt.
  /// </remarks>
  public string Description {
    get { return _Description; }
  }
  /// <summary>
  /// Read-only to handlers, like the other values here.
  /// </summary>
  internal string _Description;

  /// <summary>
  /// Fields keep their defaults until the component fills them.
  /// </summary>
  public WebFormConnectionStatusEventArgs() { }
} // WebFormConnectionStatusEventArgs
} // nsoftware.IPWorks
