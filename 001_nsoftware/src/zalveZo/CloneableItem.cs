namespace zalveZo {
    internal sealed class CloneableItem : CFQ {
        public CloneableItem() {
        }
        /// <summary>
        /// Returns a shallow copy; reference-type fields stay shared with the original.
        /// </summary>
        public override object Clone() {
            return MemberwiseClone();
        }
    }
}
