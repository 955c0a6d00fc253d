using System;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
// <summary>
///   The event arguments for the <see cref="WebFormConnected"/> event of <see cref="WebForm"/>.
// </summary>
// <remarks>
///   The event arguments for the <see cref="WebFormConnected"/> event of <see cref="WebForm"/>.
// </remarks>
public class WebFormConnectedEventArgs : System.EventArgs {
/// <summary>
/// Internal and set by the component along with the other fields; handlers cannot read it.
/// </summary>
internal string Charset;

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
  /// Filled before the event is raised. StatusCode has no setter, so handlers only read it.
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
  /// The server's reason text, kept as received. It may be null if the component never assigns it.
  /// </summary>
  internal string _Description;

  /// <summary>
  /// Fields keep their defaults, 0 and null, until the component assigns them.
  /// </summary>
  public WebFormConnectedEventArgs() { }
} // WebFormConnectedEventArgs
} // nsoftware.IPWorks
