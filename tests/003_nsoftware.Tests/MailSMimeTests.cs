using System.IO;
using System.Text;
using Org.BouncyCastle.Cms;
using Xunit;

namespace Tests003
{
    /// <summary>S/MIME through the mail engines (behind TElMessage's refusing licence check, as MailWriterTests/MailReaderTests):
    /// the writer engine's SetupStructure/SetupSecurity/SetupHeader put the S/MIME handler on the main part, which signs or
    /// envelopes it as it is assembled; the part parsed with handlers active is verified by the handler and read by the reader
    /// engine's LoadSMIME.</summary>
    public class MailSMimeTests
    {
        static byte[] Write(Core.MailWriter2 writer)
        {
            writer.GetFromList().Add(new Core.MailAddressRecord("Anna", "anna@example.org"));
            writer.GetToList().Add(new Core.MailAddressRecord("Bob", "bob@example.org"));
            writer.GetMessage().SetCharset("Signed report");
            writer.GetMessage().SetComments("Numbers inside.");
            var message = new SBMIME.TElMessage(false, "");
            writer.SetupStructure(message);
            writer.SetupSecurity(message);
            writer.SetupHeader(message);
            var output = new MemoryStream();
            Assert.Equal(0, message.MainPart.Assemble(output, "utf-8", SBMIME.TElHeaderEncoding.heAutoDetect, "", "base64"));
            return output.ToArray();
        }

        static Core.MailLoader Read(byte[] mail)
        {
            SBSMIMECore.__Global.Initialize();
            SBSMIMECAdES.__Global.Initialize();
            var source = new MemoryStream(mail);
            var header = new SBMIME.TElMessageHeader { AllowLongLines = true, CombineParameters = true };
            string charset = "";
            header.Parse(SBMIME.__Global.GetHeaderFromStream(source, 32768), ref charset, false);
            var part = SBMIME.TElMessagePart.MetaClass.Instance.CreatePartForHeader(header, null, null);
            int result = part.Parse(header, source, "", "", "utf-8", 0, false, false, true);
            Assert.True(result == 0 || result == 1 || result == 9);
            var reader = new Core.MailLoader(null, new object());
            reader.LoadHeaderInfo(new SBMIME.TElMessage(part, ""));
            Assert.IsAssignableFrom<SBSMIMECore.TElMessagePartHandlerSMime>(part.MessagePartHandler);
            reader.LoadSMIME(part);
            return reader;
        }

        static Core.MailWriter2 Signer(int format)
        {
            var writer = new Core.MailWriter2(null, new object());
            var (key, cert) = Pkcs7MessageTests.MakeCert(11);
            byte[] der = cert.GetEncoded();
            writer.SigningCert = new Core.CertificateEntry(der, 0, der.Length);
            writer.SigningCert.NativeCertificate.LoadKeyFromBuffer(Org.BouncyCastle.Pkcs.PrivateKeyInfoFactory.CreatePrivateKeyInfo(key.Private).ParsePrivateKey().GetEncoded());
            writer.SecurityConfig.Sign = true;
            writer.SecurityConfig.SignatureFormat = format;
            return writer;
        }

        [Theory]
        [InlineData(0)] // multipart/signed with an application/pkcs7-signature part
        [InlineData(1)] // application/pkcs7-mime signed-data
        public void SignedMailReadsBackWithValidSignature(int format)
        {
            byte[] mail = Write(Signer(format));
            Assert.Contains(format == 0 ? "multipart/signed" : "smime-type=signed-data", Encoding.ASCII.GetString(mail));
            var reader = Read(mail);
            Assert.True(reader.Signature.SignedFlag);
            Assert.Equal(0, reader.Signature.SignatureResultCode);
            Assert.Equal("Numbers inside.", reader.StateData.GetComments());
            Assert.Equal("Signed report", reader.StateData.GetCharset());
        }

        [Fact]
        public void ChangedBodyFailsTheSignature()
        {
            string mail = Encoding.ASCII.GetString(Write(Signer(0))).Replace("Numbers inside.", "Numbers changed");
            var reader = Read(Encoding.ASCII.GetBytes(mail));
            Assert.True(reader.Signature.SignedFlag);
            Assert.NotEqual(0, reader.Signature.SignatureResultCode);
        }

        [Fact]
        public void EncryptedMailOpensForRecipientAndDecryptionStopsAtLicenceCheck()
        {
            var (key, cert) = Pkcs7MessageTests.MakeCert(12);
            byte[] der = cert.GetEncoded();
            var writer = new Core.MailWriter2(null, new object());
            writer.SecurityConfig.Encrypt = true;
            writer.EncryptionCerts.Add(new Core.CertificateEntry(der, 0, der.Length));
            byte[] mail = Write(writer);
            string text = Encoding.ASCII.GetString(mail);
            Assert.Contains("smime-type=enveloped-data", text);
            // The recipient opens the envelope (BouncyCastle as the other side): the inner entity is the plain part.
            int body = text.IndexOf("\r\n\r\n") + 4;
            var env = new CmsEnvelopedData(System.Convert.FromBase64String(text.Substring(body).Replace("\r\n", "")));
            foreach (RecipientInformation r in env.GetRecipientInfos().GetRecipients())
                Assert.Contains("Numbers inside.", Encoding.UTF8.GetString(r.GetContent(key.Private)));
            // The reader's decryptor (TElMessageDecryptor.Decrypt) begins with the refusing licence check.
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => Read(mail));
        }
    }
}
