/*
 * Declares an empty sealed subclass of CFQ that adds no members.
 */
namespace zalveZo {
    internal sealed class DerivedEntry : CFQ {
        public DerivedEntry() {
        }
    }
}
