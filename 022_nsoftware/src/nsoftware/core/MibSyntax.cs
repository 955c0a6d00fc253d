/*
 * Describes a type by name, base type, display hint, type code and constraint. It links enumerated
 * values and a base MibSyntax.
 */
using System;
namespace nsoftware.core
{
    internal class MibSyntax {
        internal string Name;

        internal string BaseType;

        internal string DisplayHint;

        internal int TypeCode;

        internal string Constraint;

        /// <summary>
        /// Head of a MibNamedNumber list; Format renders the whole chain.
        /// </summary>
        internal MibNamedNumber Enumerations;

        internal MibSyntax BaseSyntax;
    }
}
