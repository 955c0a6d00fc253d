/*
 * Navigates an Open Packaging Conventions package held by pxm. I() loads the [Content_Types].xml
 * entries into b, the root /_rels/.rels relationships into n, and every properties part into pxn.
 * Callers then pick a part path in P and read its relationships, content type or bytes, or replace
 * it. ReadPartBytes resolves a name by trimming one leading slash and matching it against pxm's
 * entry list. While a read runs, it sets pxo as a buffer so the Xq callback fills it, and an
 * IOException raised there is kept in bms and rethrown afterwards. Outside a read, the other
 * callbacks forward events to pxq when it is set.
 */
namespace ipw240p {
    using System;
    using System.Text;
    using System.IO;
    using System.Threading.Tasks;

    internal sealed partial class hnJ : Vx, hrJ, hsx, hMd {
        /// <summary>
        /// Returns the relationship list n, as last filled by I, Q or v.
        /// </summary>
        public hyB g() {
            return n;
        }

        /// <summary>
        /// Stores the part data used by p(); a null argument is replaced with hZ.bme, so s is not
        /// left null by this setter.
        /// </summary>
        public void w(byte[] data) {
            this.s = data;
            if (this.s == null) this.s = hZ.bme;
        }

        /// <summary>
        /// Flag read by ReadRelationships: when true, relationships whose B() is false get
        /// NormalizePartName applied; B() resets it to true.
        /// </summary>
        public bool A() {
            return pxr;
        }

        public void t(bool value) {
            pxr = value;
        }

        /// <summary>
        /// Content types are loaded before relationships because ReadRelationships looks up each
        /// target's content type in b, and properties come last because LoadProperties walks n.
        /// IOExceptions are wrapped in hua.
        /// </summary>
        public async Task I() {
            try {
                pxm = new hna(this, this);
                pxm.Su(h);
                await pxm.he();
                P = "";
                s = hZ.bme;
                await LoadContentTypes();
                n = await ReadRelationships("/_rels/.rels");
                await LoadProperties();
            } catch (IOException ex) {
                throw new hua(ex);
            }
        }

        /// <summary>
        /// A second call skips the pxm step because pxm is nulled here, but pxp.Ra still runs.
        /// </summary>
        public async Task M() {
            if (pxm != null) {
                await pxm.ho();
                pxm = null;
            }
            await pxp.Ra();
            P = "";
            s = hZ.bme;
        }

        /// <summary>
        /// Builds n depth-first from the root .rels: each relationship is added before those found
        /// in its own .rels file; for example a target "/word/document.xml" leads to
        /// "/word/_rels/document.xml.rels".
        /// </summary>
        public async Task Q() {
            try {
                n = new hyB();
                await CollectRelationships("/_rels/.rels", n);
            } catch (IOException ex) {
                throw new hua(ex);
            }
        }

        /// <summary>
        /// Reads the relationships of the part named in P into n, with an empty P meaning the
        /// package root.
        /// </summary>
        public async Task v() {
            if (P == null) P = "";
            // Only one leading separator is removed, so "/word/document.xml" becomes
            // "word/document.xml" and the path read is "word/_rels/document.xml.rels";
            // OpenPartStream trims a leading slash anyway, so either form finds the same entry.
            if (P.StartsWith("/", StringComparison.Ordinal) || P.StartsWith("\\", StringComparison.Ordinal)) {
                P = huu.qG(P, 1);
            }
            try {
                if (P.Length > 0) {
                    string directory = GetDirectory(P);
                    string fileName = GetFileName(P);
                    n = await ReadRelationships(directory + "/_rels/" + fileName + ".rels");
                } else {
                    n = await ReadRelationships("/_rels/.rels");
                }
            } catch (IOException ex) {
                throw new hua(ex);
            }
        }

        /// <summary>
        /// Resets pxp, then feeds it the stream of part P when P is non-empty; P must not be null
        /// here, since only v turns null into "".
        /// </summary>
        public async Task x() {
            await pxp.Ra();
            hap stream = null;
            try {
                if (P.Length > 0) {
                    stream = await OpenPartStream(P);
                    await pxp.Af(stream);
                }
            } finally {
                // Close errors are swallowed so they do not replace the outcome of the parse.
                if (stream != null) {
                    try {
                        stream.Cm();
                    } catch (IOException) {
                    }
                }
            }
        }

