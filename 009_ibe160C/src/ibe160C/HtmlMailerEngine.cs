namespace ibe160C {
    // HTML mail client: the Htmlmailer component's engine. Adds to the SMTP client SmtpEngine an HTML body
    // (set directly, from a file or a stream) with the local images it shows, its plain-text form
    // (taken from the HTML unless ParseHTML is off) and file attachments, and sends them as a MIME
    // message (multipart/alternative, the HTML in multipart/related with its images, all inside
    // multipart/mixed when files are attached).
    internal sealed class HtmlMailerEngine : SmtpEngine {
        private string html = "", text = "", htmlFile = "";
        private bool parseHtml = true;
        private EngineArrayList attachments = new EngineArrayList();
        private EngineArrayList images = new EngineArrayList();

        public HtmlMailerEngine(object owner, object context) : base(owner, context) {
        }

        /// <summary>Sets the HTML body; with ParseHTML on, its text becomes the plain-text body.</summary>
        public void SetMessageHTML(string value) {
            html = value ?? "";
            images = new EngineArrayList();
            foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(html, "src=\"([^\"]+)\"", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                if (System.IO.File.Exists(m.Groups[1].Value) && !images.Contains(m.Groups[1].Value)) images.Add(m.Groups[1].Value);
            if (parseHtml) text = System.Net.WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Replace(
                System.Text.RegularExpressions.Regex.Replace(html, @"<br\s*/?>|</p>", "\r\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase), "<[^>]*>", "")).Trim();
        }

        public new string GetMessageHTML() { return html; }
        public void SetMessageText(string value) { text = value ?? ""; }
        public new string GetMessageText() { return text; }
        public void SetParseHTML(bool value) { parseHtml = value; }
        public bool GetParseHTML() { return parseHtml; }

        /// <summary>Takes the HTML body from a local file.</summary>
        public void SetHTMLFile(string value) {
            htmlFile = value ?? "";
            if (htmlFile.Length > 0) SetMessageHTML(System.IO.File.ReadAllText(htmlFile));
        }

        public string GetHTMLFile() { return htmlFile; }

        /// <summary>Takes the HTML body from a stream.</summary>
        public void SetMessageHTMLStream(EngineStream stream) {
            System.IO.MemoryStream data = new System.IO.MemoryStream();
            ((System.IO.Stream)stream).CopyTo(data);
            SetMessageHTML(Kb.U(data.ToArray(), base.GetCharset()));
        }

        /// <summary>The files to attach.</summary>
        public new EngineArrayList GetAttachments() { return attachments; }

        /// <summary>Adds a file to attach.</summary>
        public void AddAttachment(string fileName) { attachments.Add(fileName); }

        /// <summary>The images of the HTML body.</summary>
        public new EngineArrayList GetImages() { return images; }

        /// <summary>Interrupts the operation in progress.</summary>
        public new void DoInterrupt() { cI(); }

        public new void Send() { Compose(base.Send); }

        public new string Queue(string folder) {
            string path = null;
            Compose(() => path = base.Queue(folder));
            return path;
        }

        public override void ca() {
            base.ca();
            html = text = htmlFile = "";
            parseHtml = true;
            attachments = new EngineArrayList();
            images = new EngineArrayList();
        }

        // The HTML part; with local images it is a multipart/related part whose images the HTML names by Content-ID.
        private string Html(string charset) {
            string text = html, parts = "", related = "=_rel" + System.Guid.NewGuid().ToString("N");
            for (int i = 0; i < images.j(); i++) {
                string file = (string)images.q(i), extension = System.IO.Path.GetExtension(file).ToLowerInvariant().TrimStart('.');
                text = text.Replace("src=\"" + file + "\"", "src=\"cid:image" + (i + 1) + "\"");
                parts += "--" + related + "\r\nContent-Type: " + (extension == "png" || extension == "gif" ? "image/" + extension : extension == "jpg" || extension == "jpeg" ? "image/jpeg" : "application/octet-stream") +
                    "\r\nContent-Transfer-Encoding: base64\r\nContent-ID: <image" + (i + 1) + ">\r\n\r\n" +
                    System.Convert.ToBase64String(System.IO.File.ReadAllBytes(file), System.Base64FormattingOptions.InsertLineBreaks) + "\r\n";
            }
            string part = "Content-Type: text/html; charset=\"" + charset + "\"\r\n\r\n" + Pb.Dj(Kb.b(text, charset)) + "\r\n";
            return images.j() == 0 ? part : "Content-Type: multipart/related; boundary=\"" + related + "\"\r\n\r\n--" + related + "\r\n" + part + parts + "--" + related + "--\r\n";
        }

        // Sends the MIME form of the message through SmtpEngine, then puts back the other headers and body.
        private void Compose(System.Action send) {
            string other = GetOtherHeaders();
            byte[] body = GetMessageB();
            string charset = base.GetCharset(), alternative = "=_alt" + System.Guid.NewGuid().ToString("N");
            string content = "--" + alternative + "\r\nContent-Type: text/plain; charset=\"" + charset + "\"\r\n\r\n" + Pb.Dj(Kb.b(text, charset)) + "\r\n";
            if (html.Length > 0) content += "--" + alternative + "\r\n" + Html(charset);
            content += "--" + alternative + "--\r\n";
            string type = "multipart/alternative; boundary=\"" + alternative + "\"";
            if (attachments.j() > 0) {
                string mixed = "=_mix" + System.Guid.NewGuid().ToString("N");
                content = "--" + mixed + "\r\nContent-Type: " + type + "\r\n\r\n" + content;
                foreach (string file in attachments) {
                    string name = System.IO.Path.GetFileName(file);
                    content += "--" + mixed + "\r\nContent-Type: application/octet-stream; name=\"" + name + "\"\r\nContent-Transfer-Encoding: base64\r\n" +
                        "Content-Disposition: attachment; filename=\"" + name + "\"\r\n\r\n" +
                        System.Convert.ToBase64String(System.IO.File.ReadAllBytes(file), System.Base64FormattingOptions.InsertLineBreaks) + "\r\n";
                }
                content += "--" + mixed + "--\r\n";
                type = "multipart/mixed; boundary=\"" + mixed + "\"";
            }
            SetOtherHeaders((other.Length > 0 ? other.TrimEnd('\r', '\n') + "\r\n" : "") + "MIME-Version: 1.0\r\nContent-Type: " + type);
            SetMessageB(Pb.DS(content));
            try {
                send();
            } finally {
                SetOtherHeaders(other);
                SetMessageB(body);
            }
        }
    }
}
