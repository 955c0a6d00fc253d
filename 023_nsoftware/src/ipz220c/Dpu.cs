/*
 * Dkt subtype whose Q casts the entry at index to DNp.
 */
using ipz220c;
namespace ipz220c {
    internal sealed class Dpu : Dkt {
        public DNp Q(int index) {
            DNp item = (DNp) eio[index];
            return item;
        }
    }
}
