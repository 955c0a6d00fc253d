/*
 * Reads, edits and sends Atom XML documents through base-class calls that take URLs or file names.
 * Incoming bytes go through Q, which strips the three-byte prefix v when present and hands the
 * text to LoadFeedText. LoadFeedText parses the text with dns, gathers the root's namespace
 * declarations into dnp, fills dnq from the feed element and fills x with one lO per entry child,
 * up to dnv entries. Edits through u change dnq, and i rebuilds the bytes in dnr only while dnq or
 * an item of x is flagged. o and n post either the file named by dnu or the serialized p, then
 * re-parse the reply with dnt.
 */
namespace zalveZo {
    using System;
    using System.IO;
    using System.Globalization;
    using System.Security.Cryptography;

    internal sealed partial class ll : uX
    {
        /// <summary>
        /// Q tests incoming data for the prefix v and skips it before decoding. BuildFeed writes a
        /// namespace whose prefix equals dno without a colon, and EnsureAtomNamespace treats that
        /// prefix as already taken.
        /// </summary>
        static ll()
        {
            v = new byte[] { 0XEF, 0XBB, 0XBF };
            dno = "xmlns";
        }

        /// <summary>
        /// Releases the parsers dns and dnt, then lets the base class finish disposal.
        /// </summary>
        public override void h(bool disposing) {
            if (dns != null) {
                dns.Dispose();
            }
            if (dns != null) {
                dnt.Dispose();
            }

            base.h(disposing);
        }


        /// <summary>
        /// Resets all load and build state: a new dnq, an x built from it, an empty p, dnr set to
        /// JJ.biy and an empty dnp. Both parsers are reinitialized and bound to the Atom namespace.
        /// V and Q call this before loading, so nothing from an earlier document survives a load.
        /// </summary>
        public override async System.Threading.Tasks.Task km() {
            dnq = new lp();
            x = new lh(dnq.X());
            p = new lO();
            dnr = zalveZo.JJ.biy;
            dnp.Clear();

            await dns.CE();
            dns.Yz(true);
            await dnt.CE();
            dnt.Yz(true);
            dns.X("http://www.w3.org/2005/Atom");
            dnt.X("http://www.w3.org/2005/Atom");
        }

        /// <summary>
        /// A CpJ thrown by BuildFeed does not propagate; bjj.w turns exc.X() into bytes, which are
        /// stored in dnr and returned in place of the document.
        /// </summary>
        public byte[] i() {
            if (IsModified()) {
                try {
                    BuildFeed();
                } catch (CpJ exc) {
                    dnr = bjj.w(exc.X());
                }
            }

            return dnr;
        }


