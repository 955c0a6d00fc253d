using System;
using System.IO;
using System.Linq;
using System.Text;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

namespace Tests003
{
    /// <summary>PFX (PKCS#12) files through the CertificateManager engine (Core.CertificateManager2) and SBPKCS12's TElPKCS12Message, made and read back by BouncyCastle (the usual PKCS#12 PBE: 3DES and RC2-40 with SHA-1; PBES2 files stop at SBPKCS5's licence check).</summary>
    public class PfxTests
    {
        static byte[] MakePfx(out Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair key, out byte[] der, string password = "secret")
        {
            key = X509CertificateTests.NewKey();
            der = X509CertificateTests.MakeCert("CN=Pfx", "CN=Pfx", key, key.Private, DateTime.UtcNow.AddDays(-1));
            var store = new Pkcs12StoreBuilder().Build();   // key: PBE-SHA1-3DES, certificate: PBE-SHA1-RC2-40, MAC: HMAC-SHA1
            var entry = new X509CertificateEntry(new X509CertificateParser().ReadCertificate(der));
            store.SetKeyEntry("k", new AsymmetricKeyEntry(key.Private), new[] { entry });
            var ms = new MemoryStream();
            store.Save(ms, password.ToCharArray(), new SecureRandom());
            return ms.ToArray();
        }

        [Fact]
        public void EngineLoadsBouncyCastlePfxSignsAndExportsPfxBouncyCastleReads()
        {
            byte[] pfx = MakePfx(out var key, out byte[] der);
            var manager = new Core.CertificateManager2(null, new object());
            manager.ImportFromBuffer(pfx, "secret");
            SBX509.TElX509Certificate cert = manager.GetPrimaryHolder().NativeCertificate;
            Assert.Equal(der, cert.CertificateBinary);
            Assert.True(cert.PrivateKeyExists);

            var crypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(SBConstants.__Global.SB_OID_SHA256_RSAENCRYPTION) { KeyMaterial = cert.KeyMaterial };
            byte[] data = Encoding.ASCII.GetBytes("signed with the PFX key"), sig = null;
            int sigSize = 0;
            crypto.SignDetached(data, 0, data.Length, ref sig, 0, ref sigSize);
            sig = new byte[sigSize];
            crypto.SignDetached(data, 0, data.Length, ref sig, 0, ref sigSize);
            var v = SignerUtilities.GetSigner("SHA256withRSA");
            v.Init(false, key.Public);
            v.BlockUpdate(data, 0, data.Length);
            Assert.True(v.VerifySignature(sig));

            byte[] again = manager.ExportToBuffer(3, true, "other");
            var store = new Pkcs12StoreBuilder().Build();
            store.Load(new MemoryStream(again), "other".ToCharArray());
            string alias = store.Aliases.Single(a => store.IsKeyEntry(a));
            Assert.Equal(der, store.GetCertificate(alias).Certificate.GetEncoded());
            Assert.Equal(((RsaPrivateCrtKeyParameters)key.Private).Exponent, ((RsaPrivateCrtKeyParameters)store.GetKey(alias).Key).Exponent);
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            byte[] pfx = MakePfx(out _, out _);
            var message = new SBPKCS12.TElPKCS12Message { Password = "wrong" };
            Assert.Equal(SBPKCS12.__Global.SB_PKCS12_ERROR_INVALID_PASSWORD, message.LoadFromBuffer(pfx));
            var manager = new Core.CertificateManager2(null, new object());
            Assert.Throws<Core.SecureBlackboxErrorBase>(() => manager.ImportFromBuffer(pfx, "wrong"));
            Assert.Null(manager.GetPrimaryHolder());
        }
    
        [Fact]
        public void StorageEngineOpensPfxFile()
        {
            byte[] pfx = MakePfx(out _, out byte[] der, "");   // no Notifier: the storage asks for the password and gets ""
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pfx");
            File.WriteAllBytes(path, pfx);
            var storage = new Core.UrlCertificateStorage(null, new object());
            for (int pass = 0; pass < 2; pass++)   // open, save back as PFX (Close(true)), open the written file
            {
                storage.Open3(path);
                Core.CertificateEntry item = storage.GetCertificateItems().GetItem2(0);
                Assert.Equal(der, item.NativeCertificate.CertificateBinary);
                Assert.True(item.NativeCertificate.PrivateKeyExists);
                storage.Close(pass == 0);
            }
            Assert.NotEqual(pfx, File.ReadAllBytes(path));
            File.Delete(path);
        }
    }
}
