namespace ibe160C {
    // Licence object the licence providers hand to LicenseManager; holds the key bytes given.
    internal sealed class Y : System.ComponentModel.License {
        private byte[] key;

        /// <summary>A licence holding the key bytes given (a b or null: no key data).</summary>
        public Y(object data) {
            this.key = data as byte[];
        }

        public override string LicenseKey {
            get { return key == null ? null : System.Text.Encoding.Default.GetString(key).TrimEnd('\0'); }
        }

        public override void Dispose() {
            key = null;
        }
    }
}