        /// <summary>
        /// Stops at the first flagged item of x. With doq false and x empty it returns false.
        /// </summary>
        private bool IsModified() {
            if (dnq.doq) {
                return true;
            } else {
                for (int i = 0; i < x.Q(); i++) {
                    if (((lO)x.B(i)).v) {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Writes one flag to dnq.doq and to every item of x, so after a load or build IsModified
        /// reports false until something sets a flag again.
        /// </summary>
        private void SetModified(bool modified) {
            dnq.doq = modified;
            for (int i = 0; i < x.Q(); i++) {
                ((lO)x.B(i)).v = modified;
            }
        }

        public override void kW(string value) {
            P = value;
        }

        /// <summary>
        /// The MIME type of the Atom document.
        /// </summary>
        public override string SE() {
            return P;
        }

        /// <summary>
        /// ApplySlugHeader later starts its header set from the k stored here.
        /// </summary>
        public override void kr(string value) {
            k = CpX.n(value);
        }

        public override string Sm() {
            return k;
        }

        /// <summary>
        /// MaxEntries is handled here. When property.y() holds, dnv is returned as text; otherwise
        /// property.o() becomes the new limit and an empty string is returned. The entry loops
        /// treat a dnv of -1 as no limit. All other names go to the base class.
        /// </summary>
        protected internal override async System.Threading.Tasks.Task<string> Y(Chn property) {
            if (property.Uj("MaxEntries")) {
                if (property.y()) {
                    return dnv.ToString();
                }
                dnv = property.o();
                return "";
            }
            return await base.Y(property);
        }

        /// <summary>
        /// BuildFeed writes each registered pair on the feed start tag, and o and n hand a clone of
        /// the list to p.
        /// </summary>
        public async System.Threading.Tasks.Task e(string prefix, string namespaceUri) {
            dnp.Add(new CbJ(namespaceUri, prefix));
        }

        /// <summary>
        /// Sends with the JJ.biy body after setting the slug header and content type P, then awaits
        /// qv on the URL.
        /// </summary>
        public async System.Threading.Tasks.Task s(string pvtURL) {
            ApplySlugHeader();
            base.kW(P);
            hF(zalveZo.JJ.biy);

            await qv(pvtURL);
        }

        /// <summary>
        /// Starts from k and appends a Slug line when f is non-empty, e.g. f = "post1" adds "Slug:
        /// post1\r\n". The result replaces the base header value.
        /// </summary>
        private void ApplySlugHeader() {
            COY headers = new COY(k);
            if (f.Length > 0) {
                headers.Uj("Slug: " + f + "\r\n");
            }
            base.kr(headers.K());
        }

        public async System.Threading.Tasks.Task<string> T(string pvtPropName) {
            string suffix;
            if (dns.kma == null) dns.D(dnq.X());
            if (pvtPropName.StartsWith("/", StringComparison.Ordinal)) {
                if (!pvtPropName.StartsWith("/feed/", StringComparison.Ordinal) && !pvtPropName.StartsWith("/entry/", StringComparison.Ordinal)) {
                    throw new CpJ(501, "Invalid property name");
                }
            }
            suffix = "";

            if ((pvtPropName.IndexOf("@", StringComparison.Ordinal)) > 0) {
                int i = pvtPropName.IndexOf("@", StringComparison.Ordinal);
                if (CpX.Z(pvtPropName, i - 1, i) == "[") {
                    if (pvtPropName.IndexOf("@", i + 1, StringComparison.Ordinal) > i) {
                        i = pvtPropName.IndexOf("@", i + 1, StringComparison.Ordinal);
                        suffix = CpX.sp(pvtPropName, i + 1);
                        pvtPropName = CpX.Z(pvtPropName, 0, i);
                    }
                } else {
                    suffix = CpX.sp(pvtPropName, i + 1);
                    pvtPropName = CpX.Z(pvtPropName, 0, i);
                }
            }

            try {
                // Any failure to move to the path is reported as CpJ 501, the same error as a bad
                // prefix or a missing attribute.
                dns.pV(pvtPropName);
            } catch (Exception) {
                throw new CpJ(501, "Invalid property name");
            }

            string value = "";
            if (suffix.Length > 0) {
                Cdr addr = FindAttribute(dns.I, suffix);
                if (addr == null) {
                    throw new CpJ(501, "Invalid property name");
                }

                value = addr.Q();
                addr = null;
            } else
                value = dns.Jb();
            // Moving back to "/" leaves dns at the root for the next lookup.
            dns.pV("/");

            return value;
        }

        /// <summary>
        /// Returns the first element whose V() equals the name under an ordinal, case-sensitive
        /// comparison, or null when none matches.
        /// </summary>
        private Cdr FindAttribute(Cpm pvtElements, string pvtName) {
            for (int i = 0; i < pvtElements.Count; i++) {
                if (((Cdr)pvtElements[i]).V().Equals(pvtName)) return (Cdr)pvtElements[i];
            }
            return null;
        }

        /// <summary>
        /// Fetches like H, but only parses the reply when a response header named content-type,
        /// compared through CpX.sG, has the value application/atom+xml. For any other type dnr
        /// keeps the raw bytes, unparsed.
        /// </summary>
        public async System.Threading.Tasks.Task K(string pvtURL) {
            ApplySlugHeader();
            base.kW(P);

            await qf(pvtURL);
            dnr = JA();
            for (int n = 0; n < fki.Count; n++) {
                mm header = (mm)fki[n];
                if (header != null && CpX.sG(header.H(), "content-type")) {
                    if (CpX.sG(header.R(), "application/atom+xml")) {
                        Q(JA());
                    }
                }
            }
        }

        /// <summary>
        /// An explicit P wins. Otherwise, when Cpp(dnu).e() holds, the text after the last dot in
        /// dnu, lowercased, picks the type. For example, "pic.PNG" gives "png" and image/png, and a
        /// name with no dot is compared whole. An extension not in the list leaves the base value
        /// unchanged. With no dnu the Atom type is used.
        /// </summary>
        private void ApplyContentType() {
            if (P.Length > 0) {
                base.kW(P);
            } else if (dnu.Length > 0 && new Cpp(dnu).e()) {
                string ext = CpX.sp(dnu, dnu.LastIndexOf('.') + 1).ToLower(CultureInfo.InvariantCulture);
                if (ext.Equals("htm"))
                    base.kW("text/html");
                else if (ext.Equals("txt"))
                    base.kW("text/plain");
                else if (ext.Equals("jpg"))
                    base.kW("image/jpg");
                else if (ext.Equals("gif"))
                    base.kW("image/gif");
                else if (ext.Equals("bmp"))
                    base.kW("image/bmp");
                else if (ext.Equals("png"))
                    base.kW("image/png");
                else if (ext.Equals("exe"))
                    base.kW("application/stream");
            } else if (dnu.Length > 0) {
                base.kW(P);
            } else {
                base.kW("application/atom+xml");
            }
        }

        /// <summary>
        /// Posts either the file in dnu or the serialized p through qd. The file branch requires
        /// Cpp(dnu).e(), passes the name to the rl view of this object for the call, and clears it
        /// afterwards. The XML branch declares the Atom namespace if needed, gives p a clone of
        /// dnp, serializes p as the body, then parses the reply with dnt and rebuilds p and x from
        /// its root, so x ends with one item. Both branches store JA() in dnr.
        /// </summary>
        public async System.Threading.Tasks.Task o(string pvtFilename) {
            ApplySlugHeader();
            ApplyContentType();
            if (dnu.Length > 0) {
                if (!new Cpp(dnu).e()) throw new CpJ(303, "Cannot find file \"" + dnu + "\".");
                ((rl)this).i(dnu);
                hF(zalveZo.JJ.biy);
                await qd(pvtFilename);
                ((rl)this).i("");
            } else {
                EnsureAtomNamespace();
                p.F((Cpm)dnp.Clone());
                Cpb cp = new Cpb();
                p.R(cp);
                hF(cp.X());
                await qd(pvtFilename);
                await dnt.YF(bjj.D(JA()));
                p = new lO(dnt.kma, dnt.kma.J(), -1, dnt.Cz());
                x.Clear();
                x.Add(new lO(dnt.kma, dnt.kma.J(), -1, dnt.Cz()));
                cp = null;
            }
            dnr = JA();
        }

        /// <summary>
        /// Follows the same steps as o, but through qU.
        /// </summary>
        public async System.Threading.Tasks.Task n(string pvtURL) {
            ApplySlugHeader();
            ApplyContentType();
            if (dnu.Length > 0) {
                if (!new Cpp(dnu).e()) throw new CpJ(303, "Cannot find file \"" + dnu + "\".");
                ((rl)this).i(dnu);
                hF(zalveZo.JJ.biy);
                await qU(pvtURL);
                ((rl)this).i("");
            } else {
                EnsureAtomNamespace();
                p.F((Cpm)dnp.Clone());
                Cpb cp = new Cpb();
                p.R(cp);
                hF(cp.X());
                await qU(pvtURL);
                await dnt.YF(bjj.D(JA()));
                p = new lO(dnt.kma, dnt.kma.J(), -1, dnt.Cz());
                x.Clear();
                x.Add(new lO(dnt.kma, dnt.kma.J(), -1, dnt.Cz()));
                cp = null;
            }
            dnr = JA();
        }

        /// <summary>
        /// A leading slash is accepted only with /feed/, which is stripped, so "/feed/title" and
        /// "title" both reach dnq.R as "title". Paths under /entry/ are rejected here, although T
        /// accepts them.
        /// </summary>
        public async System.Threading.Tasks.Task u(string pvtPropName, string pvtValue) {
            if (pvtPropName.StartsWith("/", StringComparison.Ordinal)) {
                if (!pvtPropName.StartsWith("/feed/", StringComparison.Ordinal)) {
                    throw new CpJ(501, "Invalid property name");
                }
                pvtPropName = CpX.sp(pvtPropName, "/feed/".Length);
            }
            dnq.R(pvtPropName, pvtValue);
        }

        /// <summary>
        /// BuildFeed runs first and clears every flag, so i() returns the fresh dnr without
        /// rebuilding. An IOException becomes CpJ 304 naming the file; any CpJ from BuildFeed is
        /// outside the try and passes through.
        /// </summary>
        public async System.Threading.Tasks.Task c(string pvtFilename) {
            BuildFeed();
            try {
                COS output = (COS)(Stream)new COJ(new COg(pvtFilename));
                byte[] content = i();
                await output.qm(content, 0, content.Length);
                output.St();
                output = null;
                content = null;
            } catch (IOException) {
                throw new CpJ(304, "Can't write to file \"" + pvtFilename + "\".");
            }
        }

        /// <summary>
        /// Loads from a string and requires a feed root, since the move to /feed is not guarded.
        /// position counts every child, not only entries, so each lO gets its index among all
        /// siblings. With dnv = 2 and children title, entry, entry, entry, x gets the entries at
        /// positions 1 and 2, and the third is skipped.
        /// </summary>
        public async System.Threading.Tasks.Task V(string pvtText) {
            await km();
            SetModified(false);
            await dns.Yl(pvtText);
            dns.pV("/");
            dnp = dns.Ct();
            dns.pV("/feed");
            dnq.o(dns.kma);
            x = new lh(dns.kma);
            CbC child = dns.kma.e();
            int position = 0;
            while (child != null) {
                bool isEntry = CpX.sG("entry", child.a());
                if (isEntry && (dnv == -1 || x.Q() < dnv)) {
                    x.e(new lO(child, dns.kma, position, ""));
                }
                position++;
                child = child.n();
            }
            SetModified(false);
        }

        /// <summary>
        /// Retrieves the specified feed.
        /// </summary>
        /// <param name="pvtURL">Full URL of the feed to retrieve (including the scheme).</param>
        public async System.Threading.Tasks.Task H(string pvtURL) {
            ApplySlugHeader();
            base.kW(P);

            await qf(pvtURL);
            dnr = JA();
            if (dnr != null && dnr.Length != 0) {
                Q(dnr);
            }
        }

        /// <summary>
        /// Runs km through COd.u before storing data, because km resets dnr. When data starts with
        /// the bytes in v, bjj.u decodes from offset v.Length; otherwise bjj.D decodes the whole
        /// array.
        /// </summary>
        protected internal void Q(byte[] data) {
            COd.u(km());
            dnr = data;
            if (Cpb.fb(data, v)) {
                LoadFeedText(bjj.u(data, v.Length, data.Length - v.Length));
            } else {
                LoadFeedText(bjj.D(data));
            }
        }

        /// <summary>
        /// Accepts a lone entry or a feed. For an entry root, x wraps the entry itself as one item
        /// at position 0, and dnq stays as km left it. Otherwise a missing feed element raises CpJ,
        /// and entries are collected as in V with the same dnv limit and sibling positions.
        /// </summary>
        private void LoadFeedText(string text) {
            SetModified(false);
            dns.Yn(text);
            dns.pV("/");
            dnp = dns.Ct();
            if (dns.JX().Equals("entry")) {
                dns.pV("/entry");
                x = new lh(dns.kma);
                x.e(new lO(dns.kma, dns.kma, 0, ""));
            } else {
                try {
                    dns.pV("/feed");
                } catch (Exception) {
                    throw new CpJ("Invalid feed: feed element not found.");
                }
                dnq.o(dns.kma);
                x = new lh(dns.kma);
                int position = 0;
                for (CbC child = dns.kma.e(); child != null; child = child.n()) {
                    if (CpX.sG("entry", child.a()) && (dnv == -1 || x.Q() < dnv)) {
                        x.e(new lO(child, dns.kma, position, ""));
                    }
                    position++;
                }
            }
            SetModified(false);
        }

        /// <summary>
        /// Adds the Atom URI under dno only when no declaration already uses that URI or the dno
        /// prefix. If another URI is bound to dno, it stays and the Atom URI is not added.
        /// </summary>
        private void EnsureAtomNamespace() {
            for (int i = 0; i < dnp.Count; i++) {
                CbJ ns = (CbJ)dnp[i];
                if ("http://www.w3.org/2005/Atom".Equals(ns.o()) || dno.Equals(ns.p())) {
                    return;
                }
            }
            dnp.Add(new CbJ("http://www.w3.org/2005/Atom", dno));
        }

        /// <summary>
        /// Writes an XML declaration, a feed start tag with one xmlns attribute per item of dnp,
        /// the output of dnq.CP, and the closing tag. A prefix equal to dno gives a plain default
        /// declaration; prefix "dc" with URI u gives xmlns:dc="u". The bytes replace dnr and all
        /// flags are cleared.
        /// </summary>
        private void BuildFeed() {
            Cpb buffer = new Cpb();
            buffer.e("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<feed");
            EnsureAtomNamespace();
            for (int i = 0; i < dnp.Count; i++) {
                CbJ ns = (CbJ)dnp[i];
                buffer.X(" xmlns");
                if (!ns.p().Equals(dno)) {
                    buffer.X(":");
                    buffer.X(ns.p());
                }
                buffer.X("=\"");
                buffer.X(ns.o());
                buffer.X("\"");
            }
            buffer.X(">");
            dnq.CP(buffer);
            buffer.X("\r\n</feed>");
            dnr = buffer.X();
            SetModified(false);
        }

        /// <summary>
        /// This override and those below forward callbacks to S and do nothing when S is null.
        /// </summary>
        public override async System.Threading.Tasks.Task A(int index, string value) {
            if (S != null) S.x(index, value);
        }

        public override void L(string name, int depth, string ns, string extra) {
            if (S != null) {
                S.x(name, depth, ns);
            }
        }

        /// <summary>
        /// The base handler runs before S receives the value.
        /// </summary>
        public override async System.Threading.Tasks.Task j(int index, string value) {
            await base.j(index, value);
            if (S != null) {
                S.q(index, value);
            }
        }

        public override void kO(int index) {
            if (S != null) {
                S.b(index);
            }
        }

        /// <summary>
        /// S also receives gfc[index].e(position), computed from the same index and position.
        /// </summary>
        public override void A(int index, long position, byte[] data) {
            if (S != null) {
                S.v(index, position, gfc[index].e(position), data);
            }
        }

        public override void kb(int index) {
            if (S != null) {
                S.q(index);
            }
        }

        public override void m(int index, string value) {
            if (S != null) {
                S.P(index, value);
            }
        }

        public override void O(string name, string value) {
            if (S != null) {
                S.y(name, value);
            }
        }

        public override void b(string name, bool[] flags) {
            if (S != null) {
                S.N(name, flags);
            }
        }

        public override void I(string name, string type, string prefix, string value, string ns, bool specified) {
            if (S != null) {
                S.x(name, type, prefix, value, ns, specified);
            }
        }

        public override void G(string name, int length, string value) {
            if (S != null) {
                S.b(name, length, value);
            }
        }

        public override void N(int index, string name, string value) {
            if (S != null) {
                S.q(index, name, value);
            }
        }
    }
}
