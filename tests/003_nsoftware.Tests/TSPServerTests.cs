using System;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.X509;
using Xunit;

namespace Tests003
{
    /// <summary>SBTSPServer's TElFileTSPServer: its request handling begins with the refusing licence check; behind it, the
    /// server signs a TSTInfo through SBCMS' TElSignedCMSMessage, and BouncyCastle validates the reply's token.</summary>
    public class TSPServerTests
    {
        [Fact]
        public void ServerTokenValidatesWithBouncyCastle()
        {
            var kpg = new RsaKeyPairGenerator();
            kpg.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            AsymmetricCipherKeyPair key = kpg.GenerateKeyPair();
            var g = new X509V3CertificateGenerator();
            g.SetSerialNumber(BigInteger.ValueOf(9));
            g.SetIssuerDN(new X509Name("CN=Server TSA"));
            g.SetSubjectDN(new X509Name("CN=Server TSA"));
            g.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            g.SetNotAfter(DateTime.UtcNow.AddDays(1));
            g.SetPublicKey(key.Public);
            g.AddExtension(X509Extensions.ExtendedKeyUsage, true, new ExtendedKeyUsage(KeyPurposeID.id_kp_timeStamping));
            X509Certificate cert = g.Generate(new Asn1SignatureFactory("SHA256WithRSA", key.Private));
            var tsaCert = new SBX509.TElX509Certificate(null);
            tsaCert.LoadFromBuffer(cert.GetEncoded());
            tsaCert.LoadKeyFromBuffer(Org.BouncyCastle.Pkcs.PrivateKeyInfoFactory.CreatePrivateKeyInfo(key.Private).ParsePrivateKey().GetEncoded());
            var certs = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
            certs.Add(tsaCert, true);

            byte[] digest = TspClientTests.Sha256("stamped data");
            var request = new TimeStampRequestGenerator();
            request.SetCertReq(true);
            byte[] req = request.Generate(TspAlgorithms.Sha256, digest).GetEncoded();

            var server = new SBTSPServer.TElFileTSPServer();
            server.Certificates = certs;
            server.DefaultPolicy = new byte[] { 0x2a, 0x03, 0x04 }; // the TSA policy 1.2.3.4
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => server.LoadRequestFromStream(new System.IO.MemoryStream(req)));

            // Behind the check: the request's imprint and options as ProcessRequest keeps them, then the reply.
            var parsed = new TimeStampRequest(req);
            server.FMessageImprint = Org.BouncyCastle.Asn1.Tsp.TimeStampReq.GetInstance(Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(req)).MessageImprint.GetEncoded();
            server.TSPInfo.FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
            server.FCertReq = parsed.CertReq;
            server.TSPInfo.SerialNumber = new byte[] { 0x2a };
            server.TSPInfo.Time = DateTime.UtcNow;
            byte[] reply = null;
            Assert.True(server.CreateReply(0, 0, ref reply));

            var response = new TimeStampResponse(reply);
            response.Validate(parsed);
            response.TimeStampToken.Validate(cert);
            Assert.Equal(digest, response.TimeStampToken.TimeStampInfo.GetMessageImprintDigest());
            Assert.Equal(42, response.TimeStampToken.TimeStampInfo.SerialNumber.IntValue);
        }
    }
}
