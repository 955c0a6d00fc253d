/*
 * Holds a symbol's source name and module, with Slot starting at -1.
 */
using System.Runtime.CompilerServices;
namespace Records {
    internal sealed class SymbolInfo {
        internal string SourceName;
        internal string Module;
        internal int Slot = -1;
    }
}
