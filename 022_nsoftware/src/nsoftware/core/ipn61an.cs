/*
 * Keeps a header (iu, iv, iw, d) and a list f of ipn61j entries, found by comparing their key
 * bytes in a linear scan, with the list size checked against g. a(ipn61p) copies the header, then
 * finds or creates the entry keyed by source.c and fills it from the source.
 */
namespace nsoftware.core {
using System;

using nsoftware.core.j2cs;

internal class ipn61an {
  internal nsoftware.core.j2cs.ipn61i iu = nsoftware.core.j2cs.ipn61i.a("");
  internal int iv = 0;
  internal byte[] iw = new byte[0];
  internal long d = 0;
  internal int e = 0;
  internal nsoftware.core.j2cs.ipn61f f = new nsoftware.core.j2cs.ipn61f();

  internal int g = 100;

  internal ipn61an(int capacity) {
    g = capacity;
  }

  // instance methods
  internal void a(ipn61p source) {
    iu = source.ix;
    iv = source.b;
    iw = source.g;
    d = source.h;

    a(source.c).a(source);
  }

  internal void a(ipn61j entry) {
    a(entry.it).a(entry);
  }

  internal int c(byte[] key) {
    int index;
    ipn61j entry;
    for (index = 0; index < f.a(); index++) {
      entry = (ipn61j)f.b(index);
      if (ipn61ai.a(entry.it, key))
        return index;
    }
    return -1;
  }

  internal ipn61j b(byte[] key) {
    int index = c(key);
    ipn61j entry = index != -1 ? (ipn61j)f.b(index) : null;
    return entry;
  }

  internal ipn61j a(byte[] key) {
    ipn61j entry = b(key);
    if (entry == null) {
      // With g = 100 and 100 entries, 101 > 100, so f.a(1) runs first and any exception it throws
      // is ignored. The new entry is blank, so c will not match it until a caller sets its key.
      if (f.a() + 1 > g) {
        try {
        f.a(1);
        }
        catch (Exception) {
        }
      }
      entry = new ipn61j();
      f.c(entry);
    }
    return entry;
  }
}
}
