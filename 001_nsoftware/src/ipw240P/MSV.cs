/*
 * Holds one private-key bag's local key ID, friendly name and key.
 */
namespace ipw240P {
    internal sealed class MSV {
        internal string F = "";
        internal string u = "";
        internal MLW Q = null;
        internal MLk wwi = null;
        public MSV() {
        }
    }
}
