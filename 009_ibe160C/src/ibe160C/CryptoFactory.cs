namespace ibe160C {
    // Factory of the .NET crypto objects the engines use.
    internal static class CryptoFactory {
        private static readonly System.Security.Cryptography.RandomNumberGenerator Random = System.Security.Cryptography.RandomNumberGenerator.Create();

        /// <summary>count random bytes.</summary>
        public static byte[] e(int count) {
            byte[] data = new byte[count];
            Random.GetBytes(data);
            return data;
        }

        /// <summary>Fills the array with random bytes.</summary>
        public static void G(byte[] data) {
            Random.GetBytes(data);
        }

        /// <summary>Hash algorithm by name (md5, sha1, sha-224 is not offered, sha-256, sha-384, sha-512).</summary>
        public static System.Security.Cryptography.HashAlgorithm h(string name) {
            switch (Pb.e(name ?? "").ToLower()) {
                case "md5": return System.Security.Cryptography.MD5.Create();
                case "sha1": return System.Security.Cryptography.SHA1.Create();
                case "sha256": return System.Security.Cryptography.SHA256.Create();
                case "sha384": return System.Security.Cryptography.SHA384.Create();
                case "sha512": return System.Security.Cryptography.SHA512.Create();
            }
            throw new EdiEngineException(501, "Unsupported hash algorithm: " + name);
        }

        /// <summary>The hash of the data given to the algorithm so far (its final block done).</summary>
        public static byte[] y(System.Security.Cryptography.HashAlgorithm hash) {
            return hash.Hash;
        }

        /// <summary>Symmetric algorithm by name (3des, des, rc2, aes).</summary>
        public static System.Security.Cryptography.SymmetricAlgorithm Q(string name) {
            switch (name) {
                case "3des": return System.Security.Cryptography.TripleDES.Create();
                case "des": return System.Security.Cryptography.DES.Create();
                case "rc2": return System.Security.Cryptography.RC2.Create();
                case "aes": return System.Security.Cryptography.Aes.Create();
            }
            throw new EdiEngineException(501, "Unsupported encryption algorithm: " + name);
        }

        /// <summary>Sets the padding of the algorithm.</summary>
        public static void t(System.Security.Cryptography.SymmetricAlgorithm algorithm, System.Security.Cryptography.PaddingMode padding) {
            algorithm.Padding = padding;
        }

        /// <summary>RSA-decrypts data with the private key, PKCS#1 v1.5 or OAEP (SHA-1, or the hash named).</summary>
        public static byte[] Q(System.Security.Cryptography.RSAParameters key, byte[] data, bool oaep, byte[] label, string hashName, string maskHashName) {
            using (System.Security.Cryptography.RSA rsa = System.Security.Cryptography.RSA.Create()) {
                rsa.ImportParameters(key);
                if (!oaep) return rsa.Decrypt(data, System.Security.Cryptography.RSAEncryptionPadding.Pkcs1);
                string hash = string.IsNullOrEmpty(hashName) ? "SHA1" : CmsOidNames.w(hashName);
                return rsa.Decrypt(data, System.Security.Cryptography.RSAEncryptionPadding.CreateOaep(new System.Security.Cryptography.HashAlgorithmName(hash)));
            }
        }
    
        /// <summary>Size of the algorithm's hash in bytes.</summary>
        public static int C(System.Security.Cryptography.HashAlgorithm hash) {
            return hash.HashSize / 8;
        }

        /// <summary>Public-key algorithm by name (RSA, DSA, ECDsa).</summary>
        public static System.Security.Cryptography.AsymmetricAlgorithm D(string name) {
            System.Security.Cryptography.AsymmetricAlgorithm algorithm = System.Security.Cryptography.AsymmetricAlgorithm.Create(name);
            if (algorithm == null) throw new EdiEngineException(501, "Unsupported public-key algorithm: " + name);
            return algorithm;
        }
    }
}
