using System.ComponentModel;
using System.IO;
using SBPublicKeyCrypto;
using Xunit;

namespace Tests003
{
    /// <summary>CryptoKeyStorage's engine (Core.Pkcs11KeyStorage, the object the component creates) over a file key storage, and its licence check.</summary>
    public class CryptoKeyStorageTests
    {
        [Fact]
        public void EngineKeepsAKeyInAFileStorageAcrossReopen()
        {
            var km = new TElRSAKeyMaterial();
            km.Generate(1024);
            var key = new Core.CryptoKey2();
            key.AssignKey(km);
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            var storage = new Core.Pkcs11KeyStorage(null, new object());
            storage.CreateNew("file", path);
            storage.SetPinnedKey(key);
            storage.AddPinned();
            storage.Close(true);

            storage.Open(path);
            Assert.Single(storage.GetKeys());
            var loaded = (TElRSAKeyMaterial)storage.GetKeys()[0].NativeKey;
            Assert.True(loaded.SecretKey);
            Assert.Equal(km.SavePublic(), loaded.SavePublic());
            storage.Remove(0);
            storage.Close(true);

            storage.Open("file://" + path);
            Assert.Empty(storage.GetKeys());
            storage.Close(false);
            File.Delete(path);
        }

        [Fact]
        public void EngineRejectsUnknownLocationAndForeignFileAndComponentRefusesWithoutKey()
        {
            var storage = new Core.Pkcs11KeyStorage(null, new object());
            var e = Assert.Throws<Core.SecureBlackboxErrorBase>(() => storage.Open("nosuch://x"));
            Assert.Equal(28311561, e.GetErrorCode());

            string path = Path.GetTempFileName();
            File.WriteAllText(path, "not a key storage");
            Assert.Throws<Core.SecureBlackboxErrorBase>(() => storage.Open(path));
            Assert.False(storage.HasStorage());
            File.Delete(path);

            using (var component = new nsoftware.SecureBlackbox.CryptoKeyStorage())
                Assert.Throws<LicenseException>(() => component.Remove(0));
        }
    }
}