        /// <summary>
        /// Returns "" when no property matches, so a missing property and an empty value look the
        /// same to callers.
        /// </summary>
        public async Task<string> g(string relationshipType, string name) {
            hnd property = FindProperty(relationshipType, name);
            if (property == null) {
                return "";
            }
            return property.n();
        }

        /// <summary>
        /// P is passed as it stands, without the normalization U applies.
        /// </summary>
        public async Task<string> c() {
            return GetContentType(P);
        }

        /// <summary>
        /// w runs before the null check, so on a missing part s is reset to hZ.bme and then error
        /// 268 is thrown.
        /// </summary>
        public async Task U() {
            string partName = NormalizePartName(P);
            byte[] data = await ReadPartBytes(partName);
            w(data);
            if (data == null) {
                throw new hua(268, "Part \"" + P + "\" was not found or it's stored in interleaved format.");
            }
        }

        /// <summary>
        /// Only a leading slash is trimmed from P here, unlike U, and the entry must already exist
        /// in pxm's list. The data is written to a temp file, and the entry is pointed at that file
        /// before pxm.JH is called; pxm.l is set true here, whereas ReadPartBytes sets it false.
        /// </summary>
        public async Task p() {
            if (s == null || s.Length == 0) {
                throw new hua(269, "PartData is null or empty. Can't replace a part with no content.");
            }
            string partName = TrimLeadingSlash(P);
            hik entry = FindEntry(partName);
            if (entry == null) {
                throw new hua(268, "Part \"" + P + "\" was not found or it's stored in interleaved format.");
            }
            hyM tempFile = await WriteTempFile(s);
            entry.w(tempFile.p());
            pxm.l(true);
            await pxm.JH(partName);
        }

        /// <summary>
        /// Returns s() of the first relationship in n whose x() equals relationshipType, or "" when
        /// none does; relationshipType must not be null.
        /// </summary>
        public async Task<string> p(string relationshipType) {
            for (int i = 0; i < n.Count; i++) {
                hno relationship = (hno) n[i];
                if (relationshipType.Equals(relationship.x())) {
                    return relationship.s();
                }
            }
            return "";
        }

        /// <summary>
        /// Closes the package and restores every list and the normalization flag to their starting
        /// values.
        /// </summary>
        public async Task B() {
            await M();
            h = "";
            n = new hyB();
            pxn = new hyB();
            b = new hyB();
            pxr = true;
        }

        protected internal override async Task<string> q(hus setting) {
            // When setting.y() holds, the current flag is returned as "True" or "False"; otherwise
            // it is set from setting.A() and "" is returned.
            if (setting.l("normalizePartName")) {
                if (setting.y()) {
                    return A().ToString();
                }
                t(setting.A());
                return "";
            }
            // Read-only: setting.l() indexes into g(), and an out-of-range index fails in the list
            // lookup; a set request returns "" and changes nothing.
            if (setting.l("RelationshipIsExternal")) {
                int index = setting.l();
                if (setting.y()) {
                    return ((hno) g()[index]).B().ToString();
                }
                return "";
            }
            return await base.q(setting);
        }

        /// <summary>
        /// Example: "word\\.\\media/../document.xml" splits into word, ., media, .., document.xml;
        /// the stack ends as word, document.xml and the result is "/word/document.xml". An input
        /// with no segments yields "".
        /// </summary>
        private static string NormalizePartName(string path) {
            string[] parts = path.Split(new char[] { '\\', '/' });

            // process each part, ignore "" and "." and handle ".." to go back in path
            hyB hierarchy = new hyB();
            for (
                int i = 0;
                i < parts.Length;
                i++) {
                // Segments are trimmed, so " word " and "word" collapse to the same name.
                string part = parts[i].Trim();
                if (string.IsNullOrEmpty(part)) {
                    // ignore empty
                } else if (part.Equals(".")) {
                    // ignore
                } else if (part.Equals("..")) {
                    hierarchy.RemoveAt(hierarchy.Count - 1);
                } else {
                    hierarchy.Add(part);
                }
            }

            // rebuild again, now normalized
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < hierarchy.Count; i++) {
                result.Append('/').Append(hierarchy[i].ToString());
            }

