/*
 * Abstract ibq42b subclass whose constructor gives the base a new object().
 */
namespace nsoftware.core {
internal abstract class ibq42fe : ibq42b {
    public ibq42fe() : base(new object()) {
    }

}

}
