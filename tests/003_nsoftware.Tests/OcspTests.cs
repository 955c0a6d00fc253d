using System;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Ocsp;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using SBCustomCertStorage;
using SBOCSPClient;
using SBOCSPServer;
using SBX509;
using Xunit;

namespace Tests003
{
    /// <summary>The OCSP units as the OCSPManager engine wires them to make a response: a request built by TElFileOCSPClient,
    /// answered and signed (built-in RSA) by TElOCSPServer, read back by TElOCSPResponse; BouncyCastle checks the DER.</summary>
    public class OcspTests
    {
        static (AsymmetricCipherKeyPair, X509Certificate) Make(string subject, long serial, AsymmetricCipherKeyPair issuerKey, string issuer)
        {
            var gen = new RsaKeyPairGenerator();
            gen.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            var key = gen.GenerateKeyPair();
            var g = new X509V3CertificateGenerator();
            g.SetSerialNumber(BigInteger.ValueOf(serial));
            g.SetIssuerDN(new X509Name(issuer ?? subject));
            g.SetSubjectDN(new X509Name(subject));
            g.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            g.SetNotAfter(DateTime.UtcNow.AddDays(30));
            g.SetPublicKey(key.Public);
            return (key, g.Generate(new Asn1SignatureFactory("SHA256WithRSA", (issuerKey ?? key).Private)));
        }

        static TElX509Certificate Load(X509Certificate cert, AsymmetricCipherKeyPair key = null)
        {
            var c = new TElX509Certificate(null);
            c.LoadFromBuffer(cert.GetEncoded());
            if (key != null)
                c.LoadKeyFromBuffer(PrivateKeyInfoFactory.CreatePrivateKeyInfo(key.Private).ParsePrivateKey().GetEncoded());
            return c;
        }

        static byte[] Respond(TElX509Certificate leaf, TElX509Certificate ca, byte[] nonce)
        {
            var certs = new TElMemoryCertStorage();
            certs.Add(leaf, false);
            var issuers = new TElMemoryCertStorage();
            issuers.Add(ca, true);
            var client = new TElFileOCSPClient(null) { CertStorage = certs, IssuerCertStorage = issuers, Nonce = nonce, ExplicitIssuerCert = true };
            byte[] request = null, reply = null;
            Assert.Equal(0, client.CreateRequest(ref request));
            var server = new TElOCSPServer(null) { ResponderIdType = 0, IncludeCertificates = true, SigningCertStorage = issuers };
            server.OnCertificateCheck += (object s, byte[] alg, byte[] nameHash, byte[] keyHash, byte[] serial, ref short status, ref int reason,
                ref DateTime revoked, ref DateTime thisUpdate, ref DateTime nextUpdate) =>
            {
                status = SBOCSPCommon.__Global.csRevoked;
                reason = 2; // key compromise
                revoked = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            };
            Assert.Equal(0, server.ProcessRequest(request, ref reply));
            return reply;
        }

        [Fact]
        public void ResponseMadeForCertificateIsReadBackWithItsStatus()
        {
            var (caKey, caCert) = Make("CN=OCSP CA", 1, null, null);
            var (_, leafCert) = Make("CN=Leaf", 0x1234, caKey, "CN=OCSP CA");
            TElX509Certificate ca = Load(caCert, caKey), leaf = Load(leafCert);
            byte[] nonce = { 1, 2, 3, 4, 5, 6, 7, 8 };
            byte[] reply = Respond(leaf, ca, nonce);

            var resp = new TElOCSPResponse();
            resp.Load(reply, 0, reply.Length);
            Assert.Equal(0, resp.ResponseStatus);
            Assert.Equal(1, resp.ResponseCount);
            Assert.Equal(0, resp.FindResponse(leaf, ca));
            Assert.Equal(SBOCSPCommon.__Global.csRevoked, resp[0].CertStatus);
            Assert.Equal(2, resp[0].RevocationReasons);
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), resp[0].RevocationTime);
            Assert.Equal(nonce, resp.Nonce);
            Assert.Equal(SBPKICommon.TSBCMSSignatureValidity.csvValid, resp.Validate(ca));

            var basic = (BasicOcspResp)new OcspResp(reply).GetResponseObject();
            Assert.True(basic.Verify(caCert.GetPublicKey()));
            var single = basic.Responses[0];
            Assert.True(new CertificateID(CertificateID.DigestSha1, caCert, leafCert.SerialNumber).Equals(single.GetCertID()));
            Assert.Equal(CrlReason.KeyCompromise, ((RevokedStatus)single.GetCertStatus()).RevocationReason);
        }

        [Fact]
        public void ResponseOfAnotherIssuerOrMalformedIsRejected()
        {
            var (caKey, caCert) = Make("CN=OCSP CA", 1, null, null);
            var (otherKey, otherCert) = Make("CN=OCSP CA", 2, null, null);
            var (_, leafCert) = Make("CN=Leaf", 7, caKey, "CN=OCSP CA");
            byte[] reply = Respond(Load(leafCert), Load(caCert, caKey), null);
            var resp = new TElOCSPResponse();
            resp.Load(reply, 0, reply.Length);
            Assert.Equal(SBPKICommon.TSBCMSSignatureValidity.csvInvalid, resp.Validate(Load(otherCert)));
            Assert.Equal(-1, resp.FindResponse(Load(leafCert), Load(otherCert)));

            var e = Assert.Throws<SBOCSPCommon.EElOCSPError>(() => resp.Load(reply, 0, reply.Length - 5));
            Assert.Equal(SBOCSPCommon.__Global.SB_OCSP_ERROR_INVALID_RESPONSE, e.ErrorCode);
        }
    }
}
