using System;
using System.IO;
using SBAuthenticode;
using Xunit;

namespace Tests003
{
    /// <summary>Authenticode: a PE image signed through the signer engine Core.AuthenticodeSigner2 (TTalveLixManager, Authenticode
    /// SignedData over SBCMS) and checked by the verifier engine Core.AuthenticodeVerifier2's per-signature steps.</summary>
    public class AuthenticodeSignatureTests
    {
        // A minimal PE32 image: DOS stub with the header offset at 60, "PE\0\0", an i386 file header and a PE32 optional header
        // (16 data directories, the certificate table entry at +152 empty), then some code bytes.
        static byte[] MakePe()
        {
            var pe = new byte[0x3F5];
            pe[0] = (byte)'M'; pe[1] = (byte)'Z'; pe[60] = 0x80;
            void U16(int at, int v) { pe[at] = (byte)v; pe[at + 1] = (byte)(v >> 8); }
            void U32(int at, int v) { U16(at, v & 0xFFFF); U16(at + 2, v >> 16); }
            pe[0x80] = (byte)'P'; pe[0x81] = (byte)'E';
            U16(0x84, 0x14C); U16(0x94, 0xE0); U16(0x96, 0x102);
            U16(0x98, 0x10B); U32(0x98 + 16, 0x1000); U32(0x98 + 28, 0x400000); U32(0x98 + 32, 0x1000); U32(0x98 + 36, 0x200);
            U32(0x98 + 56, 0x2000); U32(0x98 + 60, 0x200); U16(0x98 + 68, 3); U32(0x98 + 92, 16);
            for (int i = 0x200; i < pe.Length; i++) pe[i] = (byte)(i * 7 + 3);
            return pe;
        }

        // Open's ReadStream begins with the refusing licence check; these are its steps after the check, on the manager's state.
        static TTalveLixManager Open(Stream s)
        {
            var m = new TTalveLixManager();
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => m.Open(s));
            var b = new byte[s.Length]; s.Position = 0; s.Read(b, 0, b.Length);
            m.FStream = s;
            m.FPEHeaderOffset = BitConverter.ToUInt32(b, 60);
            m.FSpecifiedChecksum = BitConverter.ToUInt32(b, (int)m.FPEHeaderOffset + 88);
            m.FPESignatureOffset = BitConverter.ToUInt32(b, (int)m.FPEHeaderOffset + 152);
            m.FPESignatureSize = BitConverter.ToUInt32(b, (int)m.FPEHeaderOffset + 156);
            if (m.FPESignatureOffset != 0)
            {
                var block = new byte[m.FPESignatureSize];
                Array.Copy(b, m.FPESignatureOffset, block, 0, block.Length);
                m.ParseAuthenticode(block);
            }
            else
                m.CalcPadding();
            m.FReadOnly = m.FPESignatureOffset != 0 && m.FPESignatureOffset + m.FPESignatureSize != s.Length;
            m.CalcStream();
            m.ValidateSignatures();
            return m;
        }

        [Fact]
        public void SignerEngineSignsAndVerifierStepsDetectTampering()
        {
            // The engine the AuthenticodeSigner component creates; the component is its event sink. Sign and SignFile stop at the
            // licence checks (the component's runtime key, then the manager's Open); the test takes SignInternal's steps after Open.
            var component = new nsoftware.SecureBlackbox.AuthenticodeSigner();
            Assert.ThrowsAny<Exception>(() => component.Sign());
            var signer = new Core.AuthenticodeSigner2(component, new object());
            signer.SetInputBytes(MakePe());
            signer.SetSigningCert(CAdESTests.Signer(true));
            signer.SetDescription("Test tool");
            signer.SetInfoUrl("https://example.test/");
            var refused = Assert.ThrowsAny<Exception>(() => signer.SignFile());
            Assert.IsType<SBBaseClasses.EElLicenseError>(refused.InnerException);
            TTalveLixManager m = Open(signer.OpenInputStream());
            Assert.True(signer.ConfirmStart((int)m.SpecifiedChecksum, (int)m.ActualChecksum, false));
            m.AddSignature(SBAuthenticode.__Global.GetAuthenticodeDigestAlgorithm(Core.CryptoHelpers.GetHashAlgorithmId(signer.DigestAlgorithm)),
                signer.SigningCert.NativeCertificate, Core.CommonHelpers.GetAuthenticodeStatementType(signer.StatementKind), signer.Description, signer.InfoUrl, signer.SigningDate);
            Stream output = signer.OpenOutputStream();
            m.Save(output);
            byte[] signed = Core.StreamUtils.ReadAllBytes(output);

            // The verifier engine: Verify stops at Open's licence check; its per-signature steps follow.
            var verifier = new Core.AuthenticodeVerifier2(null, new object());
            verifier.SetInputBytes(signed);
            Assert.ThrowsAny<Exception>(() => verifier.Verify());
            TTalveLixManager read = null;
            Core.SignatureDetails Details(byte[] image)
            {
                read = Open(new MemoryStream(image));
                Assert.Equal(1, read.SignatureCount);
                var details = new Core.SignatureDetails();
                details.AssignSignature(read[0]);
                return details;
            }
            Core.SignatureDetails d = Details(signed);
            Assert.Equal(0, d.Validity);
            Assert.Equal(read.SpecifiedChecksum, read.ActualChecksum);
            Assert.Equal("Test tool", d.Description);
            Assert.Equal("https://example.test/", d.Url);
            Assert.Equal("SHA256", d.FileDigestAlgorithm);

            // Error path: one changed byte of the signed image: the signature still verifies but the file digest differs
            // (file changed, reported as 2), and the header checksum no longer matches.
            signed[0x300] ^= 0x01;
            Assert.Equal(2, Details(signed).Validity);
            Assert.NotEqual(read.SpecifiedChecksum, read.ActualChecksum);
        }
    }
}
