namespace ibe160C {
    // Error about a received file name (duplicate, illegal or empty).
    internal sealed class tb : EdiEngineException {
        public tb(int code, string message) : base(code, message) {
        }
    }
}
