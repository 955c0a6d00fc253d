namespace ibe160C {
    // Running hash by algorithm name.
    internal sealed class RunningHash {
        private string name;
        private System.Security.Cryptography.HashAlgorithm hash;

        public RunningHash(string name) {
            this.name = name;
            w();
        }

        /// <summary>Starts over.</summary>
        public void w() {
            hash = CryptoFactory.h(name);
        }

        /// <summary>Adds length bytes of data from offset.</summary>
        public void f(byte[] data, int offset, int length) {
            hash.TransformBlock(data, offset, length, null, 0);
        }

        /// <summary>Adds all bytes of data.</summary>
        public void q(byte[] data) {
            f(data, 0, data.Length);
        }

        /// <summary>The hash of the data added.</summary>
        public byte[] S() {
            hash.TransformFinalBlock(um.X, 0, 0);
            return hash.Hash;
        }

        /// <summary>Hash of data with the named algorithm.</summary>
        public static byte[] P(string name, byte[] data) {
            return CryptoFactory.h(name).ComputeHash(data);
        }

        /// <summary>SHA-1 hash of data.</summary>
        public static byte[] F(byte[] data) {
            return P("sha1", data);
        }
    }
}
