using System.Collections;

namespace MibParsing
{
    /// <summary>List of parsed MIB items (nodes, names, values).</summary>
    internal class NodeList : ArrayList
    {
        internal int P() { return Count; }
        internal object I(int index) { return this[index]; }
        internal object c(int index) { return this[index]; }
        internal void v(object item) { Add(item); }
        internal void x(int index) { RemoveAt(index); }
        internal void n(NodeList items) { AddRange(items); }
    }
}
