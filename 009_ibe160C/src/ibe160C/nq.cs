namespace ibe160C {
    // Certificate engine object behind the public Certificate: holds the certificate's DER bytes.
    internal class nq : uK {
        private byte[] encoded;

        public nq(byte[] encoded) {
            this.encoded = encoded == null ? um.X : encoded;
        }

        /// <summary>The certificate Base64 encoded; "" when there is none.</summary>
        public string R() {
            return encoded.Length == 0 ? "" : System.Convert.ToBase64String(encoded);
        }
    }
}
