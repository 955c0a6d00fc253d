using System;
using Xunit;

namespace Tests003
{
    /// <summary>KMIPServer: its engine Core.KmipServerComponent (TElKMIPSimpleServer over the TLS server transport) on 127.0.0.1, served to the KMIP client engine.</summary>
    public class KMIPServerTests
    {
        [Fact]
        public void ServerEngineAddsKeyFromClientEngine()
        {
            // The engine as the KMIPServer component makes it, the component as its event sink.
            var component = new nsoftware.SecureBlackbox.KMIPServer();
            component.OnKMIPAuthAttempt += (s, e) => e.Accept = e.Username == "user" && e.Password == "secret";
            string group = null;
            byte[] added = null;
            Core.KmipServerComponent server = null;
            component.OnAddKey += (s, e) =>
            {
                server.GetClientKey(e.ConnectionId);
                added = ((SBSymmetricCrypto.TElSymmetricKeyMaterial)server.ReadClientKey().NativeKey).Key;
                group = e.Group; e.KeyId = "key-1"; e.OperationStatus = 1;
            };
            component.OnGenerateKeyPair += (s, e) => { e.PrivateKeyId = "priv-" + e.KeyLength; e.PublicKeyId = "pub"; e.OperationStatus = 1; };
            server = new Core.KmipServerComponent(component, new object());
            server.WriteHost("127.0.0.1");
            server.WriteListenPort(0);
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
                var key = new byte[16];
                new Random(3).NextBytes(key);
                var pinned = new Core.CryptoKey2();
                pinned.AssignKey(new SBSymmetricCrypto.TElSymmetricKeyMaterial(SBConstants.__Global.SB_ALGORITHM_CNT_AES128) { Key = key });
                engine.SetPinnedKey(pinned);
                Assert.Equal("key-1", engine.AddKey("keys", false));
                Assert.Equal("keys", group);
                Assert.Equal(key, added);
                Assert.StartsWith("priv-1024", engine.GenerateKey("RSA", "", "", 1024, "", false));
                // A wrong password: the server refuses the request.
                engine.SetPassword("wrong");
                Assert.Contains("authentication", Assert.ThrowsAny<Exception>(() => engine.AddKey("keys", false)).Message);
            }
            finally
            {
                server.Stop();
            }
            // The component's own Start stops at the refusing licence check.
            Assert.Throws<System.ComponentModel.LicenseException>(() => component.Start());
        }
    }
}
