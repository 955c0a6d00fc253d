using System;
using System.IO;
using System.Text;
using Xunit;

namespace Tests003
{
    /// <summary>The MIME unit (SBMIME.TElMessage and its parts) behind TElMessage's licence check: the message is assembled by its
    /// main part (what AssembleMessage runs after the check) and read back by the header parser and part factory (what ParseMessage runs).</summary>
    public class MimeMessageTests
    {
        internal static SBMIME.TElMessagePart ReadBack(byte[] data, out int result)
        {
            var source = new MemoryStream(data);
            var header = new SBMIME.TElMessageHeader { AllowLongLines = true, CombineParameters = true };
            string charset = "";
            header.Parse(SBMIME.__Global.GetHeaderFromStream(source, 32768), ref charset, false);
            var part = SBMIME.TElMessagePart.MetaClass.Instance.CreatePartForHeader(header, null, null);
            result = part.Parse(header, source, "", "", "utf-8", 0, false, false, false);
            return part;
        }

        [Fact]
        public void MessageWithAttachmentIsAssembledAndReadBack()
        {
            var message = new SBMIME.TElMessage("");
            message.From.AddAddress("Anna Müller", "anna@example.org");
            message.To.AddAddress("", "bob@example.org");
            message.SetSubject("Grüße zum Test");
            message.MainPart.SetText("Hello Bob,\r\nsee the attachment.");
            byte[] blob = new byte[300];
            new Random(5).NextBytes(blob);
            message.AttachData("application/octet-stream", "data.bin", blob, 0, blob.Length);
            var output = new MemoryStream();
            Assert.Equal(0, message.MainPart.Assemble(output, "utf-8", SBMIME.TElHeaderEncoding.heAutoDetect, "", "base64"));
            string text = Encoding.ASCII.GetString(output.ToArray());
            Assert.Contains("Subject: =?utf-8?B?", text);
            Assert.Contains("Content-Transfer-Encoding: base64", text);

            var read = ReadBack(output.ToArray(), out int result);
            Assert.Equal(0, result);
            var readMessage = new SBMIME.TElMessage(read, "");
            Assert.Equal("Grüße zum Test", read.Header.GetField("Subject", 0).Value);
            var from = read.Header.GetMailAddressList("From", 0).GetAddress(0);
            Assert.Equal("Anna Müller", from.Alias);
            Assert.Equal("anna@example.org", from.Address);
            Assert.Equal("bob@example.org", read.Header.GetMailAddressList("To", 0).GetAddress(0).Address);
            Assert.True(read.IsMultipart());
            Assert.Equal("Hello Bob,\r\nsee the attachment.", read.GetPart(0).GetText());
            Assert.Equal(1, readMessage.AttachmentsCount);
            var attachment = readMessage.GetAttachment(0);
            Assert.Equal("data.bin", attachment.GetFileName());
            Assert.Equal(blob, attachment.GetData());
        }

        [Fact]
        public void ContinuedAndExtendedParametersAreAllCombined()
        {
            // RFC 2231: a continued parameter first, then an extended one; the header charset is utf-8 as MailReader passes it.
            byte[] data = Encoding.ASCII.GetBytes("Content-Type: application/octet-stream; title*0*=us-ascii'en'Annual%20; title*1=\"report\"; name*=utf-8''caf%C3%A9.txt\r\n\r\n");
            var header = new SBMIME.TElMessageHeader { CombineParameters = true };
            string charset = "utf-8";
            header.Parse(data, ref charset, false);
            var field = header.GetField("Content-Type", 0);
            Assert.Equal("Annual report", field.GetParamValue("title"));
            Assert.Equal("caf\u00e9.txt", field.GetParamValue("name"));
        }

        [Fact]
        public void MalformedMultipartIsRejectedAndParseMessageRefusesWithoutLicence()
        {
            byte[] bad = Encoding.ASCII.GetBytes("From: a@example.org\r\nContent-Type: multipart/mixed; boundary=\"b1\"\r\n\r\nno boundary line here\r\n");
            ReadBack(bad, out int result);
            Assert.Equal(8, result);
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => new SBMIME.TElMessage("").ParseMessage(new MemoryStream(bad), "", "", 0, false, false, false));
        }
    }
}
