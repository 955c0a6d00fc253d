using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Security;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using Xunit;

namespace Tests003
{
    /// <summary>The built-in provider's public-key layer the way TElRSAPublicKeyCrypto drives it: an RSA key from a SubjectPublicKeyInfo, detached verification.</summary>
    public class BuiltInPublicKeyTests
    {
        const int RsaAlgorithm = 29697;

        static int Verify(byte[] spki, byte[] data, byte[] sig)
        {
            var prov = new TElBuiltInCryptoProvider();
            TElCustomCryptoKey key = prov.CreateKey(RsaAlgorithm, 0, null);
            key.ImportPublic(spki, 0, spki.Length, null);
            var pars = new TElCPParameters();
            pars.Add(SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH, SBCryptoProvUtils.__Global.GetBufferFromBool(false), 0);
            pars.Add(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, SBConstants.__Global.SB_OID_SHA256, 0);
            pars.Add(SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
            TElCustomCryptoContext ctx = prov.VerifyInit(RsaAlgorithm, key, sig, 0, sig.Length, pars, null, null);
            byte[] none = null; int n = 0;
            prov.VerifyUpdate(ctx, data, 0, data.Length, ref none, 0, ref n, null, null, null);
            return prov.VerifyFinal(ctx, ref none, 0, ref n, null, null, null);
        }

        [Fact]
        public void RsaSha256SignatureVerifies()
        {
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                var pub = DotNetUtilities.GetRsaPublicKey(rsa.ExportParameters(false));
                byte[] spki = Org.BouncyCastle.X509.SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(pub).GetEncoded();
                byte[] data = System.Text.Encoding.ASCII.GetBytes("signed by the test");
                byte[] sig = rsa.SignData(data, CryptoConfig.MapNameToOID("SHA256"));
                Assert.Equal(0, Verify(spki, data, sig));
                // A tampered signature no longer opens to a PKCS#1 block: the built-in crypto refuses it at VerifyInit.
                sig[10] ^= 1;
                Assert.Throws<EElCryptoProviderInvalidSignatureError>(() => Verify(spki, data, sig));
                // A valid signature over other data opens, but its digest does not match.
                sig[10] ^= 1;
                Assert.NotEqual(0, Verify(spki, System.Text.Encoding.ASCII.GetBytes("other data"), sig));
            }
        }

        static Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair P256Pair()
        {
            var gen = new Org.BouncyCastle.Crypto.Generators.ECKeyPairGenerator();
            gen.Init(new Org.BouncyCastle.Crypto.Parameters.ECKeyGenerationParameters(Org.BouncyCastle.Asn1.Sec.SecObjectIdentifiers.SecP256r1, new SecureRandom()));
            return gen.GenerateKeyPair();
        }

