/*
 * Dkt subtype whose L casts the entry at key to DNA.
 */
using ipz220c;
namespace ipz220c {
    internal sealed class Dpf : Dkt {
        public DNA L(int key) {
            DNA item = (DNA) eio[key];
            return item;
        }
    }
}
