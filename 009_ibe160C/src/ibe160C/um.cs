namespace ibe160C {
    // Base of the component engines: configuration settings through F(string).
    internal class um : uK {
        /// <summary>An empty byte array.</summary>
        public static readonly byte[] X = new byte[0];

        protected object context;
        private string charset = "utf-8";

        public um(object context) {
            this.context = context;
        }

        /// <summary>Character set of the texts the engine hands out.</summary>
        public string S() {
            return charset;
        }

        /// <summary>The object the engine synchronizes on.</summary>
        public object m() {
            return context;
        }

        /// <summary>Whether licensing is skipped for the calling process; it never is.</summary>
        public static bool T() {
            return false;
        }

        /// <summary>Reads ("Name") or sets ("Name=Value") a configuration setting.</summary>
        public string F(string setting) {
            return cs(new qz(setting));
        }

        /// <summary>Handles one configuration setting; the engines override it and pass on the rest.</summary>
        protected internal virtual string cs(qz setting) {
            throw new PA(101, "Unknown configuration setting: " + setting.N());
        }
    }
}
