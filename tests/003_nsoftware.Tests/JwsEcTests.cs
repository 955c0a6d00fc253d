using System;
using System.Text;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

namespace Tests003
{
    /// <summary>ES256 JWS (raw R||S signature) with a P-256 certificate: by PublicKeyCrypto's JWS encoding (TElJWKey over the
    /// certificate's key) verified with the public key read back from its JWK, and by the JAdES signer and verifier engines.</summary>
    public class JwsEcTests
    {
        static Core.PublicKeyCryptoFunction Engine(object key, int inEnc, int outEnc)
        {
            var k = new Core.CryptoKey2();
            if (key is SBJWCrypto.TElJWKey jwk) k.AssignKey(jwk); else k.AssignKey((SBCustomCrypto.TElKeyMaterial)key);
            var e = new Core.PublicKeyCryptoFunction(null, new object());
            e.SetKey(k);
            e.SetHashAlgorithm("SHA256");
            e.SetInputEncoding(inEnc);
            e.SetOutputEncoding(outEnc);
            return e;
        }

        [Fact]
        public void Es256SignatureVerifiesAndTamperedPayloadFails()
        {
            var gen = new ECKeyPairGenerator();
            gen.Init(new ECKeyGenerationParameters(Org.BouncyCastle.Asn1.Sec.SecObjectIdentifiers.SecP256r1, new SecureRandom()));
            var key = gen.GenerateKeyPair();
            var g = new X509V3CertificateGenerator();
            g.SetSerialNumber(Org.BouncyCastle.Math.BigInteger.ValueOf(25));
            g.SetIssuerDN(new Org.BouncyCastle.Asn1.X509.X509Name("CN=EC JWS Test"));
            g.SetSubjectDN(new Org.BouncyCastle.Asn1.X509.X509Name("CN=EC JWS Test"));
            g.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            g.SetNotAfter(DateTime.UtcNow.AddDays(30));
            g.SetPublicKey(key.Public);
            var cert = g.Generate(new Asn1SignatureFactory("SHA256WithECDSA", key.Private));
            byte[] der = cert.GetEncoded();
            var entry = new Core.CertificateEntry(der, 0, der.Length);
            entry.NativeCertificate.LoadKeyFromBuffer(Org.BouncyCastle.Pkcs.PrivateKeyInfoFactory.CreatePrivateKeyInfo(key.Private).ParsePrivateKey().GetEncoded());

            byte[] payload = Encoding.UTF8.GetBytes("{\"order\":42}");
            string[] parts = Encoding.ASCII.GetString(Engine(entry.NativeCertificate.KeyMaterial, 0, 3).Sign(payload, false)).Split('.');
            Assert.Equal("{\"alg\":\"ES256\"}", Encoding.UTF8.GetString(SBJWCrypto.__Global.Base64UrlDecodeBytes(parts[0])));
            byte[] sig = SBJWCrypto.__Global.Base64UrlDecodeBytes(parts[2]);
            Assert.Equal(64, sig.Length); // R||S, not DER
            var check = SignerUtilities.GetSigner("SHA256withPLAIN-ECDSA");
            check.Init(false, cert.GetPublicKey());
            byte[] input = Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]);
            check.BlockUpdate(input, 0, input.Length);
            Assert.True(check.VerifySignature(sig));

            // The verifier's key: the public JWK (kty EC, crv, x, y) written from the certificate's key and read back.
            var jwk = new SBJWCrypto.TElJWKey(null);
            jwk.LoadFromKeyMaterial(entry.NativeCertificate.KeyMaterial);
            string json = jwk.SaveToJSON(false, false).Write();
            Assert.Contains("\"crv\":\"P-256\"", json);
            Assert.DoesNotContain("\"d\"", json);
            var pub = new SBJWCrypto.TElJWKey(null);
            pub.LoadFromString(json, "", SBJWCrypto.TSBJWKeyUse.jwuseUnknown, SBJWCrypto.TSBJWKeyType.jwkEllipticCurve);
            var v = Engine(pub, 3, 0);
            Assert.Equal(payload, v.Verify(Encoding.ASCII.GetBytes(string.Join(".", parts))));
            Assert.Equal(0, v.GetValidationResult());
            v = Engine(pub, 3, 0);
            v.Verify(Encoding.ASCII.GetBytes(parts[0] + ".eyJvcmRlciI6NDN9." + parts[2]));
            Assert.NotEqual(0, v.GetValidationResult());

            // The JAdES engines: an ES256 JAdES signature verifies; a tampered payload does not (2).
            var signer = new Core.JadesSigner(new nsoftware.SecureBlackbox.JAdESSigner(), new object());
            signer.SetInputData(payload);
            signer.SetSigningCertificate(entry);
            signer.Sign();
            string signed = Encoding.UTF8.GetString(signer.GetSigningData());
            Assert.Contains("\"alg\":\"ES256\"", Encoding.UTF8.GetString(SBJWCrypto.__Global.Base64UrlDecodeBytes(((SBJSON.TElJsonObject)SBJSON.TElJsonEntity.Read(signed)).GetStringValue("protected"))));
            Assert.Equal(0, JAdESTests.Verify(Encoding.UTF8.GetBytes(signed)));
            Assert.Equal(2, JAdESTests.Verify(Encoding.UTF8.GetBytes(signed.Replace(parts[1], "eyJvcmRlciI6NDN9"))));
        }
    }
}
