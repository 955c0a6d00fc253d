using System.Text;
using Org.BouncyCastle.Cms;
using SBPKCS7;
using Xunit;

namespace Tests003
{
    /// <summary>SBMessages.TElMessageVerifier (the MessageVerifier engine's verifier) on a message BouncyCastle signs. Its
    /// Verify calls begin with the unit's licence check, which refuses; VerifyAllSignatures is the step behind it.</summary>
    public class MessageVerifierTests
    {
        [Fact]
        public void BouncyCastleSignatureVerifiesAndTamperedOneDoesNot()
        {
            var (key, cert) = Pkcs7MessageTests.MakeCert(11);
            byte[] text = Encoding.ASCII.GetBytes("signed by BouncyCastle");
            var gen = new CmsSignedDataGenerator();
            gen.AddSigner(key.Private, cert, CmsSignedGenerator.DigestSha256);
            gen.AddCertificate(cert);
            byte[] der = gen.Generate(new CmsProcessableByteArray(text), true).GetEncoded();

            var msg = new TElPKCS7Message();
            Assert.Equal(0, msg.LoadFromBuffer(der));
            var verifier = new SBMessages.TElMessageVerifier(null) { CertStorage = msg.SignedData.Certificates };
            var hashes = new SBLists.TElByteArrayList();
            hashes.Add(SBHashFunction.TElHashFunction.Hash(SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, text, 0, text.Length));
            Assert.Equal(0, verifier.VerifyAllSignatures(msg.SignedData, hashes));
            Assert.Equal(SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, verifier.HashAlgorithm);

            byte[] sig = msg.SignedData.get_Signers(0).EncryptedDigest;
            sig[sig.Length - 1] ^= 1;
            msg.SignedData.get_Signers(0).EncryptedDigest = sig;
            Assert.NotEqual(0, verifier.VerifyAllSignatures(msg.SignedData, hashes));

            byte[] outBuf = new byte[der.Length];
            int size = outBuf.Length;
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => verifier.Verify(der, ref outBuf, ref size));
        }
    }
}
