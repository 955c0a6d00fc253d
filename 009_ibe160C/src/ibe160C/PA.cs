namespace ibe160C {
    // Engine error: a code and a text; the components wrap it in their public exceptions.
    internal class PA : System.Exception {
        private int code;

        public PA(int code, string message) : base(message) {
            this.code = code;
        }

        public PA(System.Exception cause, int code, string message) : base(message, cause) {
            this.code = code;
        }

        public PA(System.Exception cause) : base(G(cause), cause) {
            this.code = cause is PA ? ((PA)cause).code : 0;
        }

        /// <summary>Error code.</summary>
        public int U() {
            return code;
        }

        /// <summary>Error text.</summary>
        public string w() {
            return Message;
        }

        /// <summary>The text of any exception.</summary>
        public static string G(System.Exception e) {
            return e == null ? "" : e.Message;
        }
    }
}
