/*
 * Exception built from a code, a message, or a message joined with data bytes, supplying fixed
 * text for code 476 when no message is set.
 */
namespace nsoftware.core {
using nsoftware.core.j2cs;


internal class WebDavException : ips62ep {
  internal WebDavException(ips62t message, byte[] data)
    : base(ips62t.a(message, ips62ee.b(data))) {
  }

  internal WebDavException(int code, ips62t message)
    : base(code, message) {
  }

  internal WebDavException(int code)
    : base(code, (ips62t)null) {
  }

  public override ips62t cc() {
    // A message already present is kept; codes other than 476 defer to base.cc().
    if (ej == null) {
      switch(ei) {
        case 476:
              ej = ips62t.a("Server did not return a locktokens value.");
          break;
        default:
          base.cc();
          break;
      }
    }

    return ej;
  }
}
}
