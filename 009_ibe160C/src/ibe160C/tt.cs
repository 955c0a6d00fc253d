namespace ibe160C {
    // Error of the decryptor.
    internal sealed class tt : PA {
        public tt(int code, string message) : base(code, message) {
        }
    }
}
