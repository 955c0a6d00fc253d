namespace ipc220m {
    internal sealed class CodedError : WyQ {
        /// <summary>
        /// Passes the code and message unchanged to the base constructor.
        /// </summary>
        public CodedError(int code, string message) : base(code, message) {
        }
    }
}
