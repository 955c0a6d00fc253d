/*
 * Keeps one Qai and one Qam value together; only the constructor assigns them.
 */
namespace sbx220w
{
    internal sealed class ObjectPair
    {
        protected Qai primary;

        protected Qam secondary;
        public ObjectPair(Qai primaryValue, Qam secondaryValue)
        {
            primary = primaryValue;
            secondary = secondaryValue;
        }
    }
}
