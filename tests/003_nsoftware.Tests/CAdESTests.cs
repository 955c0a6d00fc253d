using System.Text;
using Org.BouncyCastle.Cms;
using Xunit;

namespace Tests003
{
    /// <summary>CAdES: signatures made by the signer engine Core.CadesSigner (the CAdES signer core) over SBCMS'
    /// TElSignedCMSMessage and the CAdES processor, checked by BouncyCastle; the CAdESVerifier component.</summary>
    public class CAdESTests
    {
        internal static Core.CertificateEntry Signer(bool withKey)
        {
            var (key, cert) = Pkcs7MessageTests.MakeCert(31);
            byte[] der = cert.GetEncoded();
            var entry = new Core.CertificateEntry(der, 0, der.Length);
            if (withKey)
                entry.NativeCertificate.LoadKeyFromBuffer(Org.BouncyCastle.Pkcs.PrivateKeyInfoFactory.CreatePrivateKeyInfo(key.Private).ParsePrivateKey().GetEncoded());
            return entry;
        }

        internal static byte[] Sign(byte[] text, bool withKey = true)
        {
            var signer = new Core.CadesSigner(null, new object());
            signer.InputBytes = text;
            signer.SigningCertificate = Signer(withKey);
            signer.Sign();
            return signer.GetSigningData();
        }

        [Fact]
        public void BaselineBSignatureVerifiesWithBouncyCastle()
        {
            byte[] text = Encoding.ASCII.GetBytes("CAdES content");
            var signed = new CmsSignedData(Sign(text));
            var content = new System.IO.MemoryStream();
            signed.SignedContent.Write(content);
            Assert.Equal(text, content.ToArray());
            SignerInformation s = null;
            foreach (SignerInformation i in signed.GetSignerInfos().GetSigners()) s = i;
            foreach (Org.BouncyCastle.X509.X509Certificate c in signed.GetCertificates().EnumerateMatches(s.SignerID))
                Assert.True(s.Verify(c));
            // Baseline B: ESS signing-certificate-v2 and a signing time in the signed attributes.
            Assert.NotNull(s.SignedAttributes[new Org.BouncyCastle.Asn1.DerObjectIdentifier("1.2.840.113549.1.9.16.2.47")]);
            Assert.NotNull(s.SignedAttributes[Org.BouncyCastle.Asn1.Cms.CmsAttributes.SigningTime]);
        }

        /// <summary>The verifier engine Core.CadesVerifier as CAdESVerifier creates it (the component as its event sink); the
        /// component's SignatureFound handler turns chain validation off (chains are CertValidatorTests' job).</summary>
        internal static int Verify(byte[] signed)
        {
            var component = new nsoftware.SecureBlackbox.CAdESVerifier();
            int validity = -1;
            component.OnSignatureFound += (s, e) => e.ValidateChain = false;
            component.OnSignatureValidated += (s, e) => validity = e.ValidationResult;
            var engine = new Core.CadesVerifier(component, new object());
            engine.SetRawCertificate(signed);
            engine.Verify();
            return validity;
        }

        [Fact]
        public void VerifierEngineChecksSignatureAndDetectsTamperedContent()
        {
            byte[] text = Encoding.ASCII.GetBytes("CAdES content");
            byte[] signed = Sign(text);
            Assert.Equal(0, Verify(signed));
            // The embedded content changed after signing: the message digest no longer matches (2: corrupted).
            int at = System.Text.Encoding.ASCII.GetString(signed).IndexOf("CAdES content");
            signed[at] ^= 1;
            Assert.Equal(2, Verify(signed));
        }

        /// <summary>The signer engine's event sink (the CAdESSigner component is absent): the TSA answers the engine's
        /// TimestampRequest event (hex request and reply), as BouncyCastle's TSA.</summary>
        internal class SignerEvents : Core.ITimestampRequestEvents, Core.ISignatureValidationEvents2
        {
            public void FireTimestampRequest(string tsa, string request, string[] response, bool[] suppress)
            {
                response[0] = Org.BouncyCastle.Utilities.Encoders.Hex.ToHexString(TspClientTests.Answer(new Org.BouncyCastle.Tsp.TimeStampRequest(Org.BouncyCastle.Utilities.Encoders.Hex.Decode(request))));
                suppress[0] = true;
            }
            public void FireLoaded(bool[] cancel) { }
            public void FireExternalSign(string id, string hash, string pars, string data, string[] signed) { }
            public void FireTLSCertNeeded(string host, string caNames) { }
            public void FireTLSCertValidate(string host, string ip, bool[] accept) { }
            public void FireTLSEstablished(string host, string version, string suite, byte[] id, bool[] abort) { }
            public void FireTLSHandshake(string host, bool[] abort) { }
            public void FireTLSShutdown(string host) { }
            public void FireChainElementNeeded(int kind, string cert, string ca) { }
            public void FireChainElementDownload(int kind, string cert, string ca, string location, int[] action) { }
            public void FireChainValidated(int i, string label, string subject, int result, int details, bool[] cancel) { }
            public void FireChainValidationProgress(string kind, string cert, string ca, int[] action) { }
            public void FireSignatureFound(int i, string label, string issuer, byte[] serial, byte[] keyId, bool found, bool[] sig, bool[] chain) { }
            public void FireSignatureValidated(int i, string label, string issuer, byte[] serial, byte[] keyId, int result, bool[] cancel) { }
            public void FireTimestampFound(int i, string label, string issuer, byte[] serial, byte[] keyId, bool found, bool[] ts, bool[] chain) { }
            public void FireTimestampValidated(int i, string label, string issuer, byte[] serial, byte[] keyId, string time, int result, int chainResult, int details, bool[] cancel) { }
            public void FireNotification(string id, string param) { }
            public void FireError(int code, string description) { }
        }

        [Fact]
        public void BaselineTSignatureCarriesTheTsaToken()
        {
            byte[] text = Encoding.ASCII.GetBytes("CAdES-T content");
            var signer = new Core.CadesSigner(new SignerEvents(), new object());
            signer.InputBytes = text;
            signer.SigningCertificate = Signer(true);
            signer.SetTimestampHashOid("virtual://tsa");
            ((Core.CadesSignatureSettings)signer.NewSignature).SetSigningLevel(3); // baseline T
            signer.Sign();

            var signed = new CmsSignedData(signer.GetSigningData());
            SignerInformation s = null;
            foreach (SignerInformation i in signed.GetSignerInfos().GetSigners()) s = i;
            var attr = s.UnsignedAttributes[Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers.IdAASignatureTimeStampToken];
            var token = new Org.BouncyCastle.Tsp.TimeStampToken(Org.BouncyCastle.Asn1.Cms.ContentInfo.GetInstance(attr.AttrValues[0]));
            token.Validate(TspClientTests.Cert);
            byte[] hash = Org.BouncyCastle.Security.DigestUtilities.CalculateDigest("SHA-256", s.GetSignature());
            Assert.Equal(hash, token.TimeStampInfo.GetMessageImprintDigest());
        }

        [Fact]
        public void SignerRefusesCertificateWithoutKeyAndVerifierRefusesLicence()
        {
            var e = Assert.Throws<Core.SecureBlackboxErrorBase>(() => Sign(new byte[] { 1 }, false));
            Assert.Equal(1048581, e.GetErrorCode());
            var verifier = new nsoftware.SecureBlackbox.CAdESVerifier();
            Assert.Throws<System.ComponentModel.LicenseException>(() => verifier.Verify());
        }
    }
}
