/*
 * Gives a sealed item a Clone that returns a shallow, field-by-field copy.
 */
namespace lorrezo {
    internal sealed class CloneableItem : oCo {
        public CloneableItem()
            : base() {
        }
        public override object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
