using System.Text;
using Xunit;

namespace Tests003
{
    /// <summary>Remote (DC) CAdES signing: the signer engine pre-signs (the CAdES processor's Create*Async over the first-commit
    /// TElCMSSignature.InitiateAsyncSign: a PSK-signed PKCS #1 request, the signature marked with its async ID), DCAuth's
    /// engine answers with MessageSignerAsyncTests' steps, the engine completes (TElCMSSignature.CompleteAsyncSign) and the
    /// verifier engine finds the signature valid.</summary>
    public class CAdESAsyncTests
    {
        static readonly Core.CertificateEntry Cert;
        static readonly SBPublicKeyCrypto.TElPublicKeyMaterial RemoteKey;

        static CAdESAsyncTests()
        {
            var (key, cert) = Pkcs7MessageTests.MakeCert(31);
            Cert = MessageSignerAsyncTests.Entry(cert, null);
            RemoteKey = MessageSignerAsyncTests.Entry(cert, key.Private).NativeCertificate.KeyMaterial;
        }

        static string Answer(string request)
        {
            return MessageSignerAsyncTests.Answer(request, RemoteKey);
        }

        static void SetAsync(Core.ExternalCryptoSettings settings)
        {
            settings.Title = "client1";
            settings.Url = "s3cret";
            settings.Notes = "doc-7";
            settings.Description = "note";
        }

        /// <summary>The CAdES signer engine: BES from InputBytes (begin), or the pre-signed document (end).</summary>
        static Core.CadesSigner Signer(byte[] input, bool begin)
        {
            var signer = new Core.CadesSigner(null, new object());
            if (begin)
                signer.InputBytes = input;
            else
                signer.SetRawCertificate(input);
            signer.SigningCertificate = Cert;
            SetAsync(signer.GetAsyncDocument());
            ((Core.CadesSignatureSettings)signer.NewSignature).SetSigningLevel(6); // BES
            return signer;
        }

        [Fact]
        public void AsyncBESSignatureCompletedFromDCAuthReplyVerifies()
        {
            byte[] text = Encoding.ASCII.GetBytes("CAdES signed by a remote key");
            var begin = Signer(text, true);
            string reply = Answer(begin.SignAsyncBegin());

            var end = Signer(begin.GetSigningData(), false);
            end.SignAsyncEnd(reply);
            Assert.Equal("note", end.ExtractAsyncData(reply));
            Assert.Equal(0, CAdESTests.Verify(end.GetSigningData()));

            // The reply completes only the signature its request was made for: another pre-signed document refuses it.
            var other = Signer(text, true);
            other.SignAsyncBegin();
            var e = Assert.Throws<Core.SecureBlackboxErrorBase>(() => Signer(other.GetSigningData(), false).SignAsyncEnd(reply));
            Assert.Equal(131074, e.GetErrorCode());
        }

        /// <summary>The ASiC signer engine: a CAdES (baseline B) signature from the file (begin), or the pre-signed container (end).</summary>
        static Core.AsicSigner AsicSigner(byte[] container)
        {
            var signer = new Core.AsicSigner(new nsoftware.SecureBlackbox.ASiCSigner(), new object());
            signer.Settings.SetSignatureType(1);
            signer.Settings.SetLevel(2);
            signer.SetSigningCertificate(Cert);
            SetAsync(signer.GetAsyncDocument());
            if (container != null)
                signer.SetRawCertificate(container);
            return signer;
        }

        [Fact]
        public void AsyncASiCCAdESSignatureVerifies()
        {
            var begin = AsicSigner(null);
            begin.SetInputData(Encoding.ASCII.GetBytes("ASiC content signed remotely"));
            begin.SetInputStreamName("doc.txt");
            string reply = Answer(begin.ExportAsyncState());
            var end = AsicSigner(begin.GetSigningData());
            end.CompleteAsyncSign(reply);
            Assert.Equal(0, ASiCTests.Verify(end.GetSigningData()));
        }
    }
}
