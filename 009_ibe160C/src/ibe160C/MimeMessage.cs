namespace ibe160C {
    // MIME message: parses a message (headers + body) into its parts, and writes parts into a
    // message (one part: the part itself; more: multipart/mixed with a boundary).
    internal class MimeMessage : um {
        private string headers = "";
        private byte[] body = um.X;
        private bool bodyIsPath;
        private EngineArrayList parts = new EngineArrayList();
        private string boundary = "";
        private string boundaryBase = "";
        private byte[] encoded = um.X;
        private string encodedHeaders = "";
        private int maxParts = 0;
        private bool partEncodingHeaders = true;
        private bool mimeVersion = false;
        private bool unquotedBoundary = false;
        private bool blankLineBeforeHeaders = false;
        private string multipartType = "multipart/mixed";
        private string typeParameters = "";

        public MimeMessage(object owner, object context) : base(context) {
        }

        /// <summary>A new part for the parser to fill.</summary>
        protected internal virtual MimePart Ez() {
            return new MimePart(true, this);
        }

        /// <summary>Starts over.</summary>
        public void Kx() {
            headers = "";
            body = um.X;
            bodyIsPath = false;
            parts = new EngineArrayList();
            boundary = "";
            encoded = um.X;
            encodedHeaders = "";
        }

        /// <summary>Releases what was written.</summary>
        public void U() {
            encoded = um.X;
        }

        /// <summary>Sets the message header text.</summary>
        public void K(string value) { headers = value ?? ""; }
        /// <summary>Sets the message headers from header fields (HeaderField).</summary>
        public void x(EngineArrayList fields) {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            for (int f = 0; f < fields.j(); f++) text.Append(((HeaderField)fields.q(f)).v()).Append(": ").Append(((HeaderField)fields.q(f)).C()).Append("\r\n");
            K(text.ToString());
        }
        private EngineArrayList Fields() {
            EngineArrayList fields = new EngineArrayList();
            MimeHeaders.F(fields, headers);
            return fields;
        }

        /// <summary>The message headers as set.</summary>
        public string Kv() { return headers; }
        /// <summary>The media type of the message (Content-Type without its parameters).</summary>
        public string KW() { return MimeHeaders.d(Fields(), "Content-Type").Split(';')[0].Trim(); }

        /// <summary>Sets the message body (or, after y(), the path of the file that holds it).</summary>
        public void A(byte[] value) { body = value ?? um.X; }

        /// <summary>The body set with A is the path of a file.</summary>
        public void y() { bodyIsPath = true; }

        /// <summary>Most parts to parse (0: no limit).</summary>
        public int G() { return maxParts; }

        /// <summary>Sets the most parts to parse.</summary>
        public void q(int value) { maxParts = value; }

        /// <summary>Whether parts are written with a Content-Transfer-Encoding header.</summary>
        public bool Bc() { return partEncodingHeaders; }

        /// <summary>Sets whether parts are written with a Content-Transfer-Encoding header.</summary>
        public void Bc(bool value) { partEncodingHeaders = value; }

        /// <summary>Sets whether the message headers include MIME-Version.</summary>
        public void m(bool value) { mimeVersion = value; }

        /// <summary>Sets whether the boundary parameter is written without quotes.</summary>
        public void y(bool value) { unquotedBoundary = value; }

        /// <summary>Sets whether a part may have blank lines before its headers.</summary>
        public void Z(bool value) { blankLineBeforeHeaders = value; }

        /// <summary>Sets the media type a message of several parts is written with.</summary>
        public void d(string value) { multipartType = value ?? "multipart/mixed"; }

        /// <summary>Sets further Content-Type parameters of a message of several parts.</summary>
        public void j(string value) { typeParameters = value ?? ""; }

        /// <summary>Sets the boundary (when none is set, one is made).</summary>
        public void r(string value) { boundaryBase = value ?? ""; }

        /// <summary>The parts.</summary>
        public EngineArrayList KU() { return parts; }

        /// <summary>Part i.</summary>
        public MimePart Bm(int i) { return (MimePart)parts.q(i); }

        /// <summary>The message header text.</summary>
        public string KO() { return encodedHeaders.Length > 0 ? encodedHeaders : headers; }

        /// <summary>The boundary of the message written.</summary>
        public string KF() { return boundary; }

        /// <summary>The message body written.</summary>
        public byte[] Ks() { return encoded; }

        /// <summary>The attachments: file name and media type (HeaderField) of each part that has a file name.</summary>
        public EngineArrayList Km() {
            EngineArrayList list = new EngineArrayList();
            for (int i = 0; i < parts.j(); i++) {
                MimePart part = Bm(i);
                if (part.EN().Length > 0) list.Add(new HeaderField(part.EN(), part.x()));
            }
            return list;
        }

        /// <summary>Parses the message set with K and A into parts.</summary>
        public void j() {
            byte[] data = bodyIsPath ? System.IO.File.ReadAllBytes(Pb.Dj(body)) : body;
            parts = new EngineArrayList();
            EngineArrayList fields = new EngineArrayList();
            MimeHeaders.F(fields, headers);
            string type = MimeHeaders.d(fields, "Content-Type");
            string mark = MimeHeaderParameter.u(MimeHeaderParameter.v(type), "boundary");
            if (!type.ToLower().StartsWith("multipart/") || mark.Length == 0) {
                MimePart single = Ez();
                single.z(headers);
                single.Parsed(Decode(data, single.EncodingName()));
                parts.Add(single);
                return;
            }
            boundary = mark;
            byte[] delimiter = Pb.DS("--" + mark);
            int position = Find(data, delimiter, 0);
            while (position >= 0) {
                int start = position + delimiter.Length;
                if (start + 1 < data.Length && data[start] == '-' && data[start + 1] == '-') break;
                while (start < data.Length && data[start] != 10) start++;
                start++;
                int next = Find(data, delimiter, start);
                if (next < 0) throw new EdiEngineException(400, "Invalid MIME message: missing closing boundary.");
                int end = next;
                if (end > start && data[end - 1] == 10) end--;
                if (end > start && data[end - 1] == 13) end--;
                ParsePart(data, start, System.Math.Max(start, end));
                if (maxParts > 0 && parts.j() >= maxParts) break;
                position = next;
            }
        }

        private void ParsePart(byte[] data, int start, int end) {
            if (start >= end) { MimePart empty = Ez(); parts.Add(empty); return; }
            if (blankLineBeforeHeaders) while (start + 1 < end && data[start] == 13 && data[start + 1] == 10) start += 2;
            int headerEnd = start, bodyStart = start;
            if (data[start] == 13 && start + 1 < end && data[start + 1] == 10) bodyStart = start + 2;
            else if (data[start] == 10) bodyStart = start + 1;
            else {
                headerEnd = end;
                bodyStart = end;
                for (int i = start; i + 1 < end; i++) {
                    if (data[i] == 10 && data[i + 1] == 10) { headerEnd = i; bodyStart = i + 2; break; }
                    if (i + 3 < end && data[i] == 13 && data[i + 1] == 10 && data[i + 2] == 13 && data[i + 3] == 10) { headerEnd = i; bodyStart = i + 4; break; }
                }
            }
            MimePart part = Ez();
            part.raw = Pb.o(data, start, end - start);
            part.z(Pb.Dj(Pb.o(data, start, headerEnd - start)));
            part.Parsed(Decode(Pb.o(data, bodyStart, end - bodyStart), part.EncodingName()));
            parts.Add(part);
        }

        private static byte[] Decode(byte[] data, string transferEncoding) {
            switch (transferEncoding) {
                case "base64": return Pb.U(data);
                case "quoted-printable":
                    DataCodec decoder = new DataCodec(null, null);
                    decoder.C(2);
                    decoder.F(data);
                    decoder.KX(1);
                    return decoder.x();
            }
            return data;
        }

        private static int Find(byte[] data, byte[] pattern, int from) {
            for (int i = from; i + pattern.Length <= data.Length; i++) {
                if (i > 0 && data[i - 1] != 10) continue;
                int k = 0;
                while (k < pattern.Length && data[i + k] == pattern[k]) k++;
                if (k == pattern.Length) return i;
            }
            return -1;
        }

        /// <summary>Writes the parts into a message: KO() gives its headers, Ks() its body.</summary>
        public void l() {
            ByteBuffer output = new ByteBuffer();
            string given = MimeHeaderParameter.u(MimeHeaderParameter.v(MimeHeaders.d(Fields(), "Content-Type")), "boundary");
            if (KW().ToLower().StartsWith("multipart/") && given.Length > 0) {
                // Headers set with K that name a multipart type and boundary: the parts are
                // written under that boundary and the headers are kept as set.
                boundary = given;
                encodedHeaders = headers;
                for (int i = 0; i < parts.j(); i++) {
                    output.d(Pb.DS("\r\n--" + boundary + "\r\n" + Bm(i).Build() + "\r\n"));
                    output.d(Bm(i).Encoded());
                }
                output.d(Pb.DS("\r\n--" + boundary + "--\r\n"));
            } else if (parts.j() == 1) {
                MimePart single = Bm(0);
                encodedHeaders = (mimeVersion ? "MIME-Version: 1.0\r\n" : "") + single.Build();
                output.d(single.Encoded());
            } else {
                boundary = boundaryBase.Length > 0 ? boundaryBase : "boundary" + Pb.P();
                encodedHeaders = (mimeVersion ? "MIME-Version: 1.0\r\n" : "") + "Content-Type: " + multipartType + (typeParameters.Length > 0 ? "; " + typeParameters : "") + "; boundary=" + (unquotedBoundary ? boundary : "\"" + boundary + "\"") + "\r\n";
                for (int i = 0; i < parts.j(); i++) {
                    MimePart part = Bm(i);
                    output.d(Pb.DS("\r\n--" + boundary + "\r\n" + part.Build() + "\r\n"));
                    output.d(part.Encoded());
                }
                output.d(Pb.DS("\r\n--" + boundary + "--\r\n"));
            }
            encoded = output.S();
        }

        /// <summary>Writes the parts into a message and its body into the stream.</summary>
        public void v(EngineStream target) {
            l();
            target.cz(encoded);
        }
    }
}
