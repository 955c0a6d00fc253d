/*
 * Dkt subtype whose k casts the entry at index to DNy.
 */
using ipz220c;
namespace ipz220c {
    internal sealed class Dpm : Dkt {
        public DNy k(int index) {
            DNy item = (DNy) eio[index];
            return item;
        }
    }
}
