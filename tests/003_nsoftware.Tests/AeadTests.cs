using System;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Xunit;

namespace Tests003
{
    /// <summary>AES-GCM of the built-in symmetric provider through the SymmetricCrypto component's engine (Core.CryptoEngine), and JWE AxxxGCM.</summary>
    public class AeadTests
    {
        private static byte[] Hex(string s) => Org.BouncyCastle.Utilities.Encoders.Hex.Decode(s);

        private static Core.CryptoEngine Gcm(string alg, byte[] key, byte[] nonce, byte[] aad)
        {
            var engine = SymmetricCryptoComponentTests.Engine(key, new byte[0]);
            engine.SetAlgorithmName(alg);
            engine.SetSymmetricMode(5); // scmGCM
            engine.SetNonce(nonce);
            engine.SetAssociatedData(aad);
            return engine;
        }

        [Fact]
        public void EngineAesGcmMatchesNistVectorAndBouncyCastle()
        {
            // NIST GCM specification, test case 4 (AES-128, 96-bit IV, 20 bytes of AAD, 60-byte plaintext).
            byte[] p = Hex("d9313225f88406e5a55909c5aff5269a86a7a9531534f7da2e4c303d8a318a721c3c0c95956809532fcf0e2449a6b525b16aedf5aa0de657ba637b39");
            var engine = Gcm("AES128", Hex("feffe9928665731c6d6a8f9467308308"), Hex("cafebabefacedbaddecaf888"), Hex("feedfacedeadbeeffeedfacedeadbeefabaddad2"));
            byte[] c = engine.Encrypt(p);
            Assert.Equal(Hex("42831ec2217774244b7221b784d0d49ce3aa212f2c02a4e035c17e2329aca12e21d514b25466931c7d8f6a5aac84aa051ba30b396a0aac973d58e091" + "5bc94fbc3221a5db94fae95ae7121a47"), c);
            Assert.Equal(p, engine.Decrypt(c));

            // A 16-byte nonce (J0 hashed from it) with AES-256, against BouncyCastle.
            byte[] key = SymmetricCryptoComponentTests.Rnd(32), nonce = SymmetricCryptoComponentTests.Rnd(16), aad = SymmetricCryptoComponentTests.Rnd(5), data = SymmetricCryptoComponentTests.Rnd(33);
            var bc = new GcmBlockCipher(new AesEngine());
            bc.Init(true, new AeadParameters(new KeyParameter(key), 128, nonce, aad));
            byte[] expected = new byte[bc.GetOutputSize(data.Length)];
            bc.DoFinal(expected, bc.ProcessBytes(data, 0, data.Length, expected, 0));
            engine = Gcm("AES256", key, nonce, aad);
            Assert.Equal(expected, engine.Encrypt(data));
            Assert.Equal(data, engine.Decrypt(expected));
        }

        [Fact]
        public void EngineGcmFromAlgorithmNameEncryptsIncrementally()
        {
            // The mode comes only from the name; the NIST test case 4 plaintext goes through EncryptUpdate in two parts.
            byte[] p = Hex("d9313225f88406e5a55909c5aff5269a86a7a9531534f7da2e4c303d8a318a721c3c0c95956809532fcf0e2449a6b525b16aedf5aa0de657ba637b39");
            var engine = SymmetricCryptoComponentTests.Engine(Hex("feffe9928665731c6d6a8f9467308308"), new byte[0]);
            engine.SetAlgorithmName("AES128-GCM");
            engine.SetSymmetricMode(0); // the default
            engine.SetNonce(Hex("cafebabefacedbaddecaf888"));
            engine.SetAssociatedData(Hex("feedfacedeadbeeffeedfacedeadbeefabaddad2"));
            engine.EncryptInit();
            var c = new System.IO.MemoryStream();
            foreach (byte[] part in new[] { engine.EncryptUpdate(p.AsSpan(0, 25).ToArray()), engine.EncryptUpdate(p.AsSpan(25).ToArray()), engine.EncryptFinal() })
                c.Write(part, 0, part.Length);
            Assert.Equal(Hex("42831ec2217774244b7221b784d0d49ce3aa212f2c02a4e035c17e2329aca12e21d514b25466931c7d8f6a5aac84aa051ba30b396a0aac973d58e091" + "5bc94fbc3221a5db94fae95ae7121a47"), c.ToArray());
        }

        [Fact]
        public void EngineAesGcmRefusesTamperedTag()
        {
            var engine = Gcm("AES128", SymmetricCryptoComponentTests.Rnd(16), SymmetricCryptoComponentTests.Rnd(12), new byte[] { 1, 2, 3 });
            byte[] c = engine.Encrypt(new byte[40]);
            c[c.Length - 1] ^= 1;
            Assert.Contains("authentication failed", Assert.Throws<SBSymmetricCrypto.EElSymmetricCryptoError>(() => engine.Decrypt(c)).Message);
        }

        [Fact]
        public void EngineJweA128GcmRoundTripsCompactGcmKwAndJsonDir()
        {
            byte[] data = Encoding.UTF8.GetBytes("JWE payload over AES-GCM");
            byte[] key = SymmetricCryptoComponentTests.Rnd(16);
            Func<string, int, bool, Core.CryptoEngine> jwe = (alg, enc, decrypt) => { var e = JweTests.Jwe(key, alg, enc, decrypt); e.SetSymmetricMode(5); return e; };
            string compact = Encoding.UTF8.GetString(jwe("A128GCMKW", 3, false).Encrypt(data));
            Assert.Equal(16, compact.Split('.')[2].Length); // a 12-byte IV
            Assert.Equal(data, jwe("A128GCMKW", 3, true).Decrypt(Encoding.UTF8.GetBytes(compact)));
            byte[] json = jwe("dir", 4, false).Encrypt(data);
            Assert.Equal(data, jwe("dir", 4, true).Decrypt(json));
        }
    }
}
