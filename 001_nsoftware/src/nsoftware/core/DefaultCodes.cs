/*
 * Assigns 0, 1 and 2 to a, b and c, once, before first use.
 */
namespace nsoftware.core {
  internal class DefaultCodes : ipw80a0 {
    static DefaultCodes() {
      a = 0;
      b = 1;
      c = 2;
    }
  }
}
