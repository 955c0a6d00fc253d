using System;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
// <summary>
///   The event arguments for the <see cref="WebFormStatus"/> event of <see cref="WebForm"/>.
// </summary>
// <remarks>
///   The event arguments for the <see cref="WebFormStatus"/> event of <see cref="WebForm"/>.
// </remarks>
public class WebFormStatusEventArgs : System.EventArgs {
internal string Charset;

  // <summary>
  ///   The HTTP version of the response.
  // </summary>
  // <remarks>
  ///   This parameter contains the HTTP version of the response. This is a text string and
  ///   not a number.
  /// </remarks>
  public string HTTPVersion {
    get { return _HTTPVersion; }
  }
  /// <summary>
  /// Text such as "1.1", not a number. Compare it as a string.
  /// </summary>
  internal string _HTTPVersion;

  // <summary>
  ///   The status code.
  // </summary>
  // <remarks>
  ///   This parameter contains the HTTP response code. This is a three-digit code divided
  ///   into 3 classes:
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
  /// A three-digit code. Its first digit gives the class, for example 302 is a redirection.
  /// </summary>
  internal int _StatusCode;

  // <summary>
  ///   The message from the server.
  // </summary>
  // <remarks>
  ///   This parameter contains the HTTP response description.
  /// </remarks>
  public string Description {
    get { return _Description; }
  }
  /// <summary>
  /// The reason text that goes with StatusCode.
  /// </summary>
  internal string _Description;

  /// <summary>
  /// Fields keep their defaults until the component fills them.
  /// </summary>
  public WebFormStatusEventArgs() { }
} // WebFormStatusEventArgs
} // nsoftware.IPWorks
