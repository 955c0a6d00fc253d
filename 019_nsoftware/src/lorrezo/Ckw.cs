namespace lorrezo {
    internal sealed class Ckw : oeJ {
        /// <summary>
        /// Passes code and message unchanged to the oeJ constructor and adds no state of its own.
        /// </summary>
        public Ckw(int code, string message) : base(code, message) {
        }
    }
}