        [Fact]
        public void EcdsaP256SignatureVerifies()
        {
            var pair = P256Pair();
            byte[] data = System.Text.Encoding.ASCII.GetBytes("signed by the test");
            var signer = SignerUtilities.GetSigner("SHA-256withECDSA");
            signer.Init(true, pair.Private);
            signer.BlockUpdate(data, 0, data.Length);
            byte[] sig = signer.GenerateSignature(); // DER SEQUENCE { r, s }
            var key = new SBCryptoProvBuiltInPKI.TElBuiltInECCryptoKey(new TElBuiltInCryptoProvider());
            key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, SBConstants.__Global.SB_OID_EC_SECP256R1);
            key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, ((Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters)pair.Public).Q.GetEncoded(false));
            var crypto = new SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto();
            crypto.KeyMaterial = key;
            crypto.HashAlgorithm = 28932; // SHA-256
            Func<int> verify = () => { crypto.VerifyInit(true, sig, 0, sig.Length); crypto.VerifyUpdate(data, 0, data.Length); return crypto.VerifyFinal(); };
            Assert.Equal(0, verify());
            data[0] ^= 1;
            Assert.NotEqual(0, verify());
        }

        [Fact]
        public void DsaSha1SignatureVerifies()
        {
            var pg = new Org.BouncyCastle.Crypto.Generators.DsaParametersGenerator();
            pg.Init(1024, 20, new SecureRandom());
            var kg = new Org.BouncyCastle.Crypto.Generators.DsaKeyPairGenerator();
            kg.Init(new Org.BouncyCastle.Crypto.Parameters.DsaKeyGenerationParameters(new SecureRandom(), pg.GenerateParameters()));
            var pair = kg.GenerateKeyPair();
            var pub = (Org.BouncyCastle.Crypto.Parameters.DsaPublicKeyParameters)pair.Public;
            byte[] data = System.Text.Encoding.ASCII.GetBytes("signed by the test");
            var signer = SignerUtilities.GetSigner("SHA-1withDSA");
            signer.Init(true, pair.Private);
            signer.BlockUpdate(data, 0, data.Length);
            byte[] sig = signer.GenerateSignature();
            var key = new SBCryptoProvBuiltInPKI.TElBuiltInDSACryptoKey(new TElBuiltInCryptoProvider());
            key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_P, pub.Parameters.P.ToByteArrayUnsigned());
            key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, pub.Parameters.Q.ToByteArrayUnsigned());
            key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_G, pub.Parameters.G.ToByteArrayUnsigned());
            key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_Y, pub.Y.ToByteArrayUnsigned());
            key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM, SBConstants.__Global.SB_OID_SHA1);
            Assert.True(key.IsValid);
            var crypto = new SBCryptoProvBuiltInPKI.TElBuiltInDSAPublicKeyCrypto();
            crypto.KeyMaterial = key;
            Func<int> verify = () => { crypto.VerifyInit(true, sig, 0, sig.Length); crypto.VerifyUpdate(data, 0, data.Length); return crypto.VerifyFinal(); };
            Assert.Equal(0, verify());
            data[0] ^= 1;
            Assert.NotEqual(0, verify());
        }

        [Fact]
        public void RsaPublicCloneCarriesNoPrivateExponent()
        {
            using (var rsa = new RSACryptoServiceProvider(1024))
            {
                var p = rsa.ExportParameters(true);
                var prov = new TElBuiltInCryptoProvider();
                TElCustomCryptoKey key = prov.CreateKey(RsaAlgorithm, 0, null);
                key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_M, p.Modulus);
                key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_E, p.Exponent);
                key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_D, p.D);
                Assert.True(key.IsSecret);
                TElCustomCryptoKey pub = key.ClonePublic(null);
                Assert.False(pub.IsSecret);
                Assert.NotEmpty(pub.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_M, null));
                Assert.Empty(pub.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_D, null) ?? new byte[0]);
            }
        }

        [Fact]
        public void DsaKeyEqualsAndMatchesItsClone()
        {
            var pg = new Org.BouncyCastle.Crypto.Generators.DsaParametersGenerator();
            pg.Init(1024, 20, new SecureRandom());
            var kg = new Org.BouncyCastle.Crypto.Generators.DsaKeyPairGenerator();
            kg.Init(new Org.BouncyCastle.Crypto.Parameters.DsaKeyGenerationParameters(new SecureRandom(), pg.GenerateParameters()));
            var pub = (Org.BouncyCastle.Crypto.Parameters.DsaPublicKeyParameters)kg.GenerateKeyPair().Public;
            var key = new SBCryptoProvBuiltInPKI.TElBuiltInDSACryptoKey(new TElBuiltInCryptoProvider());
            key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_P, pub.Parameters.P.ToByteArrayUnsigned());
            key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, pub.Parameters.Q.ToByteArrayUnsigned());
            key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_G, pub.Parameters.G.ToByteArrayUnsigned());
            key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_Y, pub.Y.ToByteArrayUnsigned());
            TElCustomCryptoKey copy = key.Clone(null);
            Assert.True(key.Equals(copy, false, null));
            Assert.True(key.Matches(copy, null));
        }

        [Fact]
        public void EcKeyOnNamedCurveChecked()
        {
            var pair = P256Pair();
            byte[] q = ((Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters)pair.Public).Q.GetEncoded(false);
            var prov = new TElBuiltInCryptoProvider();
            // The built-in provider's dispatch creates RSA keys only; the EC key is the built-in class the public-key crypto creates.
            var key = new SBCryptoProvBuiltInPKI.TElBuiltInECCryptoKey(prov);
            key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, SBConstants.__Global.SB_OID_EC_SECP256R1);
            key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, q);
            Assert.True(key.IsPublic);
            Assert.True(key.IsValid);
            Assert.Equal(256, key.Bits);
            q[40] ^= 1; // no longer a point of the curve
            Assert.ThrowsAny<Exception>(() => key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, q));
        }
    }
}
