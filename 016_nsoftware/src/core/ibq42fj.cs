/*
 * Abstract ibq42a5 subclass whose constructor gives the base a new object().
 */
namespace nsoftware.core {
internal abstract class ibq42fj : ibq42a5 {
    public ibq42fj() : base(new object()) {
    }

}

}
