/*
 * Dkt subtype whose Q casts the entry at index to Dbk.
 */
using ipz220c;
namespace ipz220c {
    internal sealed class DpL : Dkt {
        public Dbk Q(int index) {
            Dbk item = (Dbk) eio[index];
            return item;
        }
    }
}
