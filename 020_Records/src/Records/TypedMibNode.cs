/*
 * A MibNode2 created with Depth 4 and the lexer's module and source.
 */
using System.Runtime.CompilerServices;
namespace Records {
    internal sealed class TypedMibNode : MibNode2 {
        internal TypedMibNode(MibLexer lexer, string name) : base(lexer, name, 4) {
        }
    }
}
