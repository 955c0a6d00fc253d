using System;
using System.IO;
using System.Text;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using SBDCServer;
using Xunit;

namespace Tests003
{
    /// <summary>The Authenticator engine's (Core.Authenticator2) "dcauth" method through the first-commit EvsaVel authenticator:
    /// the engine's PSK-signed DC request is answered by a DC server the test runs (its steps after
    /// TElDCStandardServer.BeginProcess's refusing licence check), whose sign handler signs with a key the test generates;
    /// the engine verifies the signature against its certificate.</summary>
    public class AuthenticatorDcAuthTests
    {
        static AsymmetricCipherKeyPair NewKey()
        {
            var g = new RsaKeyPairGenerator();
            g.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            return g.GenerateKeyPair();
        }

        static int Authenticate(AsymmetricCipherKeyPair certKey, AsymmetricCipherKeyPair signKey)
        {
            var gen = new X509V3CertificateGenerator();
            gen.SetSerialNumber(BigInteger.One);
            gen.SetIssuerDN(new X509Name("CN=dc signer"));
            gen.SetSubjectDN(new X509Name("CN=dc signer"));
            gen.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            gen.SetNotAfter(DateTime.UtcNow.AddDays(1));
            gen.SetPublicKey(certKey.Public);
            byte[] der = gen.Generate(new Asn1SignatureFactory("SHA256WithRSA", certKey.Private)).GetEncoded();

            var engine = new Core.Authenticator2(null, new object());
            engine.SetDefaultMethod("dcauth");
            engine.SetCertificate(new Core.CertificateEntry(der, 0, der.Length));
            engine.GetDcSettings().SetTitle("client1");
            engine.GetDcSettings().SetUrl("s3cret");
            Assert.Equal(0, engine.BegibribeMexation("carol"));
            var info = engine.GetAuthInfo();
            Assert.Equal("dcauth", info.GetAuthMethod());

            var server = new TElDCStandardServer();
            server.SecurityParameters.RequireSignature = true;
            server.AddRequestSignatureHandler(new TElDCServerPSKRequestSignatureHandler { KeyID = "client1", KeySecret = "s3cret" });
            var signer = new TElDCSignOperationHandler();
            signer.OnSignRequest += (object s, byte[] hash, byte[] alg, Messaging.TSBDCRequestedCertificatesOption rc, SBRDN.TElRelativeDistinguishedName i,
                SBRDN.TElRelativeDistinguishedName p, SBRDN.TElRelativeDistinguishedName k, SBRDN.TElRelativeDistinguishedName o, ref byte[] result) =>
            {
                var rsa = SignerUtilities.GetSigner("NONEwithRSA");
                rsa.Init(true, signKey.Private);
                byte[] digestInfo = new DigestInfo(new AlgorithmIdentifier(NistObjectIdentifiers.IdSha256, Org.BouncyCastle.Asn1.DerNull.Instance), hash).GetDerEncoded();
                rsa.BlockUpdate(digestInfo, 0, digestInfo.Length);
                result = rsa.GenerateSignature();
            };
            server.AddOperationHandler(signer);

            var node = new SBDCEnc.TElDCNode();
            node.LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes(info.GetAuthMethodParams())), 0, SBDCXMLEnc.__Global.DCXMLEncoding());
            var request = new TElDCServerRequest(server, node);
            request.BeginProcess();
            var response = new MemoryStream();
            server.EndProcess(request, response, SBDCXMLEnc.__Global.DCXMLEncoding());
            return engine.ContinueAuthentication(info.GetState(), Encoding.UTF8.GetString(response.ToArray()));
        }

        [Fact]
        public void DcAuthSignedWithCertificateKeySucceeds()
        {
            var key = NewKey();
            Assert.Equal(1, Authenticate(key, key));
        }

        [Fact]
        public void DcAuthSignedWithAnotherKeyFails()
        {
            Assert.Equal(2, Authenticate(NewKey(), NewKey()));
        }
    }
}
