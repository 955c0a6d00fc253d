using System;
using System.Net;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
// <summary>
///   The event arguments for the <see cref="WebFormSetCookie"/> event of <see cref="WebForm"/>.
// </summary>
// <remarks>
///   The event arguments for the <see cref="WebFormSetCookie"/> event of <see cref="WebForm"/>.
// </remarks>
public class WebFormSetCookieEventArgs : System.EventArgs {
/// <summary>
/// Internal and set by the component along with the other fields; handlers cannot read it.
/// </summary>
internal string Charset;

  // <summary>
  ///   The name of the cookie.
  // </summary>
  // <remarks>
  ///   This parameter contains the name of the Cookie.
  /// </remarks>
  public string Name {
    get { return _Name; }
  }
  internal string _Name;

  // <summary>
  ///   The value of the cookie.
  // </summary>
  // <remarks>
  ///   This parameter contains the value of the Cookie.
  /// </remarks>
  public string Value {
    get { return _Value; }
  }
  /// <summary>
  /// Kept as received. The name is in Name.
  /// </summary>
  internal string _Value;

  // <summary>
  ///   The expiration date for the cookie.
  // </summary>
  // <remarks>
  ///   This parameter defines the
  ///   expiration date/time for the Cookie. If not specified, the Cookie persists until the
  ///   user quits their browser.
  /// </remarks>
  public string Expires {
    get { return _Expires; }
  }
  /// <summary>
  /// Kept as a string, not parsed into a date. It may be empty when the server sets no expiry,
  /// which makes the cookie last for the session only.
  /// </summary>
  internal string _Expires;

  // <summary>
  ///   The Internet domain for which the cookie is valid.
  // </summary>
  // <remarks>
  ///   This parameter specifies the Internet domain for which the Cookie is valid.
  /// </remarks>
  public string Domain {
    get { return _Domain; }
  }
  internal string _Domain;

  // <summary>
  ///   The path within the domain for which the cookie is valid.
  // </summary>
  // <remarks>
  ///   This parameter specifies a subset of URLs to which the cookie applies. If not
  ///   specified, the path defaults to the path used for the cookie.
  /// </remarks>
  public string Path {
    get { return _Path; }
  }
  /// <summary>
  /// When not given by the server, it falls back to the path the cookie came from.
  /// </summary>
  internal string _Path;

  // <summary>
  ///   Indicates whether or not the cookie should be sent over a secure channel.
  // </summary>
  // <remarks>
  ///   This parameter (if True) specifies that the Cookie should only be transmitted over
  ///   secure channels. If not specified, it defaults to False, indicating that the Cookie
  ///   can be sent using any protocol.
  /// </remarks>
  public bool Secure {
    get { return _Secure; }
  }
  /// <summary>
  /// False unless the server marks the cookie secure, which allows it to be sent over any protocol.
  /// </summary>
  internal bool _Secure;

  /// <summary>
  /// Fields keep their defaults until the component fills them.
  /// </summary>
  public WebFormSetCookieEventArgs() { }
} // WebFormSetCookieEventArgs
} // nsoftware.IPWorks
