using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Kems;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace CertificateTools
{
    /// <summary>
    /// ML-KEM (FIPS 203) in managed code, for CryptoFacade's managed and automatic modes. Keys are
    /// the standard encodings (encapsulation key 800/1184/1568 bytes, decapsulation key
    /// 1632/2400/3168 bytes); key pairs come as { decapsulation key, encapsulation key } and
    /// encapsulation as { ciphertext, shared secret }.
    /// </summary>
    internal static class KemApi
    {
        private static MLKemParameters Parameters(int parameterSet)
        {
            switch (parameterSet)
            {
                case 512: return MLKemParameters.ml_kem_512;
                case 768: return MLKemParameters.ml_kem_768;
                case 1024: return MLKemParameters.ml_kem_1024;
            }
            throw new CryptographicException("Invalid parameter set");
        }

        /// <summary>The key pair of the 64-byte seed d || z (FIPS 203 ML-KEM.KeyGen_internal).</summary>
        public static byte[][] DeriveKeyPairWithSet(int parameterSet, byte[] seed)
        {
            MLKemPrivateKeyParameters key = MLKemPrivateKeyParameters.FromSeed(Parameters(parameterSet), seed);
            return new byte[][] { key.GetEncoded(), key.GetPublicKey().GetEncoded() };
        }

        public static byte[][] Encapsulate(byte[] publicKey)
        {
            MLKemParameters parameters = Parameters(publicKey.Length == 800 ? 512 : publicKey.Length == 1184 ? 768 : publicKey.Length == 1568 ? 1024 : 0);
            MLKemEncapsulator encapsulator = new MLKemEncapsulator(parameters);
            encapsulator.Init(new Org.BouncyCastle.Crypto.Parameters.ParametersWithRandom(MLKemPublicKeyParameters.FromEncoding(parameters, publicKey), new SecureRandom()));
            byte[] ciphertext = new byte[encapsulator.EncapsulationLength];
            byte[] secret = new byte[encapsulator.SecretLength];
            encapsulator.Encapsulate(ciphertext, 0, ciphertext.Length, secret, 0, secret.Length);
            return new byte[][] { ciphertext, secret };
        }

        public static byte[] Decapsulate(byte[] privateKey, byte[] ciphertext)
        {
            MLKemParameters parameters = Parameters(privateKey.Length == 1632 ? 512 : privateKey.Length == 2400 ? 768 : privateKey.Length == 3168 ? 1024 : 0);
            MLKemDecapsulator decapsulator = new MLKemDecapsulator(parameters);
            decapsulator.Init(MLKemPrivateKeyParameters.FromEncoding(parameters, privateKey));
            if (ciphertext.Length != decapsulator.EncapsulationLength)
            {
                throw new CryptographicException("Invalid ciphertext");
            }
            byte[] secret = new byte[decapsulator.SecretLength];
            decapsulator.Decapsulate(ciphertext, 0, ciphertext.Length, secret, 0, secret.Length);
            return secret;
        }
    }
}
