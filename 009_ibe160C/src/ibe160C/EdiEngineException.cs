namespace ibe160C {
    // Engine error: a code and a text; the components wrap it in their public exceptions.
    internal class EdiEngineException : System.Exception {
        private int code;

        public EdiEngineException(int code, string message) : base(message) {
            this.code = code;
        }

        public EdiEngineException(System.Exception cause, int code, string message) : base(message, cause) {
            this.code = code;
        }

        public EdiEngineException(System.Exception cause) : base(G(cause), cause) {
            this.code = cause is EdiEngineException ? ((EdiEngineException)cause).code : 0;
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
    
        public EdiEngineException(System.Exception cause, string message) : base(message, cause) {
            this.code = cause is EdiEngineException ? ((EdiEngineException)cause).code : 0;
        }

        /// <summary>The text of any exception, with its type when asked.</summary>
        public static string U(System.Exception e, bool withType) {
            if (e == null) return "";
            return withType && !(e is EdiEngineException) ? e.GetType().Name + ": " + e.Message : e.Message;
        }
    }
}
