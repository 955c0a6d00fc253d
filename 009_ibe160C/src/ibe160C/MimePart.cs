namespace ibe160C {
    // One MIME part: its header fields and its content (bytes in memory, a file, or a stream read
    // when the part is written). Transfer encodings: 0 7bit, 1 quoted-printable, 2 base64, 3 8bit,
    // 4 binary.
    internal class MimePart : uK {
        private string headers = "";
        private string contentType = "";
        private string disposition = "";
        private string contentId = "";
        private string description = "";
        private string extraHeaders = "";
        private string fileName = "";
        private string name = "";
        private string sourcePath = "";
        private string savedPath = "";
        private int encoding = -1;
        private byte[] data;
        private EngineStream input;
        private EngineStream output;
        protected MimeMessage owner;

        /// <summary>The part's bytes as they stood in the parsed message (headers and content).</summary>
        protected internal byte[] raw = um.X;

        /// <summary>The header fields of the part (HeaderField), as parsed.</summary>
        public EngineArrayList M = new EngineArrayList();

        /// <summary>The flag the part was made with (MimePart(bool, MimeMessage)).</summary>
        protected internal bool O;

        /// <summary>The file name of the part.</summary>
        protected internal string c { get { return fileName; } set { fileName = value ?? ""; } }

        /// <summary>Takes the content from the file at path; read at once when load is set.</summary>
        public void D(string path, bool load) { d(path); if (load) w(); }

        public MimePart() {
        }

        public MimePart(bool parsed, MimeMessage owner) {
            O = parsed;
            this.owner = owner;
        }

        /// <summary>A part whose content is read from the stream.</summary>
        public MimePart(EngineStream content) {
            input = content;
        }

        /// <summary>A part with the header text given and the content bytes.</summary>
        public MimePart(string headerText, byte[] content) {
            z(headerText);
            data = content;
        }

        /// <summary>A part with the header text given, the transfer encoding and the content bytes.</summary>
        public MimePart(string headerText, int transferEncoding, byte[] content) : this(headerText, content) {
            encoding = transferEncoding;
        }

        /// <summary>Sets the part's header text and takes its fields.</summary>
        protected internal void z(string headerText) {
            headers = headerText ?? "";
            M.Clear();
            MimeHeaders.F(M, headers);
            string type = MimeHeaders.d(M, "Content-Type");
            if (type.Length > 0) contentType = type;
            disposition = MimeHeaders.d(M, "Content-Disposition");
            contentId = MimeHeaders.d(M, "Content-ID");
            description = MimeHeaders.d(M, "Content-Description");
            string transfer = MimeHeaders.d(M, "Content-Transfer-Encoding").ToLower();
            encoding = transfer == "base64" ? 2 : transfer == "quoted-printable" ? 1 : transfer == "8bit" ? 3 : transfer == "binary" ? 4 : transfer == "7bit" ? 0 : -1;
            fileName = MimeHeaderParameter.u(MimeHeaderParameter.v(disposition), "filename");
            name = MimeHeaderParameter.u(MimeHeaderParameter.v(contentType), "name");
        }

        /// <summary>Sets the header fields from a list of HeaderField.</summary>
        public void H(EngineArrayList fields, bool replace, bool keepOthers) {
            z(MimeHeaders.G(fields));
        }

        /// <summary>The part's header text (as parsed, or as it will be written).</summary>
        public string i() {
            return headers.Length > 0 ? headers : Build();
        }

        /// <summary>The header text the part is written with.</summary>
        protected internal string Build() {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            text.Append("Content-Type: ").Append(contentType.Length == 0 ? "application/octet-stream" : contentType).Append("\r\n");
            if (encoding >= 0 && (owner == null || owner.Bc())) text.Append("Content-Transfer-Encoding: ").Append(EncodingName()).Append("\r\n");
            if (disposition.Length > 0) text.Append("Content-Disposition: ").Append(disposition).Append("\r\n");
            else if (fileName.Length > 0) text.Append("Content-Disposition: attachment; filename=\"").Append(fileName).Append("\"\r\n");
            if (contentId.Length > 0) text.Append("Content-ID: ").Append(contentId).Append("\r\n");
            if (description.Length > 0) text.Append("Content-Description: ").Append(description).Append("\r\n");
            if (extraHeaders.Length > 0) text.Append(extraHeaders.TrimEnd('\r', '\n')).Append("\r\n");
            return text.ToString();
        }

        /// <summary>The part's full header text.</summary>
        public string P() { return i(); }

        /// <summary>Sets header lines written besides the standard ones.</summary>
        public void P(string value) { extraHeaders = value ?? ""; headers = ""; }

        /// <summary>Media type of the part (with its parameters).</summary>
        public string x() { return contentType; }

        /// <summary>Sets the media type.</summary>
        public void q(string value) { contentType = value ?? ""; headers = ""; }

        /// <summary>Content-Disposition.</summary>
        public string v() { return disposition; }

        /// <summary>Content-Disposition (where form fields carry their names).</summary>
        public string l() { return disposition; }

        /// <summary>Sets the Content-Disposition.</summary>
        public void v(string value) { disposition = value ?? ""; headers = ""; }

        /// <summary>Content-ID.</summary>
        public string m() { return contentId; }

        /// <summary>Sets the Content-ID.</summary>
        public void w(string value) { contentId = value ?? ""; headers = ""; }

        /// <summary>Sets the Content-Description.</summary>
        public void m(string value) { description = value ?? ""; headers = ""; }

        /// <summary>The transfer encoding (0 7bit, 1 quoted-printable, 2 base64, 3 8bit, 4 binary; -1 none given).</summary>
        public int S() { return encoding; }

        /// <summary>Name of the transfer encoding.</summary>
        public string EncodingName() {
            switch (encoding) {
                case 1: return "quoted-printable";
                case 2: return "base64";
                case 3: return "8bit";
                case 4: return "binary";
                case 0: return "7bit";
            }
            return "";
        }

        /// <summary>Sets the transfer encoding (0 7bit, 1 quoted-printable, 2 base64, 3 8bit, 4 binary).</summary>
        public void x(int value) { encoding = value; headers = ""; }

        /// <summary>File name of the part.</summary>
        public virtual string EN() { return fileName; }

        /// <summary>Sets the file name.</summary>
        public virtual void EO(string value) { fileName = value ?? ""; headers = ""; }

        /// <summary>Name of the part.</summary>
        public string H() { return name; }

        /// <summary>Sets the name.</summary>
        public void Eg(string value) { name = value ?? ""; }

        /// <summary>Sets the name.</summary>
        public void S(string value) { name = value ?? ""; }

        /// <summary>Takes the content from the file at path.</summary>
        public void d(string path) {
            sourcePath = path ?? "";
            data = null;
            input = null;
            if (fileName.Length == 0) fileName = System.IO.Path.GetFileName(sourcePath);
        }

        /// <summary>Sets the content.</summary>
        public void Ib(byte[] content) { data = content; input = null; sourcePath = ""; }

        /// <summary>Sets the content to length bytes from offset.</summary>
        public void N(byte[] content, int offset, int length) { Ib(Pb.o(content, offset, length)); }

        /// <summary>Takes the content from a stream, read when the part is written.</summary>
        public void IA(EngineStream content) { input = content; data = null; sourcePath = ""; }

        /// <summary>Sends the content to a stream as soon as it is known.</summary>
        public void If(EngineStream target) {
            output = target;
            if (output != null && data != null) output.cz(data);
        }

        /// <summary>A stream over the content.</summary>
        public EngineStream kT() { return new MemoryInputStream(w()); }

        /// <summary>The stream the content was taken from; null when none.</summary>
        public EngineStream ku() { return input; }

        /// <summary>The decoded content.</summary>
        public byte[] w() {
            if (data != null) return data;
            if (sourcePath.Length > 0) return data = System.IO.File.ReadAllBytes(sourcePath);
            if (input != null) {
                MemoryOutputStream buffer = new MemoryOutputStream();
                byte[] chunk = new byte[8192];
                int read;
                while ((read = input.ca(chunk)) > 0) buffer.Q(chunk, 0, read);
                input = null;
                return data = buffer.x();
            }
            return um.X;
        }

        /// <summary>Path of a file holding the content (saved to a temporary file when needed).</summary>
        public string F() {
            if (sourcePath.Length > 0) return sourcePath;
            if (savedPath.Length == 0) {
                savedPath = System.IO.Path.GetTempFileName();
                System.IO.File.WriteAllBytes(savedPath, w());
            }
            return savedPath;
        }

        /// <summary>Sets the decoded content as parsed from a message.</summary>
        protected internal void Parsed(byte[] content) {
            data = content;
            if (output != null) output.cz(content);
        }

        /// <summary>The content in the part's transfer encoding.</summary>
        protected internal byte[] Encoded() {
            byte[] content = w();
            if (encoding == 2) return Pb.S(content, true);
            if (encoding == 1) return DataCodec.Q(content);
            return content;
        }
    }
}
