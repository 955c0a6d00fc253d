using System;
using System.IO;
using System.Reflection;
using FtpClient;
using nsoftware.GardeLia;
using Xunit;

public class HtmlmailerTests {
	// An Htmlmailer set up through its properties; the engine it built does the work (behind the licence check).
	static MimeMessage EngineOf(int port, string html) {
		Htmlmailer mailer = new Htmlmailer { MailServer = "127.0.0.1", MailPort = port, SSLStartMode = (HtmlmailerSSLStartModes) 3,
			From = "ann@example.test", SendTo = "bob@example.test", Subject = "Hi", MessageHTML = html };
		return (MimeMessage) typeof(Htmlmailer).GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mailer);
	}

	[Fact]
	public void An_html_message_goes_as_multipart_with_its_image() {
		string pic = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
		File.WriteAllBytes(pic, new byte[] { 137, 80, 78, 71, 1, 2, 3 });
		using (Peer peer = new Peer((p, r, s) => {
			Peer.Send(s, "220 ready\r\n");
			foreach (string reply in new[] { "250 hello\r\n", "250 ok\r\n", "250 ok\r\n", "250 ok\r\n", "250 queued\r\n", "221 bye\r\n" }) {
				if (p.ReadLine(r) == "DATA") { Peer.Send(s, "354 go on\r\n"); while (p.ReadLine(r) != ".") { } }
				Peer.Send(s, reply);
			}
		})) {
			EngineOf(peer.Port, "<p>Hello <b>world</b><img src=\"" + pic + "\"></p>").SendMessage();
			peer.Dispose();
			string seen = peer.Seen.ToString();
			Assert.Contains("RCPT TO:<bob@example.test>\nDATA\n", seen);
			Assert.Contains("Content-Type: multipart/related; boundary=", seen);
			Assert.Contains("Content-Type: multipart/alternative; boundary=", seen);
			Assert.Contains("Content-Type: text/plain", seen);
			Assert.Contains("Hello world", seen);
			Assert.Contains("<b>world</b><img src=3D\"cid:", seen);
			Assert.Contains("Content-Type: image/png", seen);
			Assert.Contains(Convert.ToBase64String(File.ReadAllBytes(pic)), seen);
		}
		File.Delete(pic);
	}

	[Fact]
	public void A_missing_image_file_fails_before_anything_is_sent() {
		string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
		EngineException2 e = Assert.Throws<EngineException2>(() => EngineOf(Peer.ClosedPort(), "<img src=\"" + missing + "\">").SendMessage());
		Assert.Equal(303, e.getCode());
	}

	[Fact]
	public void A_cloned_recipient_list_finds_its_own_recipient() {
		MessageRecipientList copy = (MessageRecipientList) new Htmlmailer { SendTo = "bob@example.test" }.MessageRecipients.Clone();
		Assert.Equal(0, copy.IndexOf(copy[0]));
	}
}
