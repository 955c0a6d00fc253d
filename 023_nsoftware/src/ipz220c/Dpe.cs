/*
 * Dkt subtype whose V casts the entry at index to DbO.
 */
using ipz220c;
namespace ipz220c {
    internal sealed class Dpe : Dkt {
        public DbO V(int index) {
            DbO item = (DbO) eio[index];
            return item;
        }
    }
}
