/*
 * Holds one keyed entry: key bytes it, an int b and two byte arrays c and d. Both a overloads copy
 * array references, so the arrays are shared with the source object.
 */
namespace nsoftware.core {
using nsoftware.core.j2cs;

internal class ipn61j {

  internal byte[] it = new byte[0];
  internal int b = 0;
  internal byte[] c = new byte[0];
  internal byte[] d = new byte[0];

  internal void a(ipn61j other) {
    it = other.it;
    b = other.b;
    c = other.c;
    d = other.d;
  }
  internal void a(ipn61p source) {
    it = source.c;
    b = source.d;
    c = source.e;
    d = source.f;
  }
}
}
