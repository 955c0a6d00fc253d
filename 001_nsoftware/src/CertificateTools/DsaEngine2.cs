using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using BcBigInteger = Org.BouncyCastle.Math.BigInteger;

namespace CertificateTools
{
    /// <summary>
    /// The managed DSA engine DsaSigner drives (written from its callers), over BouncyCastle: _mhJ imports the
    /// key, _nJI generates domain and key of KeySize bits (FIPS 186-3 sizes with SHA-256 above 1024), _pTF
    /// forgets the key, _mYf sets the signature format (1 = DER SEQUENCE { r, s }, else r || s padded to q),
    /// _c5G signs a hash and _VXA verifies either format.
    /// </summary>
    internal partial class DsaEngine2
    {
        private DSAParameters key;
        private bool hasKey;
        private int format;
        public int KeySize = 1024;

        public void _mhJ(DSAParameters value) { key = value; hasKey = true; KeySize = BigNumberConverter.Normalize(value.P).Length * 8; }

        public DSAParameters _nJI(bool includePrivate, bool reuseDomain)
        {
            SecureRandom random = new SecureRandom();
            DsaParameters domain;
            if (reuseDomain && hasKey) domain = new DsaParameters(Big(key.P), Big(key.Q), Big(key.G));
            else if (KeySize <= 1024)
            {
                DsaParametersGenerator generator = new DsaParametersGenerator();
                generator.Init(KeySize, 80, random);
                domain = generator.GenerateParameters();
            }
            else
            {
                DsaParametersGenerator generator = new DsaParametersGenerator(new Org.BouncyCastle.Crypto.Digests.Sha256Digest());
                generator.Init(new DsaParameterGenerationParameters(KeySize, KeySize == 2048 ? 224 : 256, 80, random));
                domain = generator.GenerateParameters();
            }
            DsaKeyPairGenerator pairs = new DsaKeyPairGenerator();
            pairs.Init(new DsaKeyGenerationParameters(random, domain));
            Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair pair = pairs.GenerateKeyPair();
            DSAParameters result = new DSAParameters {
                P = domain.P.ToByteArrayUnsigned(), Q = domain.Q.ToByteArrayUnsigned(), G = domain.G.ToByteArrayUnsigned(),
                Y = ((DsaPublicKeyParameters)pair.Public).Y.ToByteArrayUnsigned()
            };
            if (includePrivate) result.X = ((DsaPrivateKeyParameters)pair.Private).X.ToByteArrayUnsigned();
            return result;
        }

        public void _pTF() { key = new DSAParameters(); hasKey = false; }

        public void _mYf(int value) { format = value; }

        public byte[] _c5G(byte[] hash, string hashAlgorithm)
        {
            if (!hasKey || key.X == null) throw new CryptographicException("DSA error: no private key.");
            Org.BouncyCastle.Crypto.Signers.DsaSigner signer = new Org.BouncyCastle.Crypto.Signers.DsaSigner();
            signer.Init(true, new Org.BouncyCastle.Crypto.Parameters.ParametersWithRandom(new DsaPrivateKeyParameters(Big(key.X), Domain()), new SecureRandom()));
            BcBigInteger[] rs = signer.GenerateSignature(hash);
            if (format == 1) return BigNumberConverter._Fjd(rs[0].ToByteArrayUnsigned(), rs[1].ToByteArrayUnsigned());
            int n = BigNumberConverter.Normalize(key.Q).Length;
            byte[] raw = new byte[2 * n];
            byte[] r = rs[0].ToByteArrayUnsigned(), s = rs[1].ToByteArrayUnsigned();
            Array.Copy(r, 0, raw, n - r.Length, r.Length);
            Array.Copy(s, 0, raw, 2 * n - s.Length, s.Length);
            return raw;
        }

        public bool _VXA(byte[] signature, string hashAlgorithm, byte[] hash)
        {
            if (!hasKey) throw new CryptographicException("DSA error: no key.");
            BytePair parts = new BytePair();
            if (!BigNumberConverter._yLg(signature, parts))
            {
                if (signature.Length == 0 || signature.Length % 2 != 0) return false;
                int half = signature.Length / 2;
                parts.FirstBytes = new byte[half];
                parts.SecondBytes = new byte[half];
                Array.Copy(signature, 0, parts.FirstBytes, 0, half);
                Array.Copy(signature, half, parts.SecondBytes, 0, half);
            }
            Org.BouncyCastle.Crypto.Signers.DsaSigner verifier = new Org.BouncyCastle.Crypto.Signers.DsaSigner();
            verifier.Init(false, new DsaPublicKeyParameters(Big(key.Y), Domain()));
            return verifier.VerifySignature(hash, Big(parts.FirstBytes), Big(parts.SecondBytes));
        }

        private DsaParameters Domain() { return new DsaParameters(Big(key.P), Big(key.Q), Big(key.G)); }
        private static BcBigInteger Big(byte[] value) { return new BcBigInteger(1, value); }
    }
}
