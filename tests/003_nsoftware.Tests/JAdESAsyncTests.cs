using System.Text;
using Xunit;

namespace Tests003
{
    /// <summary>Remote (DC) JAdES signing: the signer engine Core.JadesSigner pre-signs (the first-commit
    /// TElJAdESSignatureProcessor.InitiateAsyncSign: a PSK-signed PKCS #1 request, the JWS signature a placeholder), DCAuth's
    /// engine answers with MessageSignerAsyncTests' steps, the engine completes (CompleteAsyncSign) and the verifier engine
    /// finds the JWS valid.</summary>
    public class JAdESAsyncTests
    {
        static readonly Core.CertificateEntry Cert;
        static readonly SBPublicKeyCrypto.TElPublicKeyMaterial RemoteKey;

        static JAdESAsyncTests()
        {
            var (key, cert) = Pkcs7MessageTests.MakeCert(31);
            Cert = MessageSignerAsyncTests.Entry(cert, null);
            RemoteKey = MessageSignerAsyncTests.Entry(cert, key.Private).NativeCertificate.KeyMaterial;
        }

        static Core.JadesSigner Signer(byte[] input, bool begin)
        {
            var signer = new Core.JadesSigner(new nsoftware.SecureBlackbox.JAdESSigner(), new object());
            if (begin)
                signer.SetInputData(input);
            else
                signer.SetRawCertificate(input);
            signer.SetSigningCertificate(Cert);
            var settings = signer.GetAsyncDocument();
            settings.Title = "client1";
            settings.Url = "s3cret";
            settings.Notes = "doc-7";
            settings.Description = "note";
            return signer;
        }

        [Fact]
        public void AsyncSignatureCompletedFromDCAuthReplyVerifies()
        {
            var begin = Signer(Encoding.UTF8.GetBytes("{\"order\":42}"), true);
            string reply = MessageSignerAsyncTests.Answer(begin.SignAsyncBegin(), RemoteKey);
            var end = Signer(begin.GetSigningData(), false);
            end.SignAsyncEnd(reply);
            Assert.Equal("note", end.ExtractAsyncData(reply));
            Assert.Equal(0, JAdESTests.Verify(end.GetSigningData()));

            // The reply fills only a pre-signed placeholder: the completed JWS has none left.
            var e = Assert.Throws<Core.SecureBlackboxErrorBase>(() => Signer(end.GetSigningData(), false).SignAsyncEnd(reply));
            Assert.Equal(738587, e.GetErrorCode());
        }
    }
}
