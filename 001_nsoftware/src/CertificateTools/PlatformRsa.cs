using System;
using System.Security.Cryptography;

namespace CertificateTools
{
    /// <summary>
    /// The platform RSA engine (FIPS and platform modes): the framework's RSA (CNG on Windows).
    /// Signatures are PKCS #1 v1.5 over a DigestInfo-wrapped hash or PSS; OAEP takes the hash the
    /// platform offers and no label.
    /// </summary>
    internal class PlatformRsa : IRsaProvider
    {
        private RSA rsa;
        private RSAParameters parameters;

        private RSA Engine()
        {
            if (rsa == null)
            {
                rsa = ByteConstants.IsWindows() && Type.GetType("Mono.Runtime") == null ? (RSA)new RSACng() : RSA.Create();
            }
            return rsa;
        }

        public void ImportParameters(RSAParameters value)
        {
            parameters = value;
            Engine().ImportParameters(value);
        }

        /// <summary>The provider's reset (CryptoFacade.ResetEngine): the key is dropped.</summary>
        public void GenerateKeyPair()
        {
            if (rsa != null) rsa.Dispose();
            rsa = null;
            parameters = new RSAParameters();
        }

        public RSAParameters GetParameters()
        {
            return parameters;
        }

        /// <summary>A new key pair of size bits when no key is held; else the key held.</summary>
        public RSAParameters GetParametersForSize(int size)
        {
            if (parameters.Modulus == null)
            {
                Engine().KeySize = size;
                parameters = Engine().ExportParameters(true);
            }
            return parameters;
        }

        public byte[] Encrypt(byte[] data, bool useOaep, byte[] label, string hashAlgorithm, string mgfHashAlgorithm)
        {
            return Engine().Encrypt(data, Padding(useOaep, label, hashAlgorithm));
        }

        public byte[] Decrypt(byte[] data, bool useOaep, byte[] label, string hashAlgorithm, string mgfHashAlgorithm)
        {
            return Engine().Decrypt(data, Padding(useOaep, label, hashAlgorithm));
        }

        public byte[] Sign(byte[] hash, string hashAlgorithm, bool usePss, string mgfHashAlgorithm, int saltLength, bool wrapDigestInfo)
        {
            if (!wrapDigestInfo && !usePss)
            {
                throw new CryptographicException("RSA error: Signing without a DigestInfo is not supported in the platform implementation.");
            }
            return Engine().SignHash(hash, HashName(hashAlgorithm), usePss ? RSASignaturePadding.Pss : RSASignaturePadding.Pkcs1);
        }

        public bool VerifySignature(byte[] signature, byte[] hash, string hashAlgorithm, bool usePss, string mgfHashAlgorithm, int saltLength, bool checkDigestInfo)
        {
            if (!checkDigestInfo && !usePss)
            {
                throw new CryptographicException("RSA error: Verifying without a DigestInfo is not supported in the platform implementation.");
            }
            return Engine().VerifyHash(hash, signature, HashName(hashAlgorithm), usePss ? RSASignaturePadding.Pss : RSASignaturePadding.Pkcs1);
        }

        private static RSAEncryptionPadding Padding(bool useOaep, byte[] label, string hashAlgorithm)
        {
            if (!useOaep)
            {
                return RSAEncryptionPadding.Pkcs1;
            }
            if (label != null && label.Length > 0)
            {
                throw new CryptographicException("RSA error: OAEP labels are not supported in the platform implementation.");
            }
            return RSAEncryptionPadding.CreateOaep(HashName(hashAlgorithm));
        }

        /// <summary>SHA1 when empty; SHA-256 and SHA256 are the same.</summary>
        private static HashAlgorithmName HashName(string name)
        {
            string n = StringUtil.IsNullOrEmpty(name) ? "SHA1" : name.ToUpperInvariant().Replace("-", "");
            return new HashAlgorithmName(n);
        }
    }
}
