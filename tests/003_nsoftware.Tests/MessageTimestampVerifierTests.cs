using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Tsp;
using Xunit;

namespace Tests003
{
    /// <summary>Core.TimestampVerifier (the MessageTimestampVerifier engine) on an RFC 5544 TimestampedData made with
    /// BouncyCastle: the imprint check over the content, then the token's signature check through SBMessages'
    /// TElMessageVerifier, whose Verify begins with the refusing licence check.</summary>
    public class MessageTimestampVerifierTests
    {
        static byte[] Stamped(string content, string stampedContent)
        {
            var gen = new TimeStampRequestGenerator();
            gen.SetCertReq(true);
            var req = gen.Generate(TspAlgorithms.Sha256, TspClientTests.Sha256(stampedContent));
            var token = ContentInfo.GetInstance(Asn1Object.FromByteArray(new TimeStampResponse(TspClientTests.Answer(req)).TimeStampToken.GetEncoded()));
            var tsd = new TimeStampedData(null, null, new DerOctetString(Encoding.ASCII.GetBytes(content)),
                new Evidence(new TimeStampTokenEvidence(new TimeStampAndCrl(token))));
            return new ContentInfo(CmsObjectIdentifiers.TimestampedData, tsd).GetEncoded();
        }

        [Fact]
        public void TimestampedDataIsReadAndItsImprintMatches()
        {
            var engine = new Core.TimestampVerifier(null, new object());
            engine.SetInputBytes(Stamped("hello", "hello"));
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => engine.Verify());
            Assert.Equal(Encoding.ASCII.GetBytes("hello"), engine.GetOutputBytes());
            Assert.Equal(TspClientTests.Cert.GetEncoded(), engine.GetSignerCertificate().NativeCertificate.CertificateBinary);
            Assert.NotEqual("", engine.GetTimeText());
        }

        [Fact]
        public void TimestampOverOtherContentIsInvalid()
        {
            var engine = new Core.TimestampVerifier(null, new object());
            engine.SetInputBytes(Stamped("hello", "other"));
            engine.Verify();
            Assert.Equal(2, engine.GetValidityResult());
        }
    }
}
