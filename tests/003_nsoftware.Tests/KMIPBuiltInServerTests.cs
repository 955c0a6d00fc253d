using System;
using Xunit;

namespace Tests003
{
    /// <summary>KMIPServer with a store file: the simple server's built-in server (TElKMIPBuiltInServer over TElUniversalCertStorage) on 127.0.0.1, served to the KMIP client engine.</summary>
    public class KMIPBuiltInServerTests
    {
        [Fact]
        public void BuiltInServerCreatesGetsLocatesAndDestroysKey()
        {
            string store = System.IO.Path.GetTempFileName();
            System.IO.File.Delete(store);
            var component = new nsoftware.SecureBlackbox.KMIPServer();
            component.OnKMIPAuthAttempt += (s, e) => e.Accept = e.Username == "user" && e.Password == "secret";
            var server = new Core.KmipServerComponent(component, new object());
            server.WriteHost("127.0.0.1");
            server.WriteListenPort(0);
            server.WriteServerKeyName(store);
            var certs = new Core.CertificateList2();
            certs.Add(TLSServerTests.ServerCertificate());
            server.WriteTrustedStore(certs);
            server.ReadTlsSettings().TLSMode = 3;
            server.Start();
            try
            {
                var client = new nsoftware.SecureBlackbox.KMIPClient();
                client.OnTLSCertValidate += (s, e) => e.Accept = true;
                var engine = new Core.KMIPClient2(client, new object());
                engine.SetServerUrl("kmips://127.0.0.1:" + server.ReadBoundPort());
                engine.SetUserName("user");
                engine.SetPassword("secret");
                string id = engine.GenerateKey("AES", "", "", 128, "", false);
                Assert.True(System.IO.File.Exists(store));
                engine.List(0, "objectid", 0, 0, false);
                Assert.Equal(1, engine.GetObjectCache().Count);
                engine.ReadKey(id);
                Assert.Equal(16, ((SBSymmetricCrypto.TElSymmetricKeyMaterial)engine.GetPinnedKey().NativeKey).Key.Length);
                engine.Remove(id);
                // The destroyed key is gone from the store file: Get answers Item Not Found.
                Assert.Contains("Object not found", Assert.ThrowsAny<Exception>(() => engine.ReadKey(id)).Message);
            }
            finally
            {
                server.Stop();
                System.IO.File.Delete(store);
            }
        }
    }
}
