/*
 * Holds a flat set of settings with no behaviour: five integers, six boolean flags and one string,
 * all reachable from the assembly and from derived types.
 */
namespace taltalin
{
    internal sealed class MessageSettings
    {
        protected internal int Value1;
        protected internal int Value2;
        protected internal bool Flag1;
        protected internal int Value3;
        protected internal bool Flag2;
        protected internal bool Flag3;
        protected internal bool Flag4;
        protected internal string Text;
        protected internal int Value4;
        protected internal int Value5;
        protected internal bool Flag5;
        protected internal bool Flag6;
    }
}
