using System;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
// <summary>
///   The event arguments for the <see cref="WebFormRedirect"/> event of <see cref="WebForm"/>.
// </summary>
// <remarks>
///   The event arguments for the <see cref="WebFormRedirect"/> event of <see cref="WebForm"/>.
// </remarks>
public class WebFormRedirectEventArgs : System.EventArgs {
internal string Charset;

  // <summary>
  ///   The URL to which the HTTP request is redirected.
  // </summary>
  // <remarks>
  ///   This parameter will contain the Location header defined in RFC 2616.
  /// </remarks>
  public string Location {
    get { return _Location; }
  }
  /// <summary>
  /// The target taken from the Location header, as a string.
  /// </summary>
  internal string _Location;

  // <summary>
  ///   A boolean that indicates whether or not to follow the redirect.
  // </summary>
  // <remarks>
  ///   The user may handle the event and set the
  ///   <b>Accept</b> parameter to <b>true</b> or <b>false</b> based on the event parameters available.
  /// </remarks>
  public bool Accept {
    get { return _Accept; }
    // The only writable value here. The handler's choice decides whether the redirect is followed.
    set {            _Accept = value; }
  }
  /// <summary>
  /// A bool field starts false until the component or the handler sets it.
  /// </summary>
  internal bool _Accept;

  public WebFormRedirectEventArgs() { }
} // WebFormRedirectEventArgs
} // nsoftware.IPWorks
