/*
 * Pairs an integer value with a name, chained to the next pair through next.
 */
using nsoftware.core.j2cs;

namespace nsoftware.core {
  internal class MibNamedNumber {
    internal int value;
    internal ipn61i name;
    internal MibNamedNumber next;
  }
}
