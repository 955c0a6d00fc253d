using System.Threading.Tasks;

namespace TlsHandshake {
	// The engine the asynchronous HTMLMailer calls, written from its calls. The shipped HtmlToMimeConverter stands on
	// the async MIME layer and DocumentLoader, which do not build, so this drives the built CertificateTools.MimeMailer2
	// (the sync HTMLMailer's engine) with the calls the sync component makes; the members both mailers share are
	// AsyncFileMailerEngine's.
	internal class AsyncHtmlMailerEngine : AsyncFileMailerEngine {
		internal AsyncHtmlMailerEngine(object owner, object context) : base(owner, e => new CertificateTools.MimeMailer2(e, context)) { }
		private CertificateTools.MimeMailer2 Html { get { return (CertificateTools.MimeMailer2)mailer; } }

		public Asn1Support.ObjectList GetFileAttachments() { return Html.GetAttachments(); }       // Attachments
		public Asn1Support.ObjectList GetImages() { return Html.GetImages(); }
		public string GetHtmlFile() { return Html.GetSourceFilePath(); }
		public void SetHtmlFile(string value) { Run(() => Html.SetSourceFilePath(value)); }
		public string GetMessageHtml() { return Html.GetHtmlBody(); }
		public void SetMessageHtml(string value) { Run(() => Html.SetBodyHtml(value)); }
		public bool GetParseHtml() { return Html.GetHtmlFilterEnabled(); }
		public void SetParseHtml(bool value) { Run(() => Html.SetHtmlFilterEnabled(value)); }

		public async Task AddAttachmentAsync(string fileName) { Run(() => Html.AddAttachment(fileName)); } // AddAttachment
		public async Task CalcMessageTextAsync() { Run(() => Html.ReloadWithHtmlFilter()); }       // CalcMessageText
		public override async Task InterruptAsync() { Run(() => Html.Cancel()); }                  // Interrupt
		public async Task SetMessageHtmlStreamAsync(Common.StreamAdapter stream) {                 // SetMessageHTMLStream
			Run(() => Html.LoadFromStream(Asn1Support.ByteStream.FromStream(Common.StreamAdapter.GetStream(stream))));
		}
	}
}
