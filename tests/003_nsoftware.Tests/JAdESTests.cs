using System;
using System.Text;
using Xunit;

namespace Tests003
{
    /// <summary>JAdES: a JWS signature made by the signer engine Core.JadesSigner as JAdESSigner creates it, checked by hand and
    /// by the verifier engine Core.JAdESVerifier2 as JAdESVerifier creates it (the components' own Sign/Verify begin with the
    /// refusing licence check).</summary>
    public class JAdESTests
    {
        static byte[] Sign(byte[] payload)
        {
            var signer = new Core.JadesSigner(new nsoftware.SecureBlackbox.JAdESSigner(), new object());
            signer.SetInputData(payload);
            signer.SetSigningCertificate(CAdESTests.Signer(true));
            signer.Sign();
            return signer.GetSigningData();
        }

        /// <summary>The component is the engine's event sink; its SignatureFound handler turns chain validation off (chains
        /// are CertValidatorTests' job).</summary>
        internal static int Verify(byte[] signed, int[] timestamp = null)
        {
            var component = new nsoftware.SecureBlackbox.JAdESVerifier();
            int validity = -1;
            component.OnSignatureFound += (s, e) => e.ValidateChain = false;
            component.OnSignatureValidated += (s, e) => validity = e.ValidationResult;
            component.OnTimestampFound += (s, e) => e.ValidateChain = false;
            component.OnTimestampValidated += (s, e) => { if (timestamp != null) timestamp[0] = e.ValidationResult; };
            var engine = new Core.JAdESVerifier2(component, new object());
            engine.SetRawCertificate(signed);
            engine.Verify();
            return validity;
        }

        static byte[] B64Url(string s)
        {
            s = s.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(s + new string('=', (4 - s.Length % 4) % 4));
        }

        [Fact]
        public void SignerEngineSignsAndVerifierEngineDetectsTampering()
        {
            byte[] payload = Encoding.UTF8.GetBytes("{\"order\":42}");
            byte[] signed = Sign(payload);
            // JWS JSON serialization (RFC 7515): the protected header names RS256 and carries the signer in x5c; the signature
            // is RSASSA-PKCS1-v1_5 SHA-256 over "protected.payload", checked here with the certificate's key.
            var jws = (SBJSON.TElJsonObject)SBJSON.TElJsonEntity.Read(signed);
            string prot = jws.GetStringValue("protected"), body = jws.GetStringValue("payload");
            Assert.Equal(payload, B64Url(body));
            var header = (SBJSON.TElJsonObject)SBJSON.TElJsonEntity.Read(B64Url(prot));
            Assert.Equal("RS256", header.GetStringValue("alg"));
            Assert.False(header.ValueExists("x5u") || header.ValueExists("cty")); // unset optional members are not written
            var cert = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(Convert.FromBase64String(header.GetArray("x5c").GetStringValue(0)));
            var check = Org.BouncyCastle.Security.SignerUtilities.GetSigner("SHA256withRSA");
            check.Init(false, cert.GetPublicKey());
            byte[] input = Encoding.ASCII.GetBytes(prot + "." + body);
            check.BlockUpdate(input, 0, input.Length);
            Assert.True(check.VerifySignature(B64Url(jws.GetStringValue("signature"))));
            Assert.Equal(0, Verify(signed));

            // Error path: another payload under the same protected header and signature (2: the signature does not match).
            string tampered = Encoding.UTF8.GetString(signed).Replace(body, "eyJvcmRlciI6NDN9");
            Assert.Equal(2, Verify(Encoding.UTF8.GetBytes(tampered)));
            // The components' own entry points stop at the refusing licence check.
            Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.SecureBlackbox.JAdESSigner().Sign());
            Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.SecureBlackbox.JAdESVerifier().Verify());
        }

        /// <summary>A baseline-T signature by the signer engine, its JAdESSigner component answering the engine's
        /// TimestampRequest event (hex request and reply) as BouncyCastle's TSA (with otherDigest: a token for another digest).</summary>
        static byte[] SignT(byte[] otherDigest)
        {
            var component = new nsoftware.SecureBlackbox.JAdESSigner();
            component.OnTimestampRequest += (s, e) =>
            {
                e.TimestampResponse = Org.BouncyCastle.Utilities.Encoders.Hex.ToHexString(TspClientTests.Answer(new Org.BouncyCastle.Tsp.TimeStampRequest(Org.BouncyCastle.Utilities.Encoders.Hex.Decode(e.TimestampRequest)), otherDigest));
                e.SuppressDefault = true;
            };
            var signer = new Core.JadesSigner(component, new object());
            signer.SetInputData(Encoding.UTF8.GetBytes("{\"order\":42}"));
            signer.SetSigningCertificate(CAdESTests.Signer(true));
            signer.SetTimestampHashOid("virtual://tsa");
            ((Core.JAdESSignatureCore)signer.NewSignature).SetLevel(3); // baseline T
            signer.Sign();
            return signer.GetSigningData();
        }

        [Fact]
        public void BaselineTSignatureCarriesTheTsaToken()
        {
            byte[] signed = SignT(null);
            // JAdES-T: the unprotected header's etsiU carries sigTst (base64url JSON) with the TSA token over the JWS
            // Signature component (its base64url text); the verifier engine still finds the signature valid.
            var jws = (SBJSON.TElJsonObject)SBJSON.TElJsonEntity.Read(signed);
            var etsiU = (SBJSON.TElJsonObject)SBJSON.TElJsonEntity.Read(B64Url(jws.GetObject("header").GetArray("etsiU").GetStringValue(0)));
            string val = etsiU.GetObject("sigTst").GetArray("tstTokens").GetObject(0).GetStringValue("val");
            var token = new Org.BouncyCastle.Tsp.TimeStampToken(new Org.BouncyCastle.Cms.CmsSignedData(System.Convert.FromBase64String(val)));
            token.Validate(TspClientTests.Cert);
            byte[] hash = Org.BouncyCastle.Security.DigestUtilities.CalculateDigest("SHA-256", Encoding.ASCII.GetBytes(jws.GetStringValue("signature")));
            Assert.Equal(hash, token.TimeStampInfo.GetMessageImprintDigest());
            int[] timestamp = { -1 };
            Assert.Equal(0, Verify(signed, timestamp));
            Assert.Equal(0, timestamp[0]);

            // Error path: the TSA's token covers another digest; the signer refuses it (timestamping failed: wrong imprint).
            var e = Assert.Throws<Core.SecureBlackboxErrorBase>(() => SignT(TspClientTests.Sha256("other")));
            Assert.Equal(28311555, e.GetErrorCode());
            Assert.Contains("0x14806", e.InnerException.Message); // SB_TSP_ERROR_WRONG_IMPRINT
        }
    }
}
