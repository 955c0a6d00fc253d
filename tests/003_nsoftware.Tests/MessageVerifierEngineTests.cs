using System.Text;
using Org.BouncyCastle.Cms;
using SBPKCS7;
using Xunit;

namespace Tests003
{
    /// <summary>The MessageVerifier engine (Core.MessageVerifierComponent, the object MessageVerifier creates) on a message
    /// BouncyCastle signs. Its Verify runs SBMessages.TElMessageVerifier.Verify, which begins with the unit's refusing licence
    /// check; behind it the test takes the unit's steps for SignedData and then the engine's own result steps.</summary>
    public class MessageVerifierEngineTests
    {
        [Fact]
        public void EngineReportsValidSignatureAndCorruptedOneForOtherContent()
        {
            var (key, cert) = Pkcs7MessageTests.MakeCert(21);
            byte[] text = Encoding.ASCII.GetBytes("verified by the engine");
            var gen = new CmsSignedDataGenerator();
            gen.AddSigner(key.Private, cert, CmsSignedGenerator.DigestSha256);
            gen.AddCertificate(cert);
            byte[] der = gen.Generate(new CmsProcessableByteArray(text), true).GetEncoded();

            var engine = new Core.MessageVerifierComponent(null, new object());
            engine.SetInputBytes(der);
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => engine.Verify());

            Assert.Equal(0, Run(engine, der, text));
            Assert.Equal(0, engine.GetValidity());
            Assert.Equal("SHA256", engine.GetHashAlgorithmName());
            Assert.Equal(cert.SerialNumber.ToByteArrayUnsigned(), engine.GetSignerCertificate().NativeCertificate.SerialNumber);
            Assert.Single(engine.GetCertificates());

            Assert.Equal(8205, Run(engine, der, Encoding.ASCII.GetBytes("tampered content")));
            Assert.Equal(2, engine.GetValidity());
        }

        // TElMessageVerifier.InternalVerify's SignedData steps after the licence check, then the engine's steps after Verify.
        internal static int Run(Core.MessageVerifierComponent engine, byte[] der, byte[] content)
        {
            var v = engine.FMessageVerifier;
            v.Reset();
            var msg = new TElPKCS7Message();
            Assert.Equal(0, msg.LoadFromBuffer(der));
            v.FSignatureType = SBMessages.TSBMessageSignatureType.mstPublicKey;
            for (int i = 0; i < msg.SignedData.Certificates.Count; i++)
                v.FCertificates.Add(msg.SignedData.Certificates[i], true);
            v.ExtractCertificateIDs(msg, false);
            var hashes = new SBLists.TElByteArrayList();
            hashes.Add(SBHashFunction.TElHashFunction.Hash(SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, content, 0, content.Length));
            int result = v.VerifyAllSignatures(msg.SignedData, hashes);
            if (result == 0)
                result = v.VerifyMessageDigests(msg, new System.IO.MemoryStream(content), 0, content.Length);
            engine.ExtractSignerInfo();
            engine.CopyAttributesAndHash();
            engine.RaiseResultEvents(result);
            return result;
        }
    }
}
