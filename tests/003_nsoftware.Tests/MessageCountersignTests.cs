using System.Linq;
using System.Text;
using Org.BouncyCastle.Cms;
using SBPKCS7;
using Xunit;

namespace Tests003
{
    /// <summary>MessageSigner engine's countersigning and MAC signing (Core.SignerComponent over SBMessages.TElMessageSigner); the
    /// countersignature is read back by the MessageVerifier engine's steps (MessageVerifierEngineTests.Run) and BouncyCastle.</summary>
    public class MessageCountersignTests
    {
        static (Core.SignerComponent, Org.BouncyCastle.X509.X509Certificate, Org.BouncyCastle.Crypto.AsymmetricKeyParameter) Engine(long serial, byte[] input)
        {
            var (key, cert) = Pkcs7MessageTests.MakeCert(serial);
            byte[] der = cert.GetEncoded();
            var entry = new Core.CertificateEntry(der, 0, der.Length);
            entry.NativeCertificate.LoadKeyFromBuffer(Org.BouncyCastle.Pkcs.PrivateKeyInfoFactory.CreatePrivateKeyInfo(key.Private).ParsePrivateKey().GetEncoded());
            var engine = new Core.SignerComponent(null, new object());
            engine.SetSignerCertificate(entry);
            engine.SetRecipientCertificate(entry);
            engine.SetInputBytes(input);
            return (engine, cert, key.Private);
        }

        [Fact]
        public void CountersignatureVerifiesAndFailsOverAnotherSignatureValue()
        {
            byte[] text = Encoding.ASCII.GetBytes("signed, then countersigned"), other = Encoding.ASCII.GetBytes("other content");
            var (signer, _, _) = Engine(31, text);
            signer.Sign();
            var (counter, counterCert, _) = Engine(32, signer.GetOutputBytes());
            counter.Countersign();
            byte[] der = counter.GetOutputBytes();

            var verifier = new Core.MessageVerifierComponent(null, new object());
            Assert.Equal(0, MessageVerifierEngineTests.Run(verifier, der, text));
            Assert.Equal(0, verifier.FMessageVerifier.GetCountersignatureVerificationResults(0));
            var cs = new CmsSignedData(der).GetSignerInfos().GetSigners().Single().GetCounterSignatures().GetSigners().Single();
            Assert.True(cs.Verify(counterCert));

            // The countersignature moved to a signature of other content by the same signer.
            var a = new TElPKCS7Message();
            a.LoadFromBuffer(der);
            Assert.Equal(text, a.SignedData.Content);
            signer.SetInputBytes(other);
            signer.Sign();
            var b = new TElPKCS7Message();
            b.LoadFromBuffer(signer.GetOutputBytes());
            a.SignedData.get_Signers(0).UbribemexatedAttributes.Copy(b.SignedData.get_Signers(0).UbribemexatedAttributes);
            byte[] moved = null;
            int size = 0;
            b.SaveToBuffer(ref moved, ref size);
            moved = new byte[size];
            b.SaveToBuffer(ref moved, ref size);
            verifier.FMessageVerifier.CertStorage = a.SignedData.Certificates;
            Assert.Equal(8210, MessageVerifierEngineTests.Run(verifier, moved, other));
            Assert.Equal(8205, verifier.FMessageVerifier.GetCountersignatureVerificationResults(0));
        }

        [Fact]
        public void MacSignatureIsReadByBouncyCastle()
        {
            byte[] text = Encoding.ASCII.GetBytes("MAC-signed by the engine");
            var (engine, cert, key) = Engine(33, text);
            engine.SetSignatureType(4);
            engine.Sign();

            var ad = Org.BouncyCastle.Asn1.Cms.AuthenticatedData.GetInstance(Org.BouncyCastle.Asn1.Cms.ContentInfo.GetInstance(engine.GetOutputBytes()).Content);
            var rsa = new Org.BouncyCastle.Crypto.Encodings.Pkcs1Encoding(new Org.BouncyCastle.Crypto.Engines.RsaEngine());
            rsa.Init(false, key);
            byte[] wrapped = Org.BouncyCastle.Asn1.Cms.KeyTransRecipientInfo.GetInstance(ad.RecipientInfos[0].ToAsn1Object()).EncryptedKey.GetOctets();
            var hmac = new Org.BouncyCastle.Crypto.Macs.HMac(new Org.BouncyCastle.Crypto.Digests.Sha256Digest());
            hmac.Init(new Org.BouncyCastle.Crypto.Parameters.KeyParameter(rsa.ProcessBlock(wrapped, 0, wrapped.Length)));
            Assert.Equal(text, ((Org.BouncyCastle.Asn1.Asn1OctetString)ad.EncapsulatedContentInfo.Content).GetOctets());
            hmac.BlockUpdate(text, 0, text.Length);
            Assert.Equal(ad.Mac.GetOctets(), Org.BouncyCastle.Security.MacUtilities.DoFinal(hmac));
        }
    }
}
