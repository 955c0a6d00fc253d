/*
 * Pairs one Thn with one Tha, both stored as given by the constructor.
 */
namespace sbx240M
{
    internal sealed class TDB
    {
        protected Thn Primary;
        protected Tha Secondary;

        public TDB(Thn primary, Tha secondary)
        {
            Primary = primary;
            Secondary = secondary;
        }
    }
}
