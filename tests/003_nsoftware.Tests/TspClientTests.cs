using System;
using System.IO;
using System.Text;
using Org.BouncyCastle.Asn1.Cmp;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.Utilities.Collections;
using Org.BouncyCastle.X509;
using SBTSPClient;
using Xunit;

namespace Tests003
{
    /// <summary>SBTSPClient's TElFileTSPClient (the file TSP client the timestamping engines configure): it builds the RFC 3161
    /// request for a digest, hands it to its handler (here BouncyCastle's TSA with a test TSA certificate) and reads the reply
    /// back; BouncyCastle checks the request it got and the token the client returns.</summary>
    public class TspClientTests
    {
        static readonly AsymmetricCipherKeyPair Key;
        internal static readonly X509Certificate Cert;

        static TspClientTests()
        {
            var kpg = new RsaKeyPairGenerator();
            kpg.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            Key = kpg.GenerateKeyPair();
            var g = new X509V3CertificateGenerator();
            g.SetSerialNumber(BigInteger.ValueOf(7));
            g.SetIssuerDN(new X509Name("CN=Test TSA"));
            g.SetSubjectDN(new X509Name("CN=Test TSA"));
            g.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            g.SetNotAfter(DateTime.UtcNow.AddDays(1));
            g.SetPublicKey(Key.Public);
            g.AddExtension(X509Extensions.ExtendedKeyUsage, true, new ExtendedKeyUsage(KeyPurposeID.id_kp_timeStamping));
            Cert = g.Generate(new Asn1SignatureFactory("SHA256WithRSA", Key.Private));
        }

        /// <summary>BouncyCastle's TSA answering a request (or, with otherDigest, a request for another digest).</summary>
        internal static byte[] Answer(TimeStampRequest req, byte[] otherDigest = null)
        {
            if (otherDigest != null)
                req = new TimeStampRequestGenerator().Generate(TspAlgorithms.Sha256, otherDigest, req.Nonce);
            var tg = new TimeStampTokenGenerator(Key.Private, Cert, TspAlgorithms.Sha256, "1.2.3.4");
            tg.SetCertificates(CollectionUtilities.CreateStore(new[] { Cert }));
            return new TimeStampResponseGenerator(tg, TspAlgorithms.Allowed).Generate(req, BigInteger.ValueOf(42), DateTime.UtcNow).GetEncoded();
        }

        static int serverResult, failureInfo;

        static int Stamp(byte[] digest, Func<TimeStampRequest, byte[]> tsa, out byte[] token, out TElFileTSPClient client)
        {
            var c = new TElFileTSPClient { HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, IncludeCertificates = true };
            c.OnTimestampNeeded += (object s, Stream rq, Stream rp, ref bool ok) =>
            {
                var req = new TimeStampRequest(new BinaryReader(rq).ReadBytes((int)rq.Length));
                byte[] a = tsa(req);
                rp.Write(a, 0, a.Length);
            };
            token = null;
            client = c;
            return c.Timestamp(digest, ref serverResult, ref failureInfo, ref token);
        }

        internal static byte[] Sha256(string s) => DigestUtilities.CalculateDigest("SHA-256", Encoding.ASCII.GetBytes(s));

        [Fact]
        public void TokenForTheDigestIsMadeAndReadBack()
        {
            byte[] digest = Sha256("document");
            TimeStampRequest seen = null;
            Assert.Equal(0, Stamp(digest, r => { seen = r; return Answer(r); }, out byte[] token, out var client));
            Assert.Equal(digest, seen.GetMessageImprintDigest());
            Assert.True(seen.CertReq);

            var tst = new TimeStampToken(new CmsSignedData(token));
            tst.Validate(Cert);
            Assert.Equal(digest, tst.TimeStampInfo.GetMessageImprintDigest());
            Assert.Equal(digest, client.TSPInfo.HashedData);
            Assert.Equal(new byte[] { 42 }, client.TSPInfo.SerialNumber);
            Assert.Equal(seen.Nonce, new BigInteger(1, client.TSPInfo.Nonce));
            Assert.InRange(client.TSPInfo.Time, DateTime.UtcNow.AddMinutes(-5), DateTime.UtcNow.AddMinutes(5));
        }

        [Fact]
        public void TokenOverAnotherDigestMalformedOrRejectedReplyIsRefused()
        {
            Assert.Equal(SBTSPCommon.__Global.SB_TSP_ERROR_WRONG_IMPRINT,
                Stamp(Sha256("document"), r => Answer(r, Sha256("other")), out _, out _));
            Assert.Equal(SBTSPCommon.__Global.SB_TSP_ERROR_WRONG_DATA,
                Stamp(Sha256("document"), r => new byte[] { 0x30, 0x03, 0x02, 0x01 }, out _, out _));
            Assert.Equal(SBTSPCommon.__Global.SB_TSP_ERROR_REQUEST_REJECTED, Stamp(Sha256("document"), r => new TimeStampResponseGenerator(null, TspAlgorithms.Allowed)
                .GenerateFailResponse(PkiStatus.Rejection, PkiFailureInfo.BadDataFormat, "refused").GetEncoded(), out _, out _));
            Assert.Equal((2, SBTSPCommon.__Global.tfiBadDataFormat), (serverResult, failureInfo));
        }
    }
}
