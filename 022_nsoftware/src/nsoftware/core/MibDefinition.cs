/*
 * Holds a name, a value and an index whose default is -1.
 */
using System;
namespace nsoftware.core
{
    internal class MibDefinition {
        internal int Index = -1;

        internal string Name;

        internal string Value;
    }
}
