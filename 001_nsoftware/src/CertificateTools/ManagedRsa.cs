using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Security;
using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace CertificateTools
{
    /// <summary>
    /// The managed RSA engine (CryptoFacade's default): PKCS #1 v1.5 and OAEP encryption, PKCS #1
    /// v1.5 signatures over a given hash (wrapped in DigestInfo, or raw) and PSS, key generation.
    /// </summary>
    internal class ManagedRsa : IRsaProvider
    {
        private RSAParameters parameters;

        public void ImportParameters(RSAParameters value)
        {
            parameters = value;
        }

        /// <summary>The provider's reset (CryptoFacade.ResetEngine): the key is dropped.</summary>
        public void GenerateKeyPair()
        {
            parameters = new RSAParameters();
        }

        public RSAParameters GetParameters()
        {
            return parameters;
        }

        /// <summary>A new key pair of size bits (public exponent 65537) when no key is held; else the key held.</summary>
        public RSAParameters GetParametersForSize(int size)
        {
            if (parameters.Modulus == null)
            {
                RsaKeyPairGenerator generator = new RsaKeyPairGenerator();
                generator.Init(new RsaKeyGenerationParameters(BigInteger.ValueOf(65537), new SecureRandom(), size, 100));
                RsaPrivateCrtKeyParameters key = (RsaPrivateCrtKeyParameters)generator.GenerateKeyPair().Private;
                int n = (size + 7) / 8, half = (n + 1) / 2;
                RSAParameters p = new RSAParameters();
                p.Modulus = Unsigned(key.Modulus, n);
                p.Exponent = key.PublicExponent.ToByteArrayUnsigned();
                p.D = Unsigned(key.Exponent, n);
                p.P = Unsigned(key.P, half);
                p.Q = Unsigned(key.Q, half);
                p.DP = Unsigned(key.DP, half);
                p.DQ = Unsigned(key.DQ, half);
                p.InverseQ = Unsigned(key.QInv, half);
                parameters = p;
            }
            return parameters;
        }

        public byte[] Encrypt(byte[] data, bool useOaep, byte[] label, string hashAlgorithm, string mgfHashAlgorithm)
        {
            IAsymmetricBlockCipher cipher = Padding(useOaep, label, hashAlgorithm, mgfHashAlgorithm);
            cipher.Init(true, PublicKey());
            return cipher.ProcessBlock(data, 0, data.Length);
        }

        public byte[] Decrypt(byte[] data, bool useOaep, byte[] label, string hashAlgorithm, string mgfHashAlgorithm)
        {
            IAsymmetricBlockCipher cipher = Padding(useOaep, label, hashAlgorithm, mgfHashAlgorithm);
            cipher.Init(false, PrivateKey());
            try
            {
                return cipher.ProcessBlock(data, 0, data.Length);
            }
            catch (InvalidCipherTextException e)
            {
                throw new CryptographicException("RSA error: Could not decrypt: " + e.Message);
            }
        }

        /// <summary>
        /// hash is the message digest. PSS uses saltLength (the hash length when negative); PKCS #1
        /// v1.5 wraps the hash in a DigestInfo unless wrapDigestInfo is false.
        /// </summary>
        public byte[] Sign(byte[] hash, string hashAlgorithm, bool usePss, string mgfHashAlgorithm, int saltLength, bool wrapDigestInfo)
        {
            if (usePss)
            {
                PssSigner signer = Pss(hashAlgorithm, mgfHashAlgorithm, saltLength);
                signer.Init(true, PrivateKey());
                signer.BlockUpdate(hash, 0, hash.Length);
                return signer.GenerateSignature();
            }
            Pkcs1Encoding encoding = new Pkcs1Encoding(new RsaBlindedEngine());
            encoding.Init(true, PrivateKey());
            byte[] block = wrapDigestInfo ? DigestInfo(hashAlgorithm, hash) : hash;
            return encoding.ProcessBlock(block, 0, block.Length);
        }

        public bool VerifySignature(byte[] signature, byte[] hash, string hashAlgorithm, bool usePss, string mgfHashAlgorithm, int saltLength, bool checkDigestInfo)
        {
            try
            {
                if (usePss)
                {
                    PssSigner signer = Pss(hashAlgorithm, mgfHashAlgorithm, saltLength);
                    signer.Init(false, PublicKey());
                    signer.BlockUpdate(hash, 0, hash.Length);
                    return signer.VerifySignature(signature);
                }
                Pkcs1Encoding encoding = new Pkcs1Encoding(new RsaBlindedEngine());
                encoding.Init(false, PublicKey());
                byte[] block = encoding.ProcessBlock(signature, 0, signature.Length);
                byte[] expected = checkDigestInfo ? DigestInfo(hashAlgorithm, hash) : hash;
                return Org.BouncyCastle.Utilities.Arrays.FixedTimeEquals(block, expected);
            }
            catch (InvalidCipherTextException)
            {
                return false;
            }
            catch (DataLengthException)
            {
                return false;
            }
        }

        private static IAsymmetricBlockCipher Padding(bool useOaep, byte[] label, string hashAlgorithm, string mgfHashAlgorithm)
        {
            if (!useOaep)
            {
                return new Pkcs1Encoding(new RsaBlindedEngine());
            }
            return new OaepEncoding(new RsaBlindedEngine(), Digest(hashAlgorithm), Digest(StringUtil.IsNullOrEmpty(mgfHashAlgorithm) ? hashAlgorithm : mgfHashAlgorithm), label == null || label.Length == 0 ? null : label);
        }

        private static PssSigner Pss(string hashAlgorithm, string mgfHashAlgorithm, int saltLength)
        {
            IDigest digest = Digest(hashAlgorithm);
            IDigest mgf = Digest(StringUtil.IsNullOrEmpty(mgfHashAlgorithm) ? hashAlgorithm : mgfHashAlgorithm);
            return PssSigner.CreateRawSigner(new RsaBlindedEngine(), digest, mgf, saltLength < 0 ? digest.GetDigestSize() : saltLength, PssSigner.TrailerImplicit);
        }

        /// <summary>A digest by name (SHA1, SHA256, SHA-384, MD5…); SHA1 when empty.</summary>
        private static IDigest Digest(string name)
        {
            return DigestUtilities.GetDigest(DigestName(name));
        }

        private static string DigestName(string name)
        {
            if (StringUtil.IsNullOrEmpty(name)) return "SHA1";
            string n = name.ToUpperInvariant().Replace("-", "");
            return n.StartsWith("SHA", StringComparison.Ordinal) && n.Length > 3 && n != "SHA1" ? "SHA-" + n.Substring(3) : n;
        }

        private static byte[] DigestInfo(string hashAlgorithm, byte[] hash)
        {
            DerObjectIdentifier oid = DigestUtilities.GetObjectIdentifier(DigestName(hashAlgorithm));
            if (oid == null) throw new CryptographicException("RSA error: Unsupported hash algorithm: " + hashAlgorithm);
            return new Org.BouncyCastle.Asn1.X509.DigestInfo(new Org.BouncyCastle.Asn1.X509.AlgorithmIdentifier(oid, DerNull.Instance), hash).GetDerEncoded();
        }

        private RsaKeyParameters PublicKey()
        {
            if (parameters.Modulus == null || parameters.Exponent == null)
            {
                throw new CryptographicException("RSA parameters not set (public key data missing).");
            }
            return new RsaKeyParameters(false, new BigInteger(1, parameters.Modulus), new BigInteger(1, parameters.Exponent));
        }

        private RsaKeyParameters PrivateKey()
        {
            RSAParameters p = parameters;
            if (p.Modulus != null && p.Exponent != null && p.D != null && p.P != null && p.Q != null && p.DP != null && p.DQ != null && p.InverseQ != null)
            {
                return new RsaPrivateCrtKeyParameters(new BigInteger(1, p.Modulus), new BigInteger(1, p.Exponent), new BigInteger(1, p.D),
                    new BigInteger(1, p.P), new BigInteger(1, p.Q), new BigInteger(1, p.DP), new BigInteger(1, p.DQ), new BigInteger(1, p.InverseQ));
            }
            if (p.Modulus == null || p.D == null)
            {
                throw new CryptographicException("RSA parameters not set (private key data missing).");
            }
            return new RsaKeyParameters(true, new BigInteger(1, p.Modulus), new BigInteger(1, p.D));
        }

        private static byte[] Unsigned(BigInteger value, int length)
        {
            byte[] b = value.ToByteArrayUnsigned();
            if (b.Length >= length) return b;
            byte[] padded = new byte[length];
            Array.Copy(b, 0, padded, length - b.Length, b.Length);
            return padded;
        }
    }
}
