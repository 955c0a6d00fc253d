namespace ibe160C {
    // Error of a signature check, with the error that caused it.
    internal sealed class tS : EdiEngineException {
        public tS(System.Exception cause, int code, string message) : base(cause, code, message) {
        }
    }
}
