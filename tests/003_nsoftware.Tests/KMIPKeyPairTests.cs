using System;
using System.Collections.Generic;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using SBKMIPCommon;
using SBKMIPUtils;
using Xunit;

namespace Tests003
{
    /// <summary>KMIP key pairs and certificates: the client engine's GenerateKey (Create Key Pair) and Generate (Certify) against TElKMIPServer on 127.0.0.1.</summary>
    public class KMIPKeyPairTests
    {
        [Fact]
        public void ClientEngineCreatesKeyPairAndCertifiesIt()
        {
            var store = new Dictionary<string, TElKMIPObject>();
            var server = KMIPClientServerTests.KeyServer(store);
            server.OnCreateKeyPair += (object s, long c, SBKMIPOperations.TElKMIPCreateKeyPairRequest r, ref int st) =>
            {
                var key = new SBPublicKeyCrypto.TElRSAKeyMaterial();
                key.Generate(1024);
                store["1"] = TElKMIPUtils.SetPrivateKey(key, 0);
                store["2"] = TElKMIPUtils.SetPublicKey(key, 0);
                server.CreateKeyPair(0, "1", "2", null, null, r.UniqueID);
            };
            server.OnCertify += (object s, long c, SBKMIPOperations.TElKMIPCertifyRequest r, ref int st) =>
            {
                if (!store.TryGetValue(r.UniqueIdentifier, out var o)) { st = server.BaseFailureResponse(r.Operation, (int)SBKMIPMessage.TElKMIPResultReason.mrrItemNotFound, r.UniqueID); return; }
                var pub = TElKMIPUtils.GetPublicKey((TElKMIPPublicKeyObject)o);
                byte[] spki = null; int size = 0;
                pub.SavePublic(ref spki, 0, ref size);
                spki = new byte[size];
                pub.SavePublic(ref spki, 0, ref size);
                var ca = new RsaKeyPairGenerator();
                ca.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new SecureRandom(), 1024));
                var cg = new X509V3CertificateGenerator();
                cg.SetSerialNumber(BigInteger.Three);
                cg.SetIssuerDN(new X509Name("CN=KMIP CA"));
                cg.SetSubjectDN(new X509Name("CN=key 2"));
                cg.SetNotBefore(DateTime.UtcNow.AddDays(-1));
                cg.SetNotAfter(DateTime.UtcNow.AddDays(1));
                cg.SetPublicKey(PublicKeyFactory.CreateKey(spki));
                byte[] der = cg.Generate(new Asn1SignatureFactory("SHA256WITHRSA", ca.GenerateKeyPair().Private)).GetEncoded();
                var cert = new SBX509.TElX509Certificate();
                cert.LoadFromBuffer(der);
                store["3"] = TElKMIPUtils.SetCertificate(cert, 1);
                server.Certify(0, "3", null, r.UniqueID);
            };
            var listener = KMIPClientServerTests.Listen(server);
            try
            {
                var component = new nsoftware.SecureBlackbox.KMIPClient();
                component.OnTLSCertValidate += (s, e) => e.Accept = true;
                var engine = new Core.KMIPClient2(component, new object());
                engine.SetServerUrl("kmips://127.0.0.1:" + listener.BoundPort);
                engine.SetUserName("user");
                engine.SetPassword("secret");
                Assert.StartsWith("1", engine.GenerateKey("RSA", "", "", 1024, "", false));
                Assert.Equal(1024, ((TElKMIPPrivateKeyObject)store["1"]).KeyBlock.CryptographicLength);
                Assert.Equal("3", engine.Generate("2", false));
                var issued = TElKMIPUtils.GetCertificate((TElKMIPCertificateObject)store["3"]);
                Assert.Equal(1024, issued.KeyMaterial.Bits);
                // Certifying an unknown key: the server's Item Not Found comes back as the engine's error.
                Assert.Contains("Object not found", Assert.ThrowsAny<Exception>(() => engine.Generate("9", false)).Message);
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
