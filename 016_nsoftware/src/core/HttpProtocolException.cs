/*
 * Maps HTTP-related error codes to fixed message texts. The text is built lazily in dx() the first
 * time it is asked for and then kept in h. The constructors only forward the code and an optional
 * inner value to ibq42cf.
 */
using System;
using nsoftware.core.j2cs;
using Microsoft.VisualBasic;

namespace nsoftware.core {
/**
    <summary>The exception that is thrown when an http error occurs.</summary>
*/
internal class HttpProtocolException : ibq42cf
{
  internal HttpProtocolException(int err, ibq42d e) : base (err, e) {}
  internal HttpProtocolException(int err) : base (err, null) {}

  public const int IB_SERVER_NOT_FOUND = 151;
  public const int IB_MISSING_HOST = 152;
  public const int IB_INVALID_URI_SCHEME = 153;
  /// <summary>
  /// Shares the value 153 with IB_INVALID_URI_SCHEME, so code 153 always gets the URLScheme-invalid
  /// text in dx().
  /// </summary>
  public const int IB_UNSUPPORTED_URI_SCHEME = 153;
  public const int IB_BUSY = 143; /*Busy */
  public const int IB_RANGE_NOT_FOUND = 155;
  public const int IB_COOKIE_NOT_FOUND = 156;
  
  public override ibq42d dx() { 
    if (h == null) {
      switch(g) {
        case IB_SERVER_NOT_FOUND :
          h = ibq42d.a("HTTP protocol error.");
          break;
        case IB_MISSING_HOST :
          h = ibq42d.a("No server specified in URL.");
          break;
        case IB_INVALID_URI_SCHEME :
          h = ibq42d.a("Specified URLScheme is invalid.");
          break;
        case IB_BUSY :
          h = ibq42d.a("Busy performing other action.");
          break;
        case IB_RANGE_NOT_FOUND :
          h = ibq42d.a("Range operation is not supported by server. Set range to empty to retrieve the entire page."); 
          break;
        case IB_COOKIE_NOT_FOUND :
          h = ibq42d.a("Invalid cookie index.");
          break; 
        default :
          break;
      }
      // Reached for a code with no case, such as 154; base.dx() is called here, but its return
      // value is not stored.
      if (h == null) base.dx(); // default case
    }
    return h;
  }
}
}
