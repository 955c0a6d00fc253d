using System;
using System.Security.Cryptography;
using System.Text;
using SBPublicKeyCrypto;
using Xunit;

namespace Tests003
{
    /// <summary>JWS through the PublicKeyCrypto component's engine (Core.PublicKeyCryptoFunction) over the SBJWCrypto and SBJSON units.</summary>
    public class JwsTests
    {
        static byte[] B64u(string s) => Convert.FromBase64String(s.Replace('-', '+').Replace('_', '/') + new string('=', (4 - s.Length % 4) % 4));

        static string B64uEnc(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        static byte[] Unsigned(byte[] b) => b[0] == 0 ? b.AsSpan(1).ToArray() : b;

        static Core.PublicKeyCryptoFunction Engine(TElRSAKeyMaterial km, int inEnc, int outEnc)
        {
            var key = new Core.CryptoKey2();
            key.AssignKey(km);
            var e = new Core.PublicKeyCryptoFunction(null, new object());
            e.SetKey(key);
            e.SetHashAlgorithm("SHA256");
            e.SetInputEncoding(inEnc);
            e.SetOutputEncoding(outEnc);
            return e;
        }

        [Fact]
        public void Rs256CompactSignatureVerifiesAndTamperedPayloadFails()
        {
            var km = new TElRSAKeyMaterial();
            km.Generate(2048);
            byte[] payload = Encoding.UTF8.GetBytes("{\"sub\":\"" + Guid.NewGuid() + "\"}");
            string jws = Encoding.ASCII.GetString(Engine(km, 0, 3).Sign(payload, false)); // compact
            string[] parts = jws.Split('.');
            Assert.Equal(3, parts.Length);
            Assert.Equal("{\"alg\":\"RS256\"}", Encoding.UTF8.GetString(B64u(parts[0])));
            Assert.Equal(payload, B64u(parts[1]));
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.ImportParameters(new RSAParameters { Modulus = Unsigned(km.PublicModulus), Exponent = Unsigned(km.PublicExponent) });
                Assert.True(rsa.VerifyData(Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]), CryptoConfig.MapNameToOID("SHA256"), B64u(parts[2])));
            }

            var v = Engine(km, 3, 0);
            Assert.Equal(payload, v.Verify(Encoding.ASCII.GetBytes(jws)));
            Assert.Equal(0, v.GetValidationResult()); // svtValid

            string tampered = parts[0] + "." + B64uEnc(Encoding.UTF8.GetBytes("{\"sub\":\"someone else\"}")) + "." + parts[2];
            var v2 = Engine(km, 3, 0);
            v2.Verify(Encoding.ASCII.GetBytes(tampered));
            Assert.NotEqual(0, v2.GetValidationResult());
        }

        [Fact]
        public void Rs256JsonSerializationVerifiesAndMalformedJsonIsRefused()
        {
            var km = new TElRSAKeyMaterial();
            km.Generate(1024);
            byte[] payload = Encoding.UTF8.GetBytes("payload made by the test " + Guid.NewGuid());
            string json = Encoding.UTF8.GetString(Engine(km, 0, 4).Sign(payload, false));
            var obj = (SBJSON.TElJsonObject)SBJSON.TElJsonEntity.Read(json);
            string signingInput = obj.GetStringValue("protected") + "." + obj.GetStringValue("payload");
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.ImportParameters(new RSAParameters { Modulus = Unsigned(km.PublicModulus), Exponent = Unsigned(km.PublicExponent) });
                Assert.True(rsa.VerifyData(Encoding.ASCII.GetBytes(signingInput), CryptoConfig.MapNameToOID("SHA256"), B64u(obj.GetStringValue("signature"))));
            }
            var v = Engine(km, 4, 0);
            Assert.Equal(payload, v.Verify(Encoding.UTF8.GetBytes(json)));
            Assert.Equal(0, v.GetValidationResult());

            Assert.ThrowsAny<Exception>(() => Engine(km, 4, 0).Verify(Encoding.UTF8.GetBytes("{\"payload\":\"eyJ9\",\"signature\":")));
        }

        [Fact]
        public void HashFunctionEngineMakesHs256CompactToken()
        {
            byte[] secret = Encoding.ASCII.GetBytes("a 32-byte secret made by the test"), payload = Guid.NewGuid().ToByteArray();
            var km = new SBHashFunction.TElHMACKeyMaterial { Key = secret };
            var key = new Core.CryptoKey2();
            key.AssignKey(km);
            var core = new Core.JwsHashFunction(null, new object());
            core.SetHashAlgorithm("SHA256");
            core.SetKeyMaterial(key);
            core.SetEncodingType(3);
            string[] parts = Encoding.ASCII.GetString(core.ComputeHash(payload)).Split('.');
            Assert.Equal("{\"alg\":\"HS256\"}", Encoding.UTF8.GetString(B64u(parts[0])));
            Assert.Equal(payload, B64u(parts[1]));
            using (var h = new HMACSHA256(secret))
                Assert.Equal(h.ComputeHash(Encoding.ASCII.GetBytes(parts[0] + "." + parts[1])), B64u(parts[2]));
        }
    }
}
