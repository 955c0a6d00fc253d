using System.IO;
using System.Text;
using Xunit;

namespace Tests003
{
    /// <summary>The MailReader component's engine (Core.MailLoader, the object MailReader creates). TElMessage.ParseMessage begins
    /// with the unit's licence check (refuses), so the test parses as ParseMessage does after it (MimeMessageTests.ReadBack) and
    /// hands the message to the engine's LoadHeaderInfo/LoadData, the steps LoadFromBytes runs next.</summary>
    public class MailReaderTests
    {
        const string Mail =
            "From: \"Anna\" <anna@example.org>\r\nTo: bob@example.org\r\nSubject: =?utf-8?Q?Gr=C3=BC=C3=9Fe?=\r\n" +
            "MIME-Version: 1.0\r\nContent-Type: multipart/mixed; boundary=\"b1\"\r\n\r\n" +
            "--b1\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\nHello Bob\r\n" +
            "--b1\r\nContent-Type: application/octet-stream\r\nContent-Disposition: attachment; filename=\"a.bin\"\r\n" +
            "Content-Transfer-Encoding: base64\r\n\r\nAQID\r\n--b1--\r\n";

        [Fact]
        public void EngineLoadsParsedMessage()
        {
            var parsed = new SBMIME.TElMessage(MimeMessageTests.ReadBack(Encoding.ASCII.GetBytes(Mail), out int result), "");
            Assert.Equal(0, result);
            var reader = new Core.MailLoader(null, new object());
            reader.LoadHeaderInfo(parsed);
            reader.LoadData(parsed.MainPart);
            Core.MimeMessage mail = reader.StateData;
            Assert.Equal("Grüße", mail.GetCharset());                    // the subject
            Assert.Equal("Hello Bob", mail.GetComments());               // the plain text
            Assert.Equal("Anna", mail.Bcc[0].DisplayName);               // From
            Assert.Equal("bob@example.org", mail.OtherRecipients[0].Address); // To
            Core.ProtectedItem attachment = mail.Parts.GetRecordAt(0);
            Assert.Equal("a.bin", attachment.Source);
            Assert.Equal(new byte[] { 1, 2, 3 }, attachment.Content);
        }

        [Fact]
        public void LoadingStopsAtLicenceCheck()
        {
            var e = Assert.Throws<Core.SecureBlackboxErrorBase>(() => new Core.MailLoader(null, new object()).LoadFromBytes(Encoding.ASCII.GetBytes(Mail)));
            Assert.Equal(22020098, e.GetErrorCode());
            using (var component = new nsoftware.SecureBlackbox.MailReader())
                Assert.Throws<System.ComponentModel.LicenseException>(() => component.LoadFromBytes(Encoding.ASCII.GetBytes(Mail)));
        }
    }
}
