using System;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
// <summary>
///   The event arguments for the <see cref="WebFormSSLStatus"/> event of <see cref="WebForm"/>.
// </summary>
// <remarks>
///   The event arguments for the <see cref="WebFormSSLStatus"/> event of <see cref="WebForm"/>.
// </remarks>
public class WebFormSSLStatusEventArgs : System.EventArgs {
internal string Charset;

  // <summary>
  ///   The message from the security layer on the client side.
  // </summary>
  // <remarks>
  ///   This is a message describing the state of the SSL connection.
  /// </remarks>
  public string Message {
    get { return _Message; }
  }
  /// <summary>
  /// Free text from the security layer, only for display or logging.
  /// </summary>
  internal string _Message;

  /// <summary>
  /// Fields keep their defaults until the component fills them.
  /// </summary>
  public WebFormSSLStatusEventArgs() { }
} // WebFormSSLStatusEventArgs
} // nsoftware.IPWorks
