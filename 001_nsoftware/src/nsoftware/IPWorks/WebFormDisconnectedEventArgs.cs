using System;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
// <summary>
///   The event arguments for the <see cref="WebFormDisconnected"/> event of <see cref="WebForm"/>.
// </summary>
// <remarks>
///   The event arguments for the <see cref="WebFormDisconnected"/> event of <see cref="WebForm"/>.
// </remarks>
public class WebFormDisconnectedEventArgs : System.EventArgs {
/// <summary>
/// Internal and set by the component along with the other fields; handlers cannot read it.
/// </summary>
internal string Charset;

  // <summary>
  ///   The status code.
  // </summary>
  // <remarks>
  ///   This parameter contains the HTTP response code to the disconnection attempt. This
  ///   is a three-digit code divided into three classes:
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
  /// Filled before the event is raised. It is 0 unless the component assigns a code.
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
  /// The reason text from the server. It may be null when no text was assigned.
  /// </summary>
  internal string _Description;

  /// <summary>
  /// Fields keep their defaults until the component fills them.
  /// </summary>
  public WebFormDisconnectedEventArgs() { }
} // WebFormDisconnectedEventArgs
} // nsoftware.IPWorks
