/*
 * Holds shared static values: zero-filled byte arrays of 12 and 8 bytes, seven object identifiers
 * (six siblings ending .1.0 to .6.0, plus one more) and an ipn61aj instance.
 */
namespace nsoftware.core {
using nsoftware.core.j2cs;

internal class ipn61aq {
  internal static byte[] a = new byte[12];
  internal static byte[] b = new byte[8];
  internal static nsoftware.core.j2cs.ipn61i c = nsoftware.core.j2cs.ipn61i.a("1.3.6.1.6.3.15.1.1.1.0");
  internal static nsoftware.core.j2cs.ipn61i d = nsoftware.core.j2cs.ipn61i.a("1.3.6.1.6.3.15.1.1.2.0");
  internal static nsoftware.core.j2cs.ipn61i e = nsoftware.core.j2cs.ipn61i.a("1.3.6.1.6.3.15.1.1.3.0");
  internal static nsoftware.core.j2cs.ipn61i f = nsoftware.core.j2cs.ipn61i.a("1.3.6.1.6.3.15.1.1.4.0");
  internal static nsoftware.core.j2cs.ipn61i g = nsoftware.core.j2cs.ipn61i.a("1.3.6.1.6.3.15.1.1.5.0");
  internal static nsoftware.core.j2cs.ipn61i h = nsoftware.core.j2cs.ipn61i.a("1.3.6.1.6.3.15.1.1.6.0");
  internal static nsoftware.core.j2cs.ipn61i i = nsoftware.core.j2cs.ipn61i.a("1.3.6.1.6.3.18.3.0");
  internal static ipn61aj j = new ipn61aj();

  static ipn61aq() {
    // The static constructor calls j.d() once, before any static member is first used, and drops
    // any ipn61at thrown there.
    try { j.d(); } catch (ipn61at) { }
  }
}
}
