namespace nsoftware.InEDI {
    /// <summary>The EDI (or other) data of a message; wraps the engine's object Ivx.</summary>
    public sealed class EDIData {
        private ibe160C.Ivx obj;

        internal EDIData(ibe160C.Ivx obj) {
            this.obj = obj;
        }

        internal ibe160C.Ivx Unwrap() {
            return obj;
        }
    }
}
