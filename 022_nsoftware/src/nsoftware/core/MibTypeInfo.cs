/*
 * Describes a named type with its module, tag, display hint and named numbers, linked to the next
 * entry through next.
 */
using nsoftware.core.j2cs;

namespace nsoftware.core {
  internal class MibTypeInfo {
    internal ipn61i name;
    internal ipn61i typeName;
    internal ipn61i moduleName;
    internal int tag;
    internal ipn61i displayHint;
    internal MibNamedNumber namedNumbers;
    internal MibTypeInfo next;
  }
}
