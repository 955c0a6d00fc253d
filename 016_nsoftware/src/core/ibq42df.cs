/*
 * Derives from ibq42ao. da and db have empty bodies, so calling them has no effect.
 */
namespace nsoftware.core {
internal class ibq42df : ibq42ao {
    public void da(nsoftware.core.j2cs.ibq42d value) {
    }

    public void db(byte[] data, nsoftware.core.j2cs.ibq42d first, nsoftware.core.j2cs.ibq42d second, nsoftware.core.j2cs.ibq42d third, bool[] flags) {
    }

    public ibq42df () : base() {
    }
}

}
