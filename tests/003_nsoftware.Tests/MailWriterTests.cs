using System;
using System.IO;
using Xunit;

namespace Tests003
{
    /// <summary>The MailWriter component's engine (Core.MailWriter2, the object MailWriter creates): the message it builds
    /// (SetupStructure/SetupHeader, the steps WriteMessageTo runs before TElMessage.AssembleMessage and its licence check) is
    /// assembled by its main part and read back; WriteToStream itself stops at that refusing check.</summary>
    public class MailWriterTests
    {
        static Core.MailWriter2 NewWriter(byte[] blob)
        {
            var writer = new Core.MailWriter2(null, new object());
            writer.GetFromList().Add(new Core.MailAddressRecord("Anna", "anna@example.org"));
            writer.GetToList().Add(new Core.MailAddressRecord("Bob", "bob@example.org"));
            writer.GetMessage().SetCharset("Quarterly report");    // the message's subject
            writer.GetMessage().SetComments("Numbers attached.");  // its plain text
            int index = writer.GetByteCount(blob);                 // AttachBytes
            writer.GetAttachments()[index].SetSource("report.bin");
            return writer;
        }

        [Fact]
        public void EngineBuildsMessageThatReadsBack()
        {
            byte[] blob = new byte[200];
            new Random(7).NextBytes(blob);
            var writer = NewWriter(blob);
            var message = new SBMIME.TElMessage(false, "");
            writer.SetupStructure(message);
            writer.SetupHeader(message);
            var output = new MemoryStream();
            Assert.Equal(0, message.MainPart.Assemble(output, "utf-8", SBMIME.TElHeaderEncoding.heAutoDetect, "", "base64"));

            var read = new SBMIME.TElMessage(MimeMessageTests.ReadBack(output.ToArray(), out int result), "");
            Assert.Equal(0, result);
            Assert.Equal("Quarterly report", read.MainPart.Header.GetField("Subject", 0).Value);
            Assert.Equal("anna@example.org", read.MainPart.Header.GetMailAddressList("From", 0).GetAddress(0).Address);
            Assert.Equal("Bob", read.MainPart.Header.GetMailAddressList("To", 0).GetAddress(0).Alias);
            Assert.Equal("Numbers attached.", read.MainPart.GetPart(0).GetText());
            Assert.Equal("report.bin", read.GetAttachment(0).GetFileName());
            Assert.Equal(blob, read.GetAttachment(0).GetData());
        }

        [Fact]
        public void WriteStopsAtLicenceCheckAndWithoutFrom()
        {
            var writer = NewWriter(new byte[] { 1, 2, 3 });
            var e = Assert.Throws<Core.SecureBlackboxErrorBase>(() => writer.WriteToStream(new MemoryStream()));
            Assert.Equal(22020097, e.GetErrorCode());
            writer.GetFromList().Clear();
            e = Assert.Throws<Core.SecureBlackboxErrorBase>(() => writer.WriteToStream(new MemoryStream()));
            Assert.Equal(1048578, e.GetErrorCode());
            using (var component = new nsoftware.SecureBlackbox.MailWriter())
                Assert.Throws<System.ComponentModel.LicenseException>(() => component.AttachBytes(new byte[] { 1 }));
        }
    }
}
