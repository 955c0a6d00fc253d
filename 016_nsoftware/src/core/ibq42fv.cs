/*
 * Abstract ibq42fa subclass whose constructor gives the base a new object().
 */
namespace nsoftware.core {
internal abstract class ibq42fv : ibq42fa {
    public ibq42fv() : base(new object()) {
    }

}

}
