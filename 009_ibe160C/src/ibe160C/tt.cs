namespace ibe160C {
    // Error of the decryptor.
    internal sealed class tt : EdiEngineException {
        public tt(int code, string message) : base(code, message) {
        }
    }
}
