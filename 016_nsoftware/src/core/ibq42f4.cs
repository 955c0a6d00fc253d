/*
 * Abstract ibq42ci subclass whose constructor gives the base a new object().
 */
namespace nsoftware.core {
internal abstract class ibq42f4 : ibq42ci {
    public ibq42f4() : base(new object()) {
    }

}

}
