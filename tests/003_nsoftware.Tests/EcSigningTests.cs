using System.Text;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using SBPublicKeyCrypto;
using Xunit;

namespace Tests003
{
    /// <summary>ECDSA and EdDSA keys generated and signing through the built-in provider (first-commit cryptos), checked with BouncyCastle.</summary>
    public class EcSigningTests
    {
        static byte[] Sign(TElPublicKeyCrypto crypto, byte[] data)
        {
            byte[] sig = null; int n = 0;
            crypto.SignDetached(data, 0, data.Length, ref sig, 0, ref n);
            sig = new byte[n];
            crypto.SignDetached(data, 0, data.Length, ref sig, 0, ref n);
            System.Array.Resize(ref sig, n);
            return sig;
        }

        [Fact]
        public void P256EcdsaAndEd25519SignaturesVerifyWithBouncyCastle()
        {
            byte[] data = Encoding.ASCII.GetBytes("to be signed");
            var ec = new TElECKeyMaterial { CurveOID = SBConstants.__Global.SB_OID_EC_SECP256R1 };
            ec.Generate(0);
            byte[] sig = Sign(new TElECDSAPublicKeyCrypto { KeyMaterial = ec, HashAlgorithm = 28932 }, data); // SHA-256
            var p256 = Org.BouncyCastle.Asn1.X9.ECNamedCurveTable.GetByName("P-256");
            var v = SignerUtilities.GetSigner("SHA-256withECDSA");
            v.Init(false, new ECPublicKeyParameters(p256.Curve.DecodePoint(ec.Q), new ECDomainParameters(p256)));
            v.BlockUpdate(data, 0, data.Length);
            Assert.True(v.VerifySignature(sig));
            var check = new TElECDSAPublicKeyCrypto { KeyMaterial = ec, HashAlgorithm = 28932 };
            Assert.Equal(TSBPublicKeyVerificationResult.pkvrSuccess, check.VerifyDetached(data, 0, data.Length, sig, 0, sig.Length));
            data[0] ^= 1;
            Assert.Equal(TSBPublicKeyVerificationResult.pkvrInvalidSignature, check.VerifyDetached(data, 0, data.Length, sig, 0, sig.Length));

            var ed = new TElEdDSAKeyMaterial();
            ed.Generate(0);
            sig = Sign(new TElEdDSAPublicKeyCrypto { KeyMaterial = ed }, data);
            var e = new Org.BouncyCastle.Crypto.Signers.Ed25519Signer();
            e.Init(false, new Ed25519PublicKeyParameters(ed.PublicShare, 0));
            e.BlockUpdate(data, 0, data.Length);
            Assert.True(e.VerifySignature(sig));
        }
    }
}
