using System;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
// <summary>
///   The event arguments for the <see cref="WebFormError"/> event of <see cref="WebForm"/>.
// </summary>
// <remarks>
///   The event arguments for the <see cref="WebFormError"/> event of <see cref="WebForm"/>.
// </remarks>
public class WebFormErrorEventArgs : System.EventArgs {
internal string Charset;

  // <summary>
  ///   The code associated with the error.
  // </summary>
  // <remarks>
  ///   This parameter contains the code for the error.
  /// </remarks>
  public int ErrorCode {
    get { return _ErrorCode; }
  }
  /// <summary>
  /// Numeric code. Description holds the readable form of the same error.
  /// </summary>
  internal int _ErrorCode;

  // <summary>
  ///   The description of the error.
  // </summary>
  // <remarks>
  ///   This parameter contains a more detailed description of the error.
  /// </remarks>
  public string Description {
    get { return _Description; }
  }
  /// <summary>
  /// More detailed text for ErrorCode; read-only to handlers.
  /// </summary>
  internal string _Description;

  /// <summary>
  /// Fields keep their defaults until the component fills them.
  /// </summary>
  public WebFormErrorEventArgs() { }
} // WebFormErrorEventArgs
} // nsoftware.IPWorks
