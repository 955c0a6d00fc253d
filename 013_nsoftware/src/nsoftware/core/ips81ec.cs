/*
 * The static constructor sets a, b and c to 0, 1 and 2, once, before the class is first used.
 */
using nsoftware.core;
namespace nsoftware.core {
internal class ips81ec : ips81em {
  static ips81ec() {
    a = 0;
    b = 1;
    c = 2;
  }
}
}
