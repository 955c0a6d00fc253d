using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Xunit;

namespace Tests003
{
    /// <summary>SBMSKeyBlob: an RSA private key as a CryptoAPI PRIVATEKEYBLOB and back.</summary>
    public class MSKeyBlobTests
    {
        [Fact]
        public void RsaKeyBlobMatchesCryptoApiAndParsesBack()
        {
            var key = X509CertificateTests.NewKey();
            byte[] der = PrivateKeyInfoFactory.CreatePrivateKeyInfo(key.Private).ParsePrivateKey().GetDerEncoded();
            byte[] blob = null;
            int size = 0;
            Assert.False(SBMSKeyBlob.__Global.WriteMSKeyBlob(der, ref blob, ref size, 1));
            blob = new byte[size];
            Assert.True(SBMSKeyBlob.__Global.WriteMSKeyBlob(der, ref blob, ref size, 1));

            var csp = new RSACryptoServiceProvider();
            csp.ImportParameters(DotNetUtilities.ToRSAParameters((RsaPrivateCrtKeyParameters)key.Private));
            Assert.Equal(csp.ExportCspBlob(true), SBBufferUtils.__Global.CloneArray(blob, 0, size));

            byte[] back = null;
            int backSize = 0;
            Assert.Equal(8452, SBMSKeyBlob.__Global.ParseMSKeyBlob(blob, ref back, ref backSize, out int type));
            back = new byte[backSize];
            Assert.Equal(0, SBMSKeyBlob.__Global.ParseMSKeyBlob(blob, ref back, ref backSize, out type));
            Assert.Equal(1, type);
            Assert.Equal(der, back);
        }

        [Fact]
        public void PublicKeyBlobIsRefused()
        {
            byte[] blob = { 6, 2, 0, 0, 0, 0xA4, 0, 0, 0x52, 0x53, 0x41, 0x31, 0, 4, 0, 0 };
            byte[] back = null;
            int size = 0;
            Assert.Equal(8449, SBMSKeyBlob.__Global.ParseMSKeyBlob(blob, ref back, ref size, out int type));
        }
    }
}
