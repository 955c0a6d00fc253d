using System;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using SBPKCS5;
using SBPKCS8;
using Xunit;

namespace Tests003
{
    /// <summary>PKCS #8 keys (plain and PBES2-encrypted) made with BouncyCastle, read through the first-commit SBPKCS8/SBPKCS5 code.</summary>
    public class Pkcs8Tests
    {
        private static byte[] PlainKeyInfo()
        {
            var gen = new ECKeyPairGenerator();
            gen.Init(new ECKeyGenerationParameters(SecObjectIdentifiers.SecP256r1, new SecureRandom()));
            return PrivateKeyInfoFactory.CreatePrivateKeyInfo(gen.GenerateKeyPair().Private).GetEncoded();
        }

        /// <summary>EncryptedPrivateKeyInfo: PBES2, PBKDF2 with HMAC-SHA256, AES-256-CBC.</summary>
        private static byte[] EncryptedKeyInfo(byte[] plain, string password, byte[] salt, int iterations)
        {
            var kdf = new Pkcs5S2ParametersGenerator(new Sha256Digest());
            kdf.Init(Encoding.ASCII.GetBytes(password), salt, iterations);
            var key = (KeyParameter)kdf.GenerateDerivedMacParameters(256);
            byte[] iv = new byte[16];
            new SecureRandom().NextBytes(iv);
            var cipher = CipherUtilities.GetCipher("AES/CBC/PKCS7PADDING");
            cipher.Init(true, new ParametersWithIV(key, iv));
            var pbes2 = new PbeS2Parameters(
                new KeyDerivationFunc(PkcsObjectIdentifiers.IdPbkdf2, new Pbkdf2Params(salt, iterations, new AlgorithmIdentifier(PkcsObjectIdentifiers.IdHmacWithSha256, DerNull.Instance))),
                new EncryptionScheme(NistObjectIdentifiers.IdAes256Cbc, new DerOctetString(iv)));
            return new EncryptedPrivateKeyInfo(new AlgorithmIdentifier(PkcsObjectIdentifiers.IdPbeS2, pbes2), cipher.DoFinal(plain)).GetEncoded();
        }

        [Fact]
        public void PlainPemKeyLoadsThroughPkcs8PrivateKey()
        {
            byte[] der = PlainKeyInfo();
            string pem = "-----BEGIN PRIVATE KEY-----\r\n" + Convert.ToBase64String(der, Base64FormattingOptions.InsertLineBreaks) + "\r\n-----END PRIVATE KEY-----\r\n";
            byte[] buf = Encoding.ASCII.GetBytes(pem);
            var key = new TElPKCS8PrivateKey();
            Assert.Equal(0, key.LoadFromBuffer(buf, 0, buf.Length, ""));
            var info = PrivateKeyInfo.GetInstance(der);
            Assert.Equal(Content(info.PrivateKeyAlgorithm.Algorithm), key.KeyAlgorithm);
            Assert.Equal(SecObjectIdentifiers.SecP256r1.GetEncoded(), key.KeyAlgorithmParams);
            Assert.Equal(info.PrivateKeyData.GetOctets(), key.KeyMaterial);
            Assert.Equal(28682, key.SymmetricAlgorithm);
            // The key written back as DER is BouncyCastle's own encoding.
            int size = 0;
            key.SaveToBuffer(null, 0, ref size, "", false);
            byte[] saved = new byte[size];
            Assert.Equal(0, key.SaveToBuffer(saved, 0, ref size, "", false));
            Assert.Equal(der, saved);
        }

        /// <summary>The OID's content octets (what the SB units keep).</summary>
        private static byte[] Content(DerObjectIdentifier oid)
        {
            byte[] der = oid.GetEncoded();
            return der.AsSpan(2).ToArray();
        }

        [Fact]
        public void EncryptedKeyInfoGivesItsPbes2Parameters()
        {
            byte[] salt = new byte[16];
            new SecureRandom().NextBytes(salt);
            byte[] enc = EncryptedKeyInfo(PlainKeyInfo(), "secret", salt, 1000);
            var info = new TElPKCS8EncryptedPrivateKeyInfo();
            Assert.Equal(0, info.LoadFromBuffer(enc, 0, enc.Length));
            var pbe = new TElPKCS5PBE(info.FEncryptionAlgorithm, info.FEncryptionAlgorithmParams);
            Assert.Equal(TSBPKCS5Version.sbP5v2, pbe.Version);
            Assert.Equal(28679, pbe.Algorithm);                 // AES-256
            Assert.Equal(29443, pbe.PseudoRandomFunction);      // HMAC-SHA256
            Assert.Equal(1000, pbe.IterationCount);
            Assert.Equal(salt, pbe.Salt);
            Assert.Equal(EncryptedPrivateKeyInfo.GetInstance(enc).GetEncryptedData(), info.FEncryptedData);

            // Decryption sits behind the unit's licence check, which refuses (no key is accepted).
            var key = new TElPKCS8PrivateKey();
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => key.LoadFromBuffer(enc, 0, enc.Length, "secret"));
        }

        [Fact]
        public void Pbes2ParametersWrittenAreReadBack()
        {
            var pbe = new TElPKCS5PBE(28679, 29443, true);
            var p = PbeS2Parameters.GetInstance(Asn1Object.FromByteArray(pbe.EncryptionAlgorithmParams));
            var kdf = Pbkdf2Params.GetInstance(p.KeyDerivationFunc.Parameters);
            Assert.Equal(Content(PkcsObjectIdentifiers.IdPbeS2), pbe.EncryptionAlgorithmOID);
            Assert.Equal(pbe.Salt, kdf.GetSalt());
            Assert.Equal(2048, kdf.IterationCount.IntValue);
            Assert.Equal(PkcsObjectIdentifiers.IdHmacWithSha256, kdf.Prf.Algorithm);
            Assert.Equal(NistObjectIdentifiers.IdAes256Cbc, p.EncryptionScheme.Algorithm);
            var again = new TElPKCS5PBE(pbe.EncryptionAlgorithmOID, pbe.EncryptionAlgorithmParams);
            Assert.Equal(pbe.Salt, again.Salt);
            Assert.Equal(29443, again.PseudoRandomFunction);
            Assert.Equal(28679, again.Algorithm);
        }

        [Fact]
        public void MalformedInputIsRefused()
        {
            var info = new TElPKCS8EncryptedPrivateKeyInfo();
            byte[] junk = { 0x30, 0x03, 0x02, 0x01 };
            Assert.NotEqual(0, info.LoadFromBuffer(junk, 0, junk.Length));
            // PBES2 with an unknown key-derivation OID.
            var bad = new PbeS2Parameters(new KeyDerivationFunc(new DerObjectIdentifier("1.2.3.4"), DerNull.Instance),
                new EncryptionScheme(NistObjectIdentifiers.IdAes256Cbc, new DerOctetString(new byte[16])));
            Assert.Throws<EElPKCS5UnsupportedError>(() => new TElPKCS5PBE(Content(PkcsObjectIdentifiers.IdPbeS2), bad.GetEncoded()));
        }
    }
}
