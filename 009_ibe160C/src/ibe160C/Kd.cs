namespace ibe160C {
    // Output end of a decoded message: takes the content of a MIME entity whose headers are given,
    // undoes its transfer encoding when it ends (EX), and passes it to the data stream, or saves it
    // in the folder given (under the entity's file name).
    internal sealed class Kd : EngineStream {
        private string folder;
        private string headers;
        private EngineStream log;
        private EngineStream data;
        private Kt owner;
        private ByteBuffer content = new ByteBuffer();
        private byte[] decoded;
        private string fileName = "";
        private EngineArrayList fields = new EngineArrayList();

        public Kd(string folder, string headers, bool saveToFile, EngineStream log, EngineStream data, Kt owner) {
            this.folder = folder ?? "";
            this.headers = headers ?? "";
            this.log = log;
            this.data = data;
            this.owner = owner;
            MimeHeaders.F(fields, this.headers);
        }

        public Kd(string algorithm, string headers, bool saveToFile, EngineStream log, EngineStream data, Kt owner, string outerHeaders, int maxLineLength) : this("", headers, saveToFile, log, data, owner) {
        }

        public override void Q(byte[] d, int s, int len) {
            content.w(d, s, len);
            if (log != null) log.Q(d, s, len);
        }

        public override void EX() {
            S();
            if (data != null) {
                data.cz(decoded);
                data.EX();
            } else if (folder.Length > 0 && System.IO.Directory.Exists(folder)) {
                string name = i().Length > 0 ? MimeHeaderParameter.u(MimeHeaderParameter.v(MimeHeaders.d(fields, "Content-Disposition")), "filename") : "";
                if (name.Length == 0) name = Pb.P() + ".dat";
                fileName = System.IO.Path.Combine(folder, System.IO.Path.GetFileName(name));
                System.IO.File.WriteAllBytes(fileName, decoded);
            }
            if (log != null) log.EX();
        }

        public override void EV() {
            EX();
        }

        /// <summary>The decoded content.</summary>
        public byte[] S() {
            if (decoded == null) {
                string transfer = MimeHeaders.d(fields, "Content-Transfer-Encoding").ToLower();
                byte[] raw = content.S();
                decoded = transfer == "base64" ? Pb.U(raw) : raw;
                if (transfer == "quoted-printable") {
                    DataCodec decoder = new DataCodec(null, null);
                    decoder.C(2);
                    decoder.F(raw);
                    decoder.KX(1);
                    decoded = decoder.x();
                }
            }
            return decoded;
        }

        /// <summary>Media type of the content.</summary>
        public string i() { return MimeHeaders.d(fields, "Content-Type"); }

        /// <summary>The entity's header text.</summary>
        public string l() { return headers; }

        /// <summary>Path of the file the content was saved to; "" when none.</summary>
        public string q() { return fileName; }
    }
}
