/*
 * Holds one user's record: header fields ix, b, g and h, and entry fields c, d, e and f. a(ipn61j)
 * is the reverse of ipn61j.a(ipn61p). a(ipn61an) copies the store's header and only its entry at
 * position 0.
 */
namespace nsoftware.core {
using nsoftware.core.j2cs;

internal class ipn61p {

  internal nsoftware.core.j2cs.ipn61i ix = nsoftware.core.j2cs.ipn61i.a("");
  internal int b = 0;
  internal byte[] c = new byte[0];
  internal int d = 0;
  internal byte[] e = new byte[0];
  internal byte[] f = new byte[0];
  internal byte[] g = new byte[0];
  internal long h = 0;

  // instance methods
  internal nsoftware.core.j2cs.ipn61i a() {
    nsoftware.core.j2cs.ipn61i result = ipn61h.b(c);
    return result;
  }

  internal void a(ipn61j entry) {
    c = entry.it;
    d = entry.b;
    e = entry.c;
    f = entry.d;
  }

  internal void a(ipn61an source) {
    ix = source.iu;
    b = source.iv;
    g = source.iw;
    h = source.d;

    a((ipn61j)source.f.b(0));
  }
}
}
