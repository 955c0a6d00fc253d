/*
 * Holds a user name, an integer b and two key byte arrays, filled either by copying another
 * instance or by taking fields from an ipn60z user.
 */
namespace nsoftware.core {
    internal class ipn60au {
        // copyParams
        internal void a(ipn60au source) {
            // Copies references, so both objects then share the same arrays.
            iq = source.iq;
            b = source.b;
            c = source.c;
            d = source.d;
        }

        // processProtoParams
        internal void a(ipn60z user) {
            iq = user.c; //userName
            b = user.d;
            c = user.e; //auth key
            d = user.f; //priv key
        }

        internal byte[] iq = new byte[0]; /* userName */
        internal int b = 0;
        internal byte[] c = new byte[0]; /* auth key */
        internal byte[] d = new byte[0]; /* priv key */

        public ipn60au() { }
    }
}
