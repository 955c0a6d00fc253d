/*
 * A read-only window over ha, from position b up to but not including hb. Every read passes b to
 * ha.b first, so reads do not depend on where earlier use of ha left it.
 */
namespace nsoftware.core;

internal class ipz60az : global::nsoftware.core.j2cs.ipz60m {
  internal global::nsoftware.core.j2cs.ipz60f ha;
  internal long b;
  internal long hb;
  
  public override int e() {
    int available = (int) (hb - b);
    return available;
  }
  
  public override int c() {
    int result;
    if (b == hb) {
      result = -1;
    } else {
      long position = b;
      b = position + 1;
      ha.b(position);
      result = ha.a() & 255;
    }
    return result;
  }
  
  public override int a(byte[] buffer, int offset, int count) {
    // Reads are clamped to what is left: with b at 100 and hb at 150, a request for 80 reads at
    // most 50, and at the end the result is -1.
    if (count > hb - b) {
      count = (int) (hb - b);
      if (count == 0) {
        return -1;
      }
    }
    ha.b(b);
    int read = ha.b(buffer, offset, count);
    if (read > 0) {
      b += count;
    }
    return read;
  }
}
