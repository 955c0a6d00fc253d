namespace ibe160C {
    // Key transport with keys other than RSA.
    internal static class th {
        /// <summary>Decrypts an encrypted content key with the private key; only RSA keys can do it here.</summary>
        public static byte[] j(byte[] encryptedKey, System.Security.Cryptography.AsymmetricAlgorithm key, string keyAlgorithm) {
            System.Security.Cryptography.RSA rsa = key as System.Security.Cryptography.RSA;
            if (rsa == null) throw new EdiEngineException(194, "Unsupported key algorithm for key transport (OID: " + keyAlgorithm + ").");
            return rsa.Decrypt(encryptedKey, System.Security.Cryptography.RSAEncryptionPadding.Pkcs1);
        }
    }
}
