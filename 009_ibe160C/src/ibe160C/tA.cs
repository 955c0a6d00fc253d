namespace ibe160C {
    // A MIME entity made from its headers and the content of a source stream (plus attachments
    // added with o: then a multipart/mixed entity); it keeps the MIC (digest of the entity's bytes)
    // with the hash chosen (1 SHA-1, 2 MD5, 3 SHA-224, 4 SHA-256, 5 SHA-384, 6 SHA-512).
    internal sealed class tA : ClPull {
        private EngineStream source;
        private string headers;
        private int hash;
        private byte[] digest = um.X;
        private EngineArrayList attachments = new EngineArrayList();

        public tA(EngineStream source, string headers, int hash) {
            this.source = source;
            this.headers = headers ?? "";
            this.hash = hash;
        }

        /// <summary>Adds a file as a further part: the source becomes the first part, with its headers.</summary>
        public void o(string partHeaders, string path, string contentType, string transferEncoding) {
            attachments.Add(new string[] { partHeaders ?? "", path, contentType, transferEncoding });
        }

        protected override byte[] Make() {
            ByteBuffer entity = new ByteBuffer();
            byte[] content = ReadAll(source);
            if (attachments.j() == 0) {
                entity.d(Pb.DS(headers));
                entity.d(content);
            } else {
                string boundary = "part" + Pb.P();
                entity.d(Pb.DS("Content-Type: multipart/mixed; boundary=\"" + boundary + "\"\r\n\r\n--" + boundary + "\r\n" + headers));
                entity.d(content);
                for (int i = 0; i < attachments.j(); i++) {
                    string[] part = (string[])attachments.q(i);
                    byte[] file = System.IO.File.ReadAllBytes(part[1]);
                    bool base64 = Pb.fq(part[3], "base64");
                    string partHeaders = part[0].Length > 0 ? part[0] : "Content-Type: " + part[2] + "\r\nContent-Transfer-Encoding: " + part[3]
                        + "\r\nContent-Disposition: attachment; filename=\"" + System.IO.Path.GetFileName(part[1]) + "\"\r\n\r\n";
                    entity.d(Pb.DS("\r\n--" + boundary + "\r\n" + partHeaders));
                    entity.d(base64 ? Pb.S(file, true) : file);
                }
                entity.d(Pb.DS("\r\n--" + boundary + "--\r\n"));
            }
            byte[] made = entity.S();
            if (hash > 0) digest = CryptoFactory.h(HashName(hash)).ComputeHash(made);
            return made;
        }

        /// <summary>Name of the hash with the number.</summary>
        public static string HashName(int hash) {
            switch (hash) {
                case 2: return "md5";
                case 3: return "sha-224";
                case 4: return "sha-256";
                case 5: return "sha-384";
                case 6: return "sha-512";
            }
            return "sha1";
        }

        /// <summary>The MIC (the entity is made first if it was not read yet).</summary>
        public byte[] e() {
            EQ();
            return digest;
        }

        /// <summary>The MIC in Base64, as bytes.</summary>
        public byte[] r() {
            return Pb.S(e(), false);
        }
    }
}
