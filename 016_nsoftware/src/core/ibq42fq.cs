/*
 * Abstract ibq42di subclass whose constructor gives the base a new object().
 */
namespace nsoftware.core {
internal abstract class ibq42fq : ibq42di {
    public ibq42fq() : base(new object()) {
    }

}

}