            return result.ToString();
        }

        /// <summary>
        /// The file is flushed with H before it is returned, so its content is complete when p()
        /// points the entry at it; close errors in finally are ignored.
        /// </summary>
        private async Task<hyM> WriteTempFile(byte[] data) {
            haq output = null;
            try {
                hyM tempFile = hyM.D("zoxftemp", (string) null);
                output = new haq(tempFile.p());
                output.Cm(data);
                await output.H();
                return tempFile;
            } catch (IOException ex) {
                throw new hua(ex);
            } finally {
                if (output != null) {
                    try {
                        output.Cm();
                    } catch (IOException) {
                    }
                }
            }
        }

        /// <summary>
        /// The first property whose c() matches via huu.qm and whose k() equals name with
        /// case-sensitive string equality wins.
        /// </summary>
        private hnd FindProperty(string relationshipType, string name) {
            for (int i = 0; i < pxn.Count; i++) {
                hnd property = (hnd) pxn[i];
                if (huu.qm(relationshipType, property.c())
                    && property.k().Equals(name)) {
                    return property;
                }
            }
            return null;
        }

        /// <summary>
        /// Entries with l() false match the extension; only the first such match counts, because
        /// later ones are skipped once contentType is set. Entries with l() true match the whole
        /// part name, win outright and stop the loop. Example: for "/word/document.xml" the
        /// extension is "xml"; an l()-false entry with A() "xml" sets a type, and a later l()-true
        /// entry with A() "/word/document.xml" replaces it.
        /// </summary>
        private string GetContentType(string partName) {
            // try by extension, from file name's extension and/or extensions listed in content type file
            int dotIndex = partName.LastIndexOf('.');
            string extension = "";
            // A dot at index 0 gives no extension; for "/_rels/.rels" the dot is at 6, so the
            // extension is "rels".
            if (dotIndex > 0) {
                extension = huu.qG(partName, dotIndex + 1);
            }

            string contentType = "";
            for (int i = 0; i < b.Count; i++) {
                hiy part = (hiy) b[i];

                if (contentType.Length == 0 && !part.l()) {
                    // no default for a particular extension, just having overrides does not fulfill requirements for default
                    if (huu.qm(extension, part.A())) {
                        contentType = part.Q();
                    }
                    continue;
                }

                if (part.l()) {
                    if (huu.qm(partName, part.A())) {
                        contentType = part.Q();
                        break;
                    }
                }
            }
            return contentType;
        }

        /// <summary>
        /// Rebuilds pxn from scratch and depends on n already holding the root relationships.
        /// </summary>
        private async Task LoadProperties() {
            pxn = new hyB();
            for (int i = 0; i < n.Count; i++) {
                hno relationship = (hno) n[i];
                if (IsPropertiesRelationship(relationship)) {
                    await LoadPropertiesPart(relationship);
                }
            }
        }

        /// <summary>
        /// Matches the core, extended and custom properties relationship types by exact string
        /// equality.
        /// </summary>
        private bool IsPropertiesRelationship(hno relationship) {
            return
                relationship.x()
                .Equals("http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties")
                || relationship.x()
                .Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties")
                || relationship.x().Equals(
                    "http://schemas.openxmlformats.org/officeDocument/2006/relationships/custom-properties");
        }

        /// <summary>
        /// A missing part adds nothing; otherwise each sibling node, reached through O() from the
        /// first child, becomes one hnd.
        /// </summary>
        private async Task LoadPropertiesPart(hno relationship) {
            hap stream = await OpenPartStream(relationship.s());
            if (stream == null) {
                return;
            }
            try {
                hCk parser = new hCk(null, new object());
                parser.oA(true);
                await parser.Af(stream);
                var node = parser.R.Q();
                while (node != null) {
                    pxn.Add(new hnd(node));
                    node = node.O();
                }
            } finally {
                try {
                    stream.Cm();
                } catch (IOException) {
                }
            }
        }

