/*
 * Holds one definition's label, syntax, type, value, description and index, linked upward through
 * Parent.
 */
using System;
using System.Runtime.CompilerServices;
namespace Records {
    internal sealed class MibDefinition2 {
        internal string Label, Syntax, Type;
        internal int Value;
        internal string Description;
        internal OidComponent2 Index;
        internal MibDefinition2 Parent;
        internal static char[] Separators;
    };
}
