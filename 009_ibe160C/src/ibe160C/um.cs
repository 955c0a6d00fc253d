namespace ibe160C {
    // Base of the component engines (components themselves): configuration settings through Config(string).
    internal class um : System.ComponentModel.Component {
        /// <summary>An empty byte array.</summary>
        public static readonly byte[] X = new byte[0];

        /// <summary>The carriage return that ends OFTP commands.</summary>
        public static readonly byte[] K = new byte[] { 13 };

        /// <summary>A line end.</summary>
        public static readonly byte[] acy = new byte[] { 13, 10 };

        /// <summary>A line end, as text.</summary>
        public static readonly string acz = "\r\n";

        /// <summary>The end of a header block.</summary>
        public static readonly byte[] Y = new byte[] { 13, 10, 13, 10 };

        /// <summary>Whether only FIPS-approved algorithms are used; they are not restricted here.</summary>
        public static readonly bool adb = false;

        /// <summary>The object the engine synchronizes on and shares its settings through.</summary>
        protected internal object adf;

        /// <summary>Codec of the MIME header texts the engine reads.</summary>
        protected internal MimeHeaderCodec U = new MimeHeaderCodec(false);

        private bool internalSecurity = true;
        private string charset = "utf-8";

        public um(object context) {
            this.adf = context;
        }

        /// <summary>Character set of the texts the engine hands out.</summary>
        public string GetCharset() {
            return charset;
        }

        /// <summary>The object the engine synchronizes on.</summary>
        public object GetSyncRoot() {
            return adf;
        }

        /// <summary>Whether the built-in security code is used (not an outside crypto API).</summary>
        public bool l() {
            return internalSecurity;
        }

        /// <summary>Sets whether the built-in security code is used.</summary>
        public void q(bool value) {
            internalSecurity = value;
        }

        /// <summary>The settings object the engine shares with the engines it creates.</summary>
        public object cp() {
            return adf;
        }

        /// <summary>Takes the settings object of the engine that created this one.</summary>
        public void a(object settings) {
            if (settings != null) adf = settings;
        }

        /// <summary>Reports an error; the engines that own an event sink pass it on.</summary>
        public virtual void FireError(int code, string description) {
        }

        /// <summary>Sets the object the engine synchronizes on.</summary>
        public void P(object value) {
            adf = value;
        }

        /// <summary>Compares two names, case ignored (0: equal).</summary>
        public int g(string a, string b) {
            return string.Compare(a, b, System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Whether licensing is skipped for the calling process; it never is.</summary>
        public static bool T() {
            return false;
        }

        /// <summary>Reads ("Name") or sets ("Name=Value") a configuration setting.</summary>
        public string Config(string setting) {
            return cs(new qz(setting));
        }

        /// <summary>Handles one configuration setting; the engines override it and pass on the rest.</summary>
        protected internal virtual string cs(qz setting) {
            throw new EdiEngineException(101, "Unknown configuration setting: " + setting.N());
        }
    }
}