        private async Task CollectRelationships(string relationshipsPath, hyB target) {
            hyB relationships = await ReadRelationships(relationshipsPath);
            for (int i = 0; i < relationships.Count; i++) {
                hno relationship = (hno) relationships[i];
                target.Add(relationship);
                string directory = GetDirectory(relationship.s());
                string fileName = GetFileName(relationship.s());
                await CollectRelationships(directory + "/_rels/" + fileName + ".rels", target);
            }
        }

        /// <summary>
        /// Returns an empty list when the .rels part does not exist.
        /// </summary>
        private async Task<hyB> ReadRelationships(string relationshipsPath) {
            hyB result = new hyB();
            hap stream = await OpenPartStream(relationshipsPath);
            if (stream == null) {
                return result;
            }
            try {
                hCk parser = new hCk(null, new object());
                parser.oA(true);
                await parser.Af(stream);
                parser.oS("/Relationships");
                // The base directory is the text before "_rels" with a leading slash ensured:
                // "word/_rels/document.xml.rels" gives "word/", which becomes "/word/".
                int relsIndex = relationshipsPath.IndexOf("_rels", StringComparison.Ordinal);
                string baseDirectory = huu.E(relationshipsPath, 0, relsIndex);
                if (!baseDirectory.StartsWith("/", StringComparison.Ordinal)) baseDirectory = "/" + baseDirectory;
                var node = parser.ogu.Q();
                while (node != null) {
                    hno relationship = new hno(node, baseDirectory);
                    if (A() && !relationship.B()) {
                        relationship.x(NormalizePartName(relationship.s()));
                    }
                    // GetContentType reads b, so LoadContentTypes must have run first.
                    relationship.s(GetContentType(relationship.s()));
                    result.Add(relationship);
                    node = node.O();
                }
                return result;
            } finally {
                stream.Cm();
            }
        }

        /// <summary>
        /// If [Content_Types].xml is absent, b stays empty and every GetContentType call returns
        /// "".
        /// </summary>
        private async Task LoadContentTypes() {
            b = new hyB();
            hap stream = await OpenPartStream("/[Content_Types].xml");
            if (stream == null) {
                return;
            }
            try {
                hCk parser = new hCk(null, new object());
                parser.oA(true);
                await parser.Af(stream);
                var node = parser.R.Q();
                while (node != null) {
                    b.Add(new hiy(node));
                    node = node.O();
                }
            } finally {
                try {
                    stream.Cm();
                } catch (IOException) {
                }
            }
        }

        /// <summary>
        /// bms is cleared first so an error from an earlier read is not rethrown here. An unknown
        /// name returns null without touching pxm.
        /// </summary>
        private async Task<byte[]> ReadPartBytes(string partName) {
            bms = null;
            string entryName = ResolvePartName(partName);
            if (entryName == null) {
                return null;
            }
            pxm.j(true);
            pxm.l(false);
            // pxo is set before pxm.Sd so the Xq callback writes the entry's bytes into it; the
            // bytes are taken before finally closes it.
            pxo = new hah();
            try {
                await pxm.Sd(entryName);
                return pxo.Wz();
            } finally {
                try {
                    pxo.Cm();
                } catch (IOException) {
                }
                // Nulling pxo sends later Xq calls to pxq again; a recorded bms is thrown from
                // finally and replaces the return value.
                pxo = null;
                if (bms != null) throw bms;
            }
        }

        /// <summary>
        /// Returns null for an absent part, which callers treat as "nothing to read".
        /// </summary>
        private async Task<hap> OpenPartStream(string partName) {
            byte[] data = await ReadPartBytes(partName);
            if (data != null) {
                return new haJ(data);
            }
            return null;
        }

        /// <summary>
        /// Only one leading slash is removed; no other normalization is done before the lookup.
        /// </summary>
        private string ResolvePartName(string partName) {
            string entryName = TrimLeadingSlash(partName);
            if (HasEntry(entryName)) {
                return entryName;
            } else {
                return null;
            }
        }

        private string TrimLeadingSlash(string partName) {
            string result = partName;
            if (result.StartsWith("/", StringComparison.Ordinal)) {
                result = huu.qG(result, 1);
            }
            return result;
        }

