namespace ibe160C {
    // Error of the decompressor.
    internal sealed class tr : EdiEngineException {
        public tr(int code, string message) : base(code, message) {
        }
    }
}
