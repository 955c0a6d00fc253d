/*
 * Gives message texts for four MIME coding error codes. dx() fills h on the first request and
 * returns that same value on later calls. Any other code is passed on to ibq42ez.
 */
using nsoftware.core.j2cs;
using Microsoft.VisualBasic;

namespace nsoftware.core {
/**
    <summary>The exception that is thrown when an MIME error occurs.</summary>
*/
internal class MimeException : ibq42ez
{
  internal MimeException(int err, ibq42d e) : base (err, e) {}
  internal MimeException(int err) : base (err, null) {}

  public const int IB_ENCODINGSEQUENCEERROR = 445;
  public const int IB_DECODINGSEQUENCEERROR = 446;
  public const int IB_NODATAERROR	   = 447;
  public const int IB_UNSUPPORTEDVERSION = 305;
  

  public override ibq42d dx() { 
    if (h == null) {
      switch(g) {
        case IB_ENCODINGSEQUENCEERROR :
          h = ibq42d.a("Error encoding.");
          break;
        case IB_DECODINGSEQUENCEERROR :
          h = ibq42d.a("Error decoding.");
          break;
        case IB_NODATAERROR :
          h = ibq42d.a("No more data.");
          break; 
        case IB_UNSUPPORTEDVERSION:
          h = ibq42d.a("Unsupported version.");
          break; 
        default :
          break;
      }
      // For any code outside the four cases, base.dx() is called, and h is returned as it then
      // stands.
      if (h == null) base.dx(); // default case
    }
    return h;
  }
}
}
