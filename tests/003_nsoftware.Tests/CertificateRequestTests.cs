using System;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Pkcs;
using SBASN1Tree;
using SBPKCS10;
using Xunit;

namespace Tests003
{
    /// <summary>TElCertificateRequest: its public calls stop at the licence check (which refuses); the request parsing behind it.</summary>
    public class CertificateRequestTests
    {
        static TElCertificateRequest Parse(byte[] der)
        {
            var req = new TElCertificateRequest(null);
            var root = TElASN1ConstrainedTag.CreateInstance();
            Assert.True(root.LoadFromBufferSingle(der, 0, der.Length) > 0);
            req.LoadFromRequestTree(TElASN1CustomTag.op_Implicit(root.GetField(0)), der);
            return req;
        }

        [Fact]
        public void ParsesRequestMadeByBouncyCastle()
        {
            var key = X509CertificateTests.NewKey();
            byte[] der = new Pkcs10CertificationRequest("SHA256WithRSA", new X509Name("O=Test Org, CN=Device 7"), key.Public, null, key.Private).GetEncoded();
            var req = Parse(der);
            Assert.Equal(0, req.PublicKeyAlgorithm);
            Assert.Equal(8, req.SignatureAlgorithm);
            var cn = new SBLists.TElByteArrayList();
            req.Subject.GetValuesByOID(SBConstants.__Global.SB_CERT_OID_COMMON_NAME, cn);
            Assert.Equal("Device 7", System.Text.Encoding.ASCII.GetString(cn[0]));
            byte[] m = new byte[512], e = new byte[8];
            int ms = m.Length, es = e.Length;
            Assert.True(req.GetRSAParams(ref m, ref ms, ref e, ref es));
            Assert.Equal(((Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters)key.Public).Modulus.ToByteArrayUnsigned(), SBBufferUtils.__Global.CloneArray(m, 0, ms));
        }

        [Fact]
        public void PublicCallsStopAtLicenceCheck()
        {
            var req = new TElCertificateRequest(null);
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => req.Generate(0, 1024, 8));
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => req.LoadFromBuffer(new byte[] { 0x30, 0x00 }));
        }
    }
}
