using System.IO;
using System.IO.Compression;
using System.Text;
using Org.BouncyCastle.Cms;
using Xunit;

namespace Tests003
{
    /// <summary>ASiC: containers made by the signer engine Core.AsicSigner and checked by the verifier engine
    /// Core.AsicVerifier, each as its component (ASiCSigner, ASiCVerifier) creates it, the component as event sink.</summary>
    public class ASiCTests
    {
        /// <summary>Kind 1: CAdES (baseline B); kind 3: a timestamp token, the component's TimestampRequest answered as
        /// BouncyCastle's TSA.</summary>
        static byte[] Sign(byte[] data, int kind, bool extended)
        {
            var component = new nsoftware.SecureBlackbox.ASiCSigner();
            component.OnTimestampRequest += (s, e) =>
            {
                // The TSA puts its certificate into the token (the verifier finds the token's signer there).
                var request = new Org.BouncyCastle.Tsp.TimeStampRequest(Org.BouncyCastle.Utilities.Encoders.Hex.Decode(e.TimestampRequest));
                var g = new Org.BouncyCastle.Tsp.TimeStampRequestGenerator();
                g.SetCertReq(true);
                e.TimestampResponse = Org.BouncyCastle.Utilities.Encoders.Hex.ToHexString(TspClientTests.Answer(g.Generate(request.MessageImprintAlgOid, request.GetMessageImprintDigest(), request.Nonce)));
                e.SuppressDefault = true;
            };
            var signer = new Core.AsicSigner(component, new object());
            signer.SetInputData(data);
            signer.SetInputStreamName("doc.txt");
            signer.SetUseExtendedSignature(extended);
            signer.Settings.SetSignatureType(kind);
            if (kind == 1)
            {
                signer.SetSigningCertificate(CAdESTests.Signer(true));
                signer.Settings.SetLevel(2);
            }
            else
                signer.SetTimestampHashOid("virtual://tsa");
            signer.Sign();
            return signer.GetSigningData();
        }

        /// <summary>The component's SignatureFound handler turns chain validation off (chains are CertValidatorTests' job).</summary>
        internal static int Verify(byte[] container)
        {
            var component = new nsoftware.SecureBlackbox.ASiCVerifier();
            int validity = -1;
            component.OnSignatureFound += (s, e) => e.ValidateChain = false;
            component.OnSignatureValidated += (s, e) => validity = e.ValidationResult;
            var engine = new Core.AsicVerifier(component, new object());
            engine.SetRawCertificate(container);
            engine.Verify();
            return validity;
        }

        static byte[] Entry(ZipArchive a, string name)
        {
            var m = new MemoryStream();
            using (var s = a.GetEntry(name).Open())
                s.CopyTo(m);
            return m.ToArray();
        }

        /// <summary>The container with doc.txt's content replaced.</summary>
        internal static byte[] Tamper(byte[] zip)
        {
            var output = new MemoryStream();
            using (var a = new ZipArchive(new MemoryStream(zip)))
            using (var b = new ZipArchive(output, ZipArchiveMode.Create))
                foreach (var e in a.Entries)
                    using (Stream from = e.Open(), to = b.CreateEntry(e.FullName).Open())
                        if (e.FullName == "doc.txt") to.Write(new byte[] { 1, 2, 3 }, 0, 3); else from.CopyTo(to);
            return output.ToArray();
        }

        [Theory]
        [InlineData(1, false, "doc.txt", "META-INF/signature.p7s")]
        [InlineData(1, true, "META-INF/ASiCManifest.xml", "META-INF/signature.p7s")]
        [InlineData(3, false, "doc.txt", "META-INF/timestamp.tst")]
        public void SignedContainerVerifiesAndTamperedFileFails(int kind, bool extended, string signedEntry, string signatureEntry)
        {
            byte[] container = Sign(Encoding.ASCII.GetBytes("ASiC content"), kind, extended);
            using (var a = new ZipArchive(new MemoryStream(container)))
            {
                // mimetype first and stored; the signature file is a detached CMS signature over the data file (ASiC-S) or the
                // manifest (ASiC-E), or a timestamp token over its SHA-256: BouncyCastle checks it.
                Assert.Equal("mimetype", a.Entries[0].FullName);
                Assert.Equal(a.Entries[0].Length, a.Entries[0].CompressedLength);
                byte[] content = Entry(a, signedEntry), signature = Entry(a, signatureEntry);
                if (kind == 3)
                {
                    var token = new Org.BouncyCastle.Tsp.TimeStampToken(new CmsSignedData(signature));
                    token.Validate(TspClientTests.Cert);
                    Assert.Equal(Org.BouncyCastle.Security.DigestUtilities.CalculateDigest("SHA-256", content), token.TimeStampInfo.GetMessageImprintDigest());
                }
                else
                {
                    var cms = new CmsSignedData(new CmsProcessableByteArray(content), signature);
                    foreach (SignerInformation s in cms.GetSignerInfos().GetSigners())
                        foreach (Org.BouncyCastle.X509.X509Certificate c in cms.GetCertificates().EnumerateMatches(s.SignerID))
                            Assert.True(s.Verify(c));
                }
            }
            Assert.Equal(0, Verify(container));
            // The data file changed after signing (the CMS, manifest or token digest no longer matches): 2, corrupted.
            Assert.Equal(2, Verify(Tamper(container)));
            Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.SecureBlackbox.ASiCVerifier().Verify());
        }
    }
}
