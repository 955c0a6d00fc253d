/*
 * Holds one shared static separator array, null until something assigns it.
 */
using nsoftware.Sys.Internal.Public;

namespace ScriptHosting
{
  internal sealed class SeparatorChars
  {
    internal static char[] Separators;
  }
}
