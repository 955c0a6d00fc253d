/*
 * Abstract ibq42a7 subclass whose constructor gives the base a new object().
 */
namespace nsoftware.core {
internal abstract class ibq42f0 : ibq42a7 {
    public ibq42f0() : base(new object()) {
    }

}

}
