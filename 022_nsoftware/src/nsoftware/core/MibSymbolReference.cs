/*
 * Holds a symbol name, its module and an index that starts at -1.
 */
using nsoftware.core.j2cs;

namespace nsoftware.core {
  internal class MibSymbolReference {
    internal ipn61i name;
    internal ipn61i module;
    internal int index = -1;
  }
}
