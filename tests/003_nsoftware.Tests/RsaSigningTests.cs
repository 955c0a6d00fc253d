using System.Text;
using Org.BouncyCastle.Security;
using SBPublicKeyCrypto;
using Xunit;

namespace Tests003
{
    /// <summary>PKCS#1 v1.5 signing through TElRSAPublicKeyCrypto and the built-in provider, checked with BouncyCastle.</summary>
    public class RsaSigningTests
    {
        [Fact]
        public void Sha256SignatureOfGeneratedKeyVerifiesWithBouncyCastle()
        {
            var km = new TElRSAKeyMaterial();
            km.Generate(1024);
            byte[] pub = null; int size = 0;
            km.SavePublic(ref pub, 0, ref size);
            pub = new byte[size];
            km.SavePublic(ref pub, 0, ref size);

            var crypto = new TElRSAPublicKeyCrypto(SBConstants.__Global.SB_OID_SHA256_RSAENCRYPTION) { KeyMaterial = km };
            byte[] data = Encoding.ASCII.GetBytes("to be signed"), sig = null;
            int sigSize = 0;
            crypto.SignDetached(data, 0, data.Length, ref sig, 0, ref sigSize);
            sig = new byte[sigSize];
            crypto.SignDetached(data, 0, data.Length, ref sig, 0, ref sigSize);

            var v = SignerUtilities.GetSigner("SHA256withRSA");
            v.Init(false, PublicKeyFactory.CreateKey(pub)); // SubjectPublicKeyInfo
            v.BlockUpdate(data, 0, data.Length);
            Assert.Equal(128, sigSize);
            Assert.True(v.VerifySignature(sig));
        }

        [Fact]
        public void SigningWithPublicOnlyKeyIsRefused()
        {
            var km = new TElRSAKeyMaterial();
            km.Generate(1024);
            byte[] pub = null; int size = 0;
            km.SavePublic(ref pub, 0, ref size);
            pub = new byte[size];
            km.SavePublic(ref pub, 0, ref size);
            var pubOnly = new TElRSAKeyMaterial();
            pubOnly.LoadPublic(pub, 0, size);
            var crypto = new TElRSAPublicKeyCrypto(SBConstants.__Global.SB_OID_SHA256_RSAENCRYPTION) { KeyMaterial = pubOnly };
            byte[] data = { 1, 2, 3 }, sig = new byte[256];
            int sigSize = 256;
            Assert.Throws<EElPublicKeyCryptoError>(() => crypto.SignDetached(data, 0, 3, ref sig, 0, ref sigSize));
        }
    }
}