        /// <summary>
        /// Linear, case-sensitive search over the entry list from pxm.hY(); the first equal name
        /// wins.
        /// </summary>
        private hik FindEntry(string entryName) {
            hyB entries = pxm.hY();
            for (int i = 0; i < entries.Count; i++) {
                hik entry = (hik) entries[i];
                if (entryName.Equals(entry.Wh())) {
                    return entry;
                }
            }
            return null;
        }

        private bool HasEntry(string entryName) {
            return this.FindEntry(entryName) != null;
        }

        /// <summary>
        /// When there is no '/' or it is the first character, "" is returned, so a root-level part
        /// resolves to "/_rels/...".
        /// </summary>
        private string GetDirectory(string path) {
            // Example: "/word/document.xml" has its last slash at 5 and gives "/word".
            int slashIndex = path.LastIndexOf('/');
            if (slashIndex > 0) {
                return huu.E(path, 0, slashIndex);
            } else return "";
        }

        /// <summary>
        /// Example: "/word/document.xml" gives "document.xml"; a path with no slash is returned
        /// whole.
        /// </summary>
        private string GetFileName(string path) {
            int slashIndex = path.LastIndexOf('/');
            if (slashIndex >= 0) {
                return huu.E(path, slashIndex + 1, path.Length);
            } else return path;
        }

        public void hd(int code, string[] values) {
        }

        /// <summary>
        /// The callbacks from here on forward to pxq only when it is set; otherwise the event is
        /// dropped.
        /// </summary>
        public void hq(int code, bool[] values) {
            if (pxq != null) {
                pxq.R(code, values);
            }
        }

        public void Sh(int percent) {
            if (pxq != null) {
                pxq.l(percent);
            }
        }

        /// <summary>
        /// The file name is appended to the description; index and ignore are not forwarded.
        /// </summary>
        public void TW(string description, int errorCode, int index, string fileName, bool[] ignore) {
            if (pxq != null) {
                pxq.H(errorCode, description + " File: " + fileName);
            }
        }

        public void hV(string[] names, bool[] values) {
            if (pxq != null) {
                pxq.l(names, values);
            }
        }

        /// <summary>
        /// During ReadPartBytes, chunks go into the pxo buffer, and an IOException is stored in
        /// bms, with later ones overwriting it, so it surfaces after pxm.Sd returns. Outside a
        /// read, data is forwarded to pxq.
        /// </summary>
        public void Xq(byte[] data, string fileName, long bytesTransferred, int percentDone) {
            if (pxo != null) {
                try {
                    pxo.Cm(data);
                } catch (IOException ex) {
                    bms = new hua(ex);
                }
            } else if (pxq != null) {
                pxq.b(data, fileName, bytesTransferred, percentDone);
            }
        }

        /// <summary>
        /// Error notifications go to pxq unchanged when it is set.
        /// </summary>
        public override void T(int errorCode, string description) {
            if (pxq != null) {
                pxq.H(errorCode, description);
            }
        }

        public void LT(string value) {
            if (pxq != null) {
                pxq.R(value);
            }
        }

        public void LL(string value) {
            if (pxq != null) {
                pxq.H(value);
            }
        }

        public void o(string first, string second, string third, bool flag) {
            if (pxq != null) {
                pxq.h(first, second, third, flag);
            }
        }

        public void LX(string value) {
            if (pxq != null) {
                pxq.d(value);
            }
        }

        public void TY(string value, string[] values) {
            if (pxq != null) {
                pxq.d(value, values);
            }
        }

        public void LJ(string value) {
            if (pxq != null) {
                pxq.s(value);
            }
        }

        public void Lf(string value) {
            if (pxq != null) {
                pxq.K(value);
            }
        }

        public void LC(string value) {
            if (pxq != null) {
                pxq.a(value);
            }
        }

        public void TK(string first, string second) {
            if (pxq != null) {
                TK(first, second);
            }
        }

        public void i(string first, string second, string third, bool flag) {
            if (pxq != null) {
                pxq.I(first, second, third, flag);
            }
        }

        public void TS(string first, string second) {
            if (pxq != null) {
                pxq.K(first, second);
            }
        }
    }
}
