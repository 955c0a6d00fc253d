/*
 * Turns a WebDAV client base class into a contact client. It holds one contact's fields and
 * forwards the base class's events to an owning Jwx object. Contacts go out as vCard text, built
 * from the fields or taken from cached raw text. Contacts come back by converting vCard text to
 * XML and reading it with Jaw, and each parsed contact is reported through I. REPORT queries,
 * address-book discovery (pr) and MKCOL/PROPPATCH-style requests build their XML bodies with the
 * static tag writers at the end. Every field setter empties rawData, so the next upload or export
 * rebuilds the card from the fields.
 */
namespace ipw240p {
    using System;
    internal sealed class JGp : JaJ {
        /// <summary>
        /// owner is stored only when it is a Jwx. Otherwise it stays null and every event forward
        /// below does nothing. A dqJ thrown by YL during the initial reset is caught and dropped,
        /// so construction still completes.
        /// </summary>
        public JGp(object owner, object context) : base(owner, context) {
            if (owner is Jwx) this.owner = (Jwx)owner;
            try {
                YL();
            } catch (dqJ) {
            }
        }
        /// <summary>
        /// Raises the per-contact event. ParseVCard calls it after each parsed card, and
        /// ParseQueryResponse calls it for query entries that carried no address data.
        /// </summary>
        public void I(string url, string responseStatus, string etag, string data) {
            if (owner != null) owner.FireContactDetails(url, responseStatus, etag, data);
        }
        public override void WX(int code, string description) {
            if (owner != null) owner.FireError(code, description);
        }
        public override void LY(int direction, long bytesTransferred, byte[] text) {
            // The owner gets an extra value from yvl[direction].D(bytesTransferred) before the
            // base handler runs. ParseVCard also calls this with direction 0 and zero bytes to
            // expose the converted XML when DebugTrace is on.
            if (owner != null) owner.FireTransfer(direction, bytesTransferred, yvl[direction].D(bytesTransferred), text);
            base.LY(direction, bytesTransferred, text);
        }
        public override void JX(string connectionEvent, int statusCode, string description, string extra) {
            if (owner != null) owner.FireConnectionStatus(connectionEvent, statusCode, description);
        }
        public override void WJ(int statusCode, string description) {
            if (owner != null) owner.FireConnected(statusCode, description);
        }
        public override void WC(string field, string value) {
            // Header events reach the owner only while abgo is null; SetCookie below uses the same
            // condition.
            if (owner != null && this.abgo == null) owner.FireHeader(field, value);
        }
        public override void WL(string location, bool[] accept) {
            if (owner != null) owner.FireRedirect(location, accept);
        }
        public override void LK(string httpVersion, int statusCode, string description) {
            if (owner != null) owner.FireStatus(httpVersion, statusCode, description);
        }
        public override void KW(int direction) {
            if (owner != null) owner.FireStartTransfer(direction);
        }
        public override void Km(int direction) {
            if (owner != null) owner.FireEndTransfer(direction);
        }
        public override void TX(string name, string value, string expiration, string domain, string path, bool secure) {
            if (owner != null && this.abgo == null) owner.FireSetCookie(name, value, expiration, domain, path, secure);
        }
        public override void Wf(int statusCode, string description) {
            // The base handler runs first, so the owner's Disconnected event fires after the base
            // class has processed the disconnect.
            base.Wf(statusCode, description);
            if (owner != null) {
                owner.FireDisconnected(statusCode, description);
            }
        }
        public override void LP(int logLevel, string message, string logType) {
            if (owner != null) {
                owner.FireLog(logLevel, message, logType);
            }
        }
        public JGh y() {
            return this.filter;
        }
        public void M(JGh value) {
            this.filter = value;
        }
        public dqi l() {
            return this.customProperties;
        }
        public dqi O() {
            return this.addressbooks;
        }
        public JeZ p() {
            return this.anniversary;
        }
        /// <summary>
        /// This setter and the other contact setters below empty rawData, so a cached card can't be
        /// re-sent after a field changes.
        /// </summary>
        public void p(JeZ value) {
            this.rawData = "";
            this.anniversary = value;
        }
        public JeZ D() {
            return this.birthday;
        }
        public void l(JeZ value) {
            this.rawData = "";
            this.birthday = value;
        }
        public string j() {
            return this.etag;
        }
        public void H(string value) {
            // The ETag setter leaves rawData alone because WriteProperties never writes the ETag
            // into the card.
            this.etag = value;
        }
        public string w() {
            return this.formattedName;
        }
        public void v(string value) {
            this.rawData = "";
            this.formattedName = value;
        }
        public string t() {
            return this.gender;
        }
        public void r(string value) {
            this.rawData = "";
            this.gender = value;
        }
        public string r() {
            return this.kind;
        }
        public void c(string value) {
            this.rawData = "";
            this.kind = value;
        }
        public string v() {
            return this.structuredName;
        }
        public void w(string value) {
            this.rawData = "";
            this.structuredName = value;
        }
        public string n() {
            return this.nickname;
        }
        public void s(string value) {
            this.rawData = "";
            this.nickname = value;
        }
        public string A() {
            return this.note;
        }
        public void j(string value) {
            this.rawData = "";
            this.note = value;
        }
        public string s() {
            return this.organization;
        }
        public void g(string value) {
            this.rawData = "";
            this.organization = value;
        }
        public string H() {
            return this.role;
        }
        public void t(string value) {
            this.rawData = ""; this.role = value;
        }
        public string k() {
            return this.title;
        }
        public void Q(string value) {
            this.rawData = "";
            this.title = value;
        }
        public string I() {
            return this.uid;
        }
        public void pM(string value) {
            this.rawData = ""; this.uid = value;
        }
        public string Z() {
            return this.version;
        }
        public void pp(string value) {
            this.rawData = ""; this.version = value;
        }
        public dqi yf() {
            // The list getters return the live lists. Items added through them do not touch
            // rawData.
            return this.addresses;
        }
        public dqi yy() {
            return this.emails;
        }
        public dqi yl() {
            return this.languages;
        }
        public dqi yO() {
            return this.phoneNumbers;
        }
        public JeZ ye() {
            return this.photo;
        }
        public void pl(JeZ value) {
            this.rawData = ""; this.photo = value;
        }
        public void l(string name, string value) {
            // The list is created on demand if it is null. Each call appends, so adding the same
            // name twice produces two entries, and both are written by WriteProperties.
            this.rawData = ""; if (this.customProperties == null) this.customProperties = new dqi(); this.customProperties.Add(new JeZ(name, value));
        }
        public void A(string url, string data) {
            base.v(url, data);
        }
        public void l(string url, string displayName, string description) {
            this.ResetResponse();
            // The MKCOL body is built by BuildMkcolRequest from the given display name and
            // description; empty values are left out of the XML.
            this.A(url, "MKCOL", this.BuildMkcolRequest(displayName, description));
        }
        public void pH(string url) {
            this.ResetResponse();
            this.pX();
            this.AB("text/vcard");
            base.r(this.pH().v());
            // The cached raw text is sent only when IsRawDataCurrent confirms the custom
            // properties still match the snapshot taken when the text was stored. Otherwise a
            // fresh card is serialized from the fields and encoded to bytes for the body.
            if (this.IsRawDataCurrent()) this.Ap(dqp.Ct(this.rawData)); else this.Ap(dqp.Ct(this.BuildVCard()));
            base.KS(url);
            base.Po(5);
            // Runs after the request, so the ETag header from this response replaces the one
            // cleared by ResetResponse; no ETag header leaves it empty.
            this.UpdateETag();
        }
        public void pv(string url) {
            this.DJ(url);
        }
        public void pf(string url) {
            // Same request as pv, but this variant also refreshes the stored ETag from the
            // response headers.
            this.DJ(url); this.UpdateETag();
        }
        public string yX() {
            // With valid cached text the text is returned as-is, after an ordinal check for the
            // BEGIN:VCARD marker. Without it, a card is built and kept in vcardData but not cached
            // as rawData.
            if (this.IsRawDataCurrent()) {
                string marker = "BEGIN:VCARD";
                int markerIndex = this.rawData.IndexOf(marker, System.StringComparison.Ordinal);
                if (markerIndex == -1) throw new dqJ(704, "Unable to export this item. Missing BEGIN:VCARD.");
                // Re-storing the same text refreshes the custom-property snapshot, so later calls
                // still treat the cache as current.
                this.StoreRawData(this.rawData);
                return this.rawData;
            } else {
                this.vcardData = this.BuildVCard();
                return this.vcardData;
            }
        }
        public void pN(string url) {
            this.ResetContact();
            this.pX();
            base.KS(url);
            // The OPTIONS value is set only for the duration of Af(1). The finally block resets it
            // to empty even if Af throws, so later requests do not inherit it.
            this.oU("OPTIONS");
            base.r(this.pH().v());
            try {
                this.Af(1);
            } finally {
                this.oU("");
            }
        }
        public void pX(string url) {
            this.ResetContact();
            // The caller's depth is saved and restored in finally, so the forced depth of 2
            // applies only to this REPORT.
            int savedDepth = this.M();
            try {
                this.D(2);
                this.A(url, "REPORT", this.BuildQueryRequest());
            } finally {
                this.D(savedDepth);
            }
            // Parsing happens after the depth is restored. A parse failure therefore cannot leave
            // the depth changed.
            this.ParseQueryResponse(url);
        }
        public void pu(string url) {
            this.ResetContact();
            this.Dg(url);
            // The downloaded body is decoded to a string and kept in vcardData before parsing.
            // ParseVCard then caches that exact text as rawData.
            this.vcardData = dqp.Cr(this.bz());
            this.ParseVCard(this.vcardData);
        }
        public void pe(string data) {
            this.ResetContact();
            // Parses caller-supplied vCard text without any request. The text is stored first
            // because ParseVCard caches vcardData.
            this.vcardData = data; this.ParseVCard(data);
        }
        public void pr(string url) {
            // Discovery runs three requests in order: current-user-principal on url,
            // addressbook-home-set on the principal, then the address-book listing on the home
            // set. The caller's property list and depth are borrowed and restored in finally.
            dqi savedProperties = new dqi();
            dqi properties = this.g();
            Jfn reader = new Jfn();
            Jaw parser = new Jaw(owner, new object());
            parser.Mc(true);
            int savedDepth = this.M();
            // A copy of the caller's property list is taken because the same list object is
            // cleared and refilled for each discovery step.
            for (int index = 0; index < properties.Count; index++) savedProperties.Add(properties[index]);
            try {
                properties.Clear();
                properties.Add(new Jxx("current-user-principal"));
                this.DL(url);
                parser.en(dqp.Cr(this.bz()));
                string principal = reader.M(parser, "/multistatus/response/propstat/prop/current-user-principal/href");
                properties.Clear();
                Jxx property = new Jxx("urn:ietf:params:xml:ns:carddav", "addressbook-home-set");
                properties.Add(property);
                this.DL(principal.IndexOf("://", System.StringComparison.Ordinal) >= 0 ? principal : ResolveUrl(url, principal));
                // The parser is cleared and reconfigured before each new body is loaded, so the
                // earlier response does not linger in its document.
                parser.Ck();
                parser.Mc(true);
                parser.en(dqp.Cr(this.bz()));
                string homeSet = reader.M(parser, "/multistatus/response/propstat/prop/addressbook-home-set/href");
                // The home set is stored in a field, so it can be read back or overridden through
                // the AddressbookHomeSet setting.
                this.addressbookHomeSet = homeSet.IndexOf("://", System.StringComparison.Ordinal) >= 0 ? homeSet : ResolveUrl(url, homeSet);
                properties.Clear();
                int responseCount;
                for (int index = 0; index < savedProperties.Count; index++) properties.Add(savedProperties[index]);
                this.D(2);
                // When the caller asked for no properties, five defaults are requested instead:
                // resourcetype, displayname, getctag, addressbook-description and
                // max-resource-size.
                if (properties.Count == 0) {
                    property = new Jxx("", "resourcetype");
                    properties.Add(property);
                    property = new Jxx("", "displayname");
                    properties.Add(property);
                    property = new Jxx("http://calendarserver.org/ns/", "getctag");
                    properties.Add(property);
                    property = new Jxx("urn:ietf:params:xml:ns:carddav", "addressbook-description");
                    properties.Add(property);
                    property = new Jxx("urn:ietf:params:xml:ns:carddav", "max-resource-size");
                    properties.Add(property);
                }
                this.DL(this.addressbookHomeSet);
                parser.Ck();
                parser.Mc(true);
                parser.en(dqp.Cr(this.bz()));
                // Earlier results are dropped only after the third response has arrived and been
                // loaded into the parser.
                this.addressbooks.Clear();
                // A body without a /multistatus root raises error 202 instead of returning an
                // empty list.
                if (!parser.MG("/multistatus")) throw new dqJ(202, "Invalid response received");
                parser.MS("/multistatus");
                responseCount = parser.ex();
                // The response index is 1-based because it is spliced into the parser path as
                // "[n]". Only responses whose resourcetype contains an addressbook element become
                // entries.
                for (int response = 1; response <= responseCount; ++response) {
                    if (parser.MG("/multistatus/response[" + response.ToString() + "]/propstat/prop/resourcetype/addressbook")) {
                        JeT addressbook = new JeT();
                        // The href is resolved the same way as in ParseQueryResponse: absolute
                        // paths get url's scheme and host, and anything else is kept verbatim.
                        addressbook.Wh("href", ResolveHref(url, reader.M(parser, "/multistatus/response[" + response.ToString() + "]/href")));
                        parser.MS("/multistatus/response[" + response.ToString() + "]/propstat/prop");
                        dqi children = parser.CA();
                        for (int child = 0; child < children.Count; child++) {
                            Jay element = (Jay)children[child];
                            // Children for which I() is positive are skipped. Every other prop
                            // child is recorded on the entry under k() with w() as its value.
                            if (element.I() > 0) {
                            } else {
                                addressbook.Wh(element.k(), element.w());
                            }
                        }
                        this.addressbooks.Add(addressbook);
                    }
                }
            } finally {
                // The caller's property list and depth are restored even when any of the three
                // requests or the parsing throws.
                properties.Clear();
                for (int index = 0; index < savedProperties.Count; index++) properties.Add(savedProperties[index]);
                this.D(savedDepth);
            }
        }
        public void Q(string name, string value) {
            H(name, value);
        }
        public override void YL() {
            // Resets the base state and then the contact. It also registers the three namespace
            // prefixes D, C and CS that Yf and CardDavPrefix fall back on. The filter and
            // address-book list are replaced with fresh instances, and language is set back to
            // empty.
            base.YL(); this.AK(true); base.KJ(60); this.addressbooks = new dqi(); this.ResetContact(); this.filter = new JGh(); this.p("D", "DAV:"); this.p("C", "urn:ietf:params:xml:ns:carddav"); this.p("CS", "http://calendarserver.org/ns/"); this.language = ""; this.ox(0L);
        }
        public void g(string url, int index) {
            this.ResetResponse();
            // Any index outside the current list raises error 202 before a request is made. An
            // empty list therefore rejects every index.
            if (index < 0 || index >= this.addressbooks.Count) {
                throw new dqJ(202, "Invalid Addressbook index");
            }
            JeT addressbook = (JeT)this.addressbooks[index];
            // base.j() is called before the properties are queued and again in finally after Da,
            // so the queued Jxx values don't carry over to later requests.
            base.j();
            try {
                // displayname is added only when dqp.KH returns false for the entry's g() value;
                // addressbook-description below follows the same pattern with M().
                if (!dqp.KH(addressbook.g())) {
                    Jxx displayName = new Jxx("displayname");
                    displayName.w(1);
                    displayName.r(addressbook.g());
                    this.n(displayName);
                }
                if (!dqp.KH(addressbook.M())) {
                    Jxx description = new Jxx("urn:ietf:params:xml:ns:carddav", "addressbook-description");
                    description.w(1);
                    description.r(addressbook.M());
                    this.n(description);
                }
                this.Da(url);
            } finally {
                base.j();
            }
        }
        public void pc(string url) {
            this.pH(url);
        }
        protected internal override string KX(doT setting) {
            // Each branch matches a setting name with GN. When setting.l() is true the stored
            // value is returned; otherwise setting.v() is stored and "" is returned. Settings that
            // feed the card body also empty rawData. AddressbookHomeSet, ServerVersion and
            // ServerProductId do not, because they are not serialized.
            if (setting.GN("AddressbookHomeSet")) {
                if (setting.l()) return this.addressbookHomeSet; else {
                    this.addressbookHomeSet = setting.v();
                    return "";
                }
            } else if (setting.GN("AddressLabels")) {
                if (setting.l()) return this.addressLabels; else {
                    this.addressLabels = setting.v(); this.rawData = "";
                    return "";
                }
            } else if (setting.GN("Agent")) {
                if (setting.l()) return this.agent; else {
                    this.agent = setting.v(); this.rawData = "";
                    return "";
                }
            } else if (setting.GN("Categories")) {
                if (setting.l()) return this.categories; else {
                    this.categories = setting.v(); this.rawData = "";
                    return "";
                }
            } else if (setting.GN("Classification")) {
                if (setting.l()) return this.classification; else {
                    this.classification = setting.v();
                    this.rawData = "";
                    return "";
                }
            } else if (setting.GN("ContactURL")) {
                if (setting.l()) return this.contactUrl; else {
                    this.contactUrl = setting.v(); this.rawData = "";
                    return "";
                }
            } else if (setting.GN("GeoLocation")) {
                if (setting.l()) return this.geoLocation; else {
                    this.geoLocation = setting.v(); this.rawData = "";
                    return "";
                }
            } else if (setting.GN("IMPPs")) {
                if (setting.l()) return this.impps; else {
                    this.impps = setting.v(); this.rawData = "";
                    return "";
                }
            } else if (setting.GN("Logo")) {
                if (setting.l()) return this.logo; else {
                    this.logo = setting.v(); this.rawData = "";
                    return "";
                }
            } else if (setting.GN("Mailer")) {
                if (setting.l()) return this.mailer; else {
                    this.mailer = setting.v(); this.rawData = "";
                    return "";
                }
            } else if (setting.GN("Member")) {
                if (setting.l()) return this.members; else {
                    this.members = setting.v(); this.rawData = "";
                    return "";
                }
            } else if (setting.GN("Related")) {
                if (setting.l()) return this.related; else {
                    this.related = setting.v(); this.rawData = "";
                    return "";
                }
            } else if (setting.GN("PublicKey")) {
                if (setting.l()) return this.publicKey; else {
                    this.publicKey = setting.v(); this.rawData = "";
                    return "";
                }
            } else if (setting.GN("RevisionTime")) {
                if (setting.l()) return this.revisionTime; else {
                    this.revisionTime = setting.v(); this.rawData = "";
                    return "";
                }
            } else if (setting.GN("SortString")) {
                if (setting.l()) return this.sortString; else {
                    this.sortString = setting.v(); this.rawData = "";
                    return "";
                }
            } else if (setting.GN("Sound")) {
                if (setting.l()) return this.sound; else {
                    this.sound = setting.v(); this.rawData = "";
                    return "";
                }
            } else if (setting.GN("Timezone")) {
                if (setting.l()) return this.timezone; else {
                    this.timezone = setting.v(); this.rawData = "";
                    return "";
                }
            } else if (setting.GN("XML")) {
                if (setting.l()) return this.xmlData; else {
                    this.xmlData = setting.v(); this.rawData = "";
                    return "";
                }
            } else if (setting.GN("FullRequest")) {
                // FullRequest is always read-only and ignores l(). It joins the decoded yph and
                // ypi.s() with no separator.
                return dqp.Cr(this.yph) + dqp.Cr(this.ypi.s());
            } else if (setting.GN("FullResponse")) {
                // FullResponse is the status line, CRLF, the eu() text, CRLF, then the decoded
                // response body.
                return this.bq() + "\r\n" + this.eu() + "\r\n" + dqp.Cr(this.bz());
            } else if (setting.GN("ServerVersion")) {
                if (setting.l()) return this.serverVersion; else {
                    this.serverVersion = setting.v();
                    return "";
                }
            } else if (setting.GN("ProductId")) {
                if (setting.l()) return this.productId; else {
                    this.productId = setting.v(); this.rawData = "";
                    return "";
                }
            } else if (setting.GN("ServerProductId")) {
                if (setting.l()) return this.serverProductId; else {
                    this.serverProductId = setting.v();
                    return "";
                }
            } else if (setting.GN("DebugTrace")) {
                // The DebugTrace flag u is reported as "True" or "False". ParseVCard checks it to
                // emit the converted XML through LY.
                if (setting.l()) return this.u ? "True" : "False"; else {
                    this.u = setting.c();
                    return "";
                }
            } else if (setting.GN("AuthScheme")) {
                if (setting.l()) return this.bS().ToString() ?? ""; else {
                    this.oo(setting.w());
                    return "";
                }
            } else if (setting.GN("StatusLine") && setting.l()) {
                return this.bq();
            } else if (setting.GN("Depth")) {
                // Depth maps to the same M()/D() pair that pr, pX and pH's REPORT handling save
                // and restore.
                if (setting.l()) return this.M().ToString() ?? ""; else {
                    this.D(setting.w());
                    return "";
                }
            } else return base.KX(setting);
        }
        private string BuildVCard() {
            // The card is written in three fixed steps, so BEGIN is first and END is last with
            // every property line between them.
            dor output = new dor();
            this.WriteHeader(output);
            this.WriteProperties(output);
            this.WriteFooter(output);
            return output.dX();
        }
        private void WriteHeader(dor output) {
            // Serializing a card also sets the text/vcard content type as a side effect, even when
            // the card is only being exported.
            base.AB("text/vcard");
            g(output, "BEGIN", "VCARD");
            g(output, "PRODID", this.productId);
            g(output, "VERSION", this.version);
        }
        /// <summary>
        /// Single-valued fields go through g and are omitted when empty. Fields kept in raw
        /// parameter form go through x. Each JeZ is written with its p() as the value and v() as
        /// the parameter string. Multi-valued lists follow, then newline-separated raw lists, then
        /// custom properties under their own names.
        /// </summary>
        private void WriteProperties(dor output) {
            g(output, "UID", this.I());
            if (this.p() != null) M(output, "ANNIVERSARY", this.p().p(), this.p().v());
            if (this.D() != null) M(output, "BDAY", this.D().p(), this.D().v());
            g(output, "FN", this.w());
            g(output, "GENDER", this.t());
            g(output, "KIND", this.r());
            g(output, "N", this.v());
            g(output, "NICKNAME", this.n());
            g(output, "NOTE", this.A());
            g(output, "ORG", this.s());
            g(output, "ROLE", this.H());
            g(output, "TITLE", this.k());
            if (this.ye() != null) M(output, "PHOTO", this.ye().p(), this.ye().v());
            x(output, "AGENT", this.agent);
            g(output, "CATEGORIES", this.categories);
            g(output, "CLASS", this.classification);
            g(output, "GEO", this.geoLocation);
            x(output, "LOGO", this.logo);
            g(output, "MAILER", this.mailer);
            x(output, "KEY", this.publicKey);
            g(output, "REV", this.revisionTime);
            g(output, "SORT-STRING", this.sortString);
            x(output, "SOUND", this.sound);
            x(output, "TZ", this.timezone);
            g(output, "URL", this.contactUrl);
            g(output, "XML", this.xmlData);
            dqi items = this.yf();
            for (int index = 0; index < items.Count; index++) {
                JeZ address = (JeZ)items[index];
                M(output, "ADR", address.p(), address.v());
            }
            items = this.yy();
            for (int index = 0; index < items.Count; index++) {
                JeZ email = (JeZ)items[index];
                M(output, "EMAIL", email.p(), email.v());
            }
            items = this.yl();
            for (int index = 0; index < items.Count; index++) {
                JeZ lang = (JeZ)items[index];
                M(output, "LANG", lang.p(), lang.v());
            }
            items = this.yO();
            for (int index = 0; index < items.Count; index++) {
                JeZ phone = (JeZ)items[index];
                M(output, "TEL", phone.p(), phone.v());
            }
            // Each newline-separated line becomes its own line in the card, and empty segments are
            // skipped by x. For example, impps "a\nb" writes two IMPP lines.
            items = SplitLines(this.addressLabels);
            for (int index = 0; index < items.Count; index++) x(output, "LABEL", (string)items[index]);
            items = SplitLines(this.impps);
            for (int index = 0; index < items.Count; index++) x(output, "IMPP", (string)items[index]);
            items = SplitLines(this.members);
            for (int index = 0; index < items.Count; index++) x(output, "MEMBER", (string)items[index]);
            items = SplitLines(this.related);
            for (int index = 0; index < items.Count; index++) x(output, "RELATED", (string)items[index]);
            // Custom properties are written last, in list order, using each entry's c() as the
            // property name.
            for (int index = 0; index < this.customProperties.Count; index++) {
                JeZ custom = (JeZ)this.customProperties[index];
                M(output, custom.c(), custom.p(), custom.v());
            }
        }
        private void WriteFooter(dor output) {
            g(output, "END", "VCARD");
        }
        private void ResetResponse() {
            // Clears only the per-response state. The contact fields stay as they are, so pH and l
            // can reuse the fields while discarding the previous status and ETag.
            this.status = this.vcardData = this.etag = this.serverProductId = this.serverVersion = "";
            this.KS("");
        }
        /// <summary>
        /// Returns every contact field to an empty or null state; null anniversary, birthday and
        /// photo are simply skipped by WriteProperties. VERSION falls back to "4.0" and PRODID to a
        /// fixed product string. ResetResponse runs at the end, so the response state is cleared as
        /// well.
        /// </summary>
        private void ResetContact() {
            this.customProperties = new dqi();
            this.rawData = "";
            this.version = "4.0";
            this.productId = "Example Vendor IPWorks CardDAV Component - www.vendor.example";
            this.addressLabels = "";
            this.agent = "";
            this.anniversary = null;
            this.birthday = null;
            this.categories = "";
            this.classification = "";
            this.vcardData = "";
            this.etag = "";
            this.formattedName = "";
            this.gender = "";
            this.geoLocation = "";
            this.impps = "";
            this.kind = "";
            this.logo = "";
            this.mailer = "";
            this.members = "";
            this.structuredName = "";
            this.nickname = "";
            this.note = "";
            this.organization = "";
            this.publicKey = "";
            this.related = "";
            this.revisionTime = "";
            this.role = "";
            this.sortString = "";
            this.sound = "";
            this.timezone = "";
            this.title = "";
            this.uid = "";
            this.contactUrl = "";
            this.xmlData = "";
            this.addresses = new dqi();
            this.emails = new dqi();
            this.languages = new dqi();
            this.phoneNumbers = new dqi();
            this.photo = null;
            this.ResetResponse();
        }
        private void ClearRawData() {
            // The snapshot is dropped together with the text so the pair never disagrees.
            this.rawData = ""; this.customPropertiesSnapshot = null;
        }
        private void StoreRawData(string data) {
            // Null or empty text clears the cache, because IsRawDataCurrent treats an empty
            // rawData as having no cache.
            if (data == null || data.Length == 0) {
                this.ClearRawData();
            } else {
                this.customPropertiesSnapshot = new dqi();
                // The snapshot holds JeZ.H copies of each custom property, taken when the text is
                // stored. Later changes to the live list can then be detected by comparison.
                for (int index = 0; this.customProperties != null && index < this.customProperties.Count; index++) this.customPropertiesSnapshot.Add(JeZ.H(this.customProperties[index]));
                this.rawData = data;
            }
        }
        /// <summary>
        /// The cache counts as current only if rawData is non-empty and the custom-property list
        /// matches the snapshot item by item via JeZ.M; null lists count as empty. Any mismatch
        /// clears the cache, so later checks fail fast. For example, adding a third entry through
        /// l() to a card parsed with two X- properties gives 3 vs 2 and forces a rebuild.
        /// </summary>
        private bool IsRawDataCurrent() {
            if (this.rawData != null && this.rawData.Length > 0) {
                dqi current = this.customProperties;
                dqi snapshot = this.customPropertiesSnapshot;
                if (current == null) current = new dqi();
                if (snapshot == null) snapshot = new dqi();
                if (current.Count != snapshot.Count) {
                    this.ClearRawData();
                    return false;
                } else {
                    for (int index = 0; index < current.Count; index++) {
                        if (!JeZ.M(current[index], snapshot[index])) {
                            this.ClearRawData();
                            return false;
                        }
                    }
                    return true;
                }
            }
            else {
                this.ClearRawData();
                return false;
            }
        }
        private string BuildQueryRequest() {
            // Builds the REPORT body. getetag is always requested, and address-data only when
            // filter.k() is true. The filter element holds an optional UID match and then the
            // per-property matches. filter.I() is appended verbatim after the filter element
            // closes.
            dor request = new dor();
            string davPrefix = this.Yf();
            string cardDavPrefix = this.CardDavPrefix();
            int index;
            request.l("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<" + cardDavPrefix + "addressbook-query" + base.s() + ">\r\n");
            A(request, davPrefix, "prop");
            // A null filter is replaced lazily here, so later steps can call into it without
            // further null checks.
            if (this.filter == null) this.filter = new JGh();
            A(request, davPrefix, "getetag", "");
            if (this.filter.k()) {
                A(request, cardDavPrefix, "address-data", "");
            }
            Q(request, davPrefix, "prop");
            A(request, cardDavPrefix, "filter");
            // A non-empty UID text adds one prop-filter on UID with an escaped text-match.
            if (this.filter.x().Length > 0) {
                D(request, cardDavPrefix, "prop-filter", "name=\"UID\"");
                A(request, cardDavPrefix, "text-match", EscapeXml(this.filter.x()));
                Q(request, cardDavPrefix, "prop-filter");
            }
            if (this.filter.A().Length > 0) {
                // filter.j() runs before the loop, which walks the parallel lists c (property
                // names) and p (match texts) by the same index.
                this.filter.j();
                for (index = 0; index < this.filter.c.Count; index++) {
                    string nameAttribute = "name=\"" + (string)this.filter.c[index] + "\"";
                    String match = (string)this.filter.p[index];
                    // A property with match text gets a prop-filter containing an escaped
                    // text-match. For example, name FN with "abc" gives <C:prop-filter name="FN">
                    // wrapping <C:text-match>abc</C:text-match>. An empty match gives a
                    // self-closing prop-filter with only the name attribute.
                    if (match.Length > 0) {
                        D(request, cardDavPrefix, "prop-filter", nameAttribute);
                        A(request, cardDavPrefix, "text-match", EscapeXml(match));
                        Q(request, cardDavPrefix, "prop-filter");
                    } else {
                        M(request, cardDavPrefix, "prop-filter", "", nameAttribute);
                    }
                }
            }
            Q(request, cardDavPrefix, "filter");
            request.l(this.filter.I());
            Q(request, cardDavPrefix, "addressbook-query");
            return request.dX();
        }
        private void ParseQueryResponse(string url) {
            // An empty body raises error 701 through the Error event instead of throwing, and no
            // contact events fire.
            if (bz().Length == 0) {
                this.WX(701, "Addressbook is empty.");
            } else {
                Jfn reader = new Jfn();
                Jaw parser = new Jaw(owner, new object());
                parser.Mc(true);
                parser.Mq(true);
                parser.en(dqp.Cr(this.bz()));
                parser.MS("/");
                // The root check is an ordinal substring test, so a prefixed root such as
                // D:multistatus is accepted.
                if (parser.ee().IndexOf("multistatus", System.StringComparison.Ordinal) == -1) throw new dqJ(700, "Unrecognized response.");
                int count = parser.ex();
                // Each response child is read by 0-based index through the "%i" path template.
                // ResetContact runs first, so one entry's fields never leak into the next and only
                // the last entry remains in the fields after the loop.
                for (int index = 0; index < count; index++) {
                    this.ResetContact();
                    this.KS(ResolveHref(url, reader.U(parser, "/multistatus/[%i]/href", index)));
                    this.status = reader.U(parser, "/multistatus/[%i]/propstat/status", index);
                    this.H(reader.U(parser, "/multistatus/[%i]/propstat/prop/getetag", index));
                    this.vcardData = reader.U(parser, "/multistatus/[%i]/propstat/prop/address-data", index);
                    // When the propstat carries no status, the response-level status is used
                    // instead.
                    if (this.status.Length == 0) {
                        this.status = reader.U(parser, "/multistatus/[%i]/status", index);
                    }
                    // Entries with address data go through ParseVCard, which raises the event
                    // itself. Entries without data still raise the event, with an empty card
                    // string, so every entry is reported. YJ() is called after each entry.
                    if (this.vcardData.Length > 0) this.ParseVCard(this.vcardData); else this.I(this.YC(), this.status, this.j(), this.vcardData);
                    this.YJ();
                }
            }
        }
        private void ParseVCard(string data) {
            // The vCard is first rewritten as XML so the same Jaw path queries used for WebDAV
            // responses can read its properties.
            string xmlText = VCardToXml(data);
            if (this.u) {
                this.LY(0, 0L, dqp.Ct(xmlText));
            }
            Jaw parser = new Jaw(owner, new object());
            parser.Mq(true);
            parser.Mc(true);
            parser.en(xmlText);
            Jfn reader = new Jfn();
            // The card's PRODID and VERSION are also kept as the server values. VERSION falls back
            // to "4.0" when the card lacks it, matching the ResetContact default.
            this.serverProductId = reader.M(parser, "/VCARD/PRODID");
            this.serverVersion = reader.M(parser, "/VCARD/VERSION");
            this.version = reader.M(parser, "/VCARD/VERSION");
            if (this.version.Length == 0) this.version = "4.0";
            this.ReadContact(parser, "/VCARD");
            // The received text is cached after the fields are read; the setters inside
            // ReadContact empty rawData. An unchanged contact can then be re-sent byte for byte.
            this.StoreRawData(this.vcardData);
            this.I(this.YC(), this.status, this.j(), this.vcardData);
        }
        /// <summary>
        /// Reads every known property under path. Plain-text fields go through reader.t. AGENT,
        /// LOGO, KEY, SOUND and TZ are kept in raw ";params:value" form by ReadValueAt so x can
        /// write them back unchanged.
        /// </summary>
        private void ReadContact(Jaw parser, string path) {
            Jfn reader = new Jfn();
            parser.MS(path);
            this.pM(reader.t(parser, path, "/UID"));
            this.v(reader.t(parser, path, "/FN"));
            this.r(reader.t(parser, path, "/GENDER"));
            this.c(reader.t(parser, path, "/KIND"));
            this.w(reader.t(parser, path, "/N"));
            this.s(reader.t(parser, path, "/NICKNAME"));
            this.j(reader.t(parser, path, "/NOTE"));
            this.g(reader.t(parser, path, "/ORG"));
            this.t(reader.t(parser, path, "/ROLE"));
            this.Q(reader.t(parser, path, "/TITLE"));
            this.agent = ReadValueAt(parser, path + "/AGENT");
            this.categories = reader.t(parser, path, "/CATEGORIES");
            this.classification = reader.t(parser, path, "/CLASS");
            this.geoLocation = reader.t(parser, path, "/GEO");
            this.logo = ReadValueAt(parser, path + "/LOGO");
            this.mailer = reader.t(parser, path, "/MAILER");
            this.productId = reader.t(parser, path, "/PRODID");
            this.publicKey = ReadValueAt(parser, path + "/KEY");
            this.revisionTime = reader.t(parser, path, "/REV");
            this.sortString = reader.t(parser, path, "/SORT-STRING");
            this.sound = ReadValueAt(parser, path + "/SOUND");
            this.timezone = ReadValueAt(parser, path + "/TZ");
            this.contactUrl = reader.t(parser, path, "/URL");
            this.xmlData = reader.t(parser, path, "/XML");
            int count;
            // ANNIVERSARY, BDAY and PHOTO each become a JeZ holding the element name, its text and
            // its attributes joined as "name=value" with ";" between. For example, TYPE and PREF
            // attributes give "TYPE=work;PREF=1". An absent element leaves the field null from
            // ResetContact.
            if (parser.Mo(path + "/ANNIVERSARY")) {
                JeZ property = new JeZ();
                property.M(parser.ee());
                property.p(parser.eA());
                String parameters = "";
                for (int index = 0; index < parser.CD(); index++) {
                    parameters += index == 0 ? "" : ";";
                    parameters += parser.ex(index) + "=" + parser.el(index);
                }
                property.l(parameters);
                this.p(property);
            }
            if (parser.Mo(path + "/BDAY")) {
                JeZ property = new JeZ();
                property.M(parser.ee());
                property.p(parser.eA());
                String parameters = "";
                for (int index = 0; index < parser.CD(); index++) {
                    parameters += index == 0 ? "" : ";";
                    parameters += parser.ex(index) + "=" + parser.el(index);
                }
                property.l(parameters);
                this.l(property);
            }
            if (parser.Mo(path + "/PHOTO")) {
                JeZ property = new JeZ();
                property.M(parser.ee());
                property.p(parser.eA());
                String parameters = "";
                for (int index = 0; index < parser.CD(); index++) {
                    parameters += index == 0 ? "" : ";";
                    parameters += parser.ex(index) + "=" + parser.el(index);
                }
                property.l(parameters);
                this.pl(property);
            }
            // The parser is repositioned at the card root before the loop, because the Mo calls
            // above may have moved it.
            parser.MS(path);
            count = parser.ex();
            // Children are addressed 1-based. ADR, EMAIL, LANG and TEL are appended to their lists
            // in document order, so repeated properties are all kept.
            for (int child = 1; child <= count; child++) {
                parser.MS(path + "/[" + child.ToString() + "]");
                if (parser.ee().Equals("ADR")) {
                    JeZ property = new JeZ();
                    property.M(parser.ee());
                    property.p(parser.eA());
                    String parameters = "";
                    for (int index = 0; index < parser.CD(); index++) {
                        parameters += index == 0 ? "" : ";";
                        parameters += parser.ex(index) + "=" + parser.el(index);
                    }
                    property.l(parameters);
                    this.yf().Add(property);
                } else if (parser.ee().Equals("EMAIL")) {
                    JeZ property = new JeZ();
                    property.M(parser.ee());
                    property.p(parser.eA());
                    String parameters = "";
                    for (int index = 0; index < parser.CD(); index++) {
                        parameters += index == 0 ? "" : ";";
                        parameters += parser.ex(index) + "=" + parser.el(index);
                    }
                    property.l(parameters);
                    this.yy().Add(property);
                } else if (parser.ee().Equals("LANG")) {
                    JeZ property = new JeZ();
                    property.M(parser.ee());
                    property.p(parser.eA());
                    String parameters = "";
                    for (int index = 0; index < parser.CD(); index++) {
                        parameters += index == 0 ? "" : ";";
                        parameters += parser.ex(index) + "=" + parser.el(index);
                    }
                    property.l(parameters);
                    this.yl().Add(property);
                } else if (parser.ee().Equals("TEL")) {
                    JeZ property = new JeZ();
                    property.M(parser.ee());
                    property.p(parser.eA());
                    String parameters = "";
                    for (int index = 0; index < parser.CD(); index++) {
                        parameters += index == 0 ? "" : ";";
                        parameters += parser.ex(index) + "=" + parser.el(index);
                    }
                    property.l(parameters);
                    this.yO().Add(property);
                } else if (parser.ee().Equals("LABEL")) this.addressLabels += (this.addressLabels.Length == 0 ? "" : "\n") + ReadValue(parser); else if (parser.ee().Equals("IMPP")) this.impps += (this.impps.Length == 0 ? "" : "\n") + ReadValue(parser); else if (parser.ee().Equals("MEMBER")) this.members += (this.members.Length == 0 ? "" : "\n") + ReadValue(parser); else if (parser.ee().Equals("RELATED")) this.related += (this.related.Length == 0 ? "" : "\n") + ReadValue(parser); else if (parser.ee().StartsWith("X-", System.StringComparison.Ordinal)) {
                    JeZ property = new JeZ();
                    property.M(parser.ee());
                    property.p(parser.eA());
                    String parameters = "";
                    for (int index = 0; index < parser.CD(); index++) {
                        parameters += index == 0 ? "" : ";";
                        parameters += parser.ex(index) + "=" + parser.el(index);
                    }
                    property.l(parameters);
                    this.l().Add(property);
                }
            }
        }
        protected internal override string Yf() {
            // Starts from "D:". The last namespace entry for the DAV URI with a non-empty prefix
            // other than "D" replaces it. For example, an entry with prefix "d" yields "d:".
            String prefix = "D:";
            for (int index = 0; index < this.aakd.Count; index++) {
                Jaa ns = (Jaa)this.aakd[index];
                if (ns.g().Equals("DAV:") && ns.A().Length > 0 && !ns.A().Equals("D")) {
                    prefix = ((Jaa)this.aakd[index]).A() + ":";
                }
            }
            return prefix;
        }
        private string CardDavPrefix() {
            // Same rule as Yf for the CardDAV URI, with "C:" as the fallback.
            String prefix = "C:";
            for (int index = 0; index < this.aakd.Count; index++) {
                Jaa ns = (Jaa)this.aakd[index];
                if (ns.g().Equals("urn:ietf:params:xml:ns:carddav") && ns.A().Length > 0 && !ns.A().Equals("C")) {
                    prefix = ((Jaa)this.aakd[index]).A() + ":";
                }
            }
            return prefix;
        }
        protected internal override void Yh() {
            // Adds each of the three namespaces only if no entry for that URI exists yet, so
            // calling this repeatedly does not create duplicates.
            bool hasDav = false, hasCardDav = false, hasCalendarServer = false;
            for (int index = 0; index < this.aakd.Count; index++) {
                Jaa ns = (Jaa)this.aakd[index];
                if ("DAV:".Equals(ns.g())) hasDav = true;
                if ("urn:ietf:params:xml:ns:carddav".Equals(ns.g())) hasCardDav = true;
                if ("http://calendarserver.org/ns/".Equals(ns.g())) hasCalendarServer = true;
            }
            if (!hasDav) this.aakd.Add(new Jaa("DAV:", "D"));
            if (!hasCardDav) this.aakd.Add(new Jaa("urn:ietf:params:xml:ns:carddav", "C"));
            if (!hasCalendarServer) this.aakd.Add(new Jaa("http://calendarserver.org/ns/", "CS"));
        }
        private string BuildMkcolRequest(string displayName, string description) {
            dor request = new dor();
            string davPrefix = this.Yf();
            string cardDavPrefix = this.CardDavPrefix();
            request.l("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            // base.s() is appended inside the opening tag before ">", so its text becomes part of
            // the root element. The same holds for the addressbook-query root in
            // BuildQueryRequest.
            request.l("\r\n<" + davPrefix + "mkcol" + base.s() + ">\r\n");
            request.l("<" + davPrefix + "set>\r\n<" + davPrefix + "prop>\r\n");
            A(request, davPrefix, "resourcetype");
            // A null value makes M write a self-closing element, which gives the empty collection
            // and addressbook markers inside resourcetype.
            A(request, davPrefix, "collection", null);
            A(request, cardDavPrefix, "addressbook", null);
            Q(request, davPrefix, "resourcetype");
            if (!dqp.KH(displayName)) A(request, davPrefix, "displayname", EscapeXml(displayName));
            if (!dqp.KH(description)) {
                // The description is tagged with xml:lang set to the language field, or "en" when
                // that field is empty.
                string langAttribute = "xml:lang=\"" + (language.Length == 0 ? "en" : this.language) + "\"";
                M(request, cardDavPrefix, "addressbook-description", EscapeXml(description), langAttribute);
            }
            request.l("</" + davPrefix + "prop>\r\n</" + davPrefix + "set>\r\n</" + davPrefix + "mkcol>\r\n");
            return request.dX();
        }
        private void UpdateETag() {
            // A missing ETag header clears the stored ETag instead of leaving the previous value.
            JMd header = JrC.B(this.ypr, "ETag");
            if (header == null) this.H(""); else this.H(header.D());
        }
        internal static void A(dor ab, string ac, string ag) {
            D(ab, ac, ag, "");
        }
        /// <summary>
        /// Writes an opening tag. A space is inserted before the attribute text unless that text
        /// already begins with one.
        /// </summary>
        internal static void D(dor ab, string ac, string ag, string aj) {
            ab.l("<" + ac + ag);
            if (aj.Length > 0) {
                if (!(aj[0] == ' ')) ab.M(' ');
                ab.l(aj);
            }
            ab.l(">\r\n");
        }
        internal static void Q(dor ab, string ac, string ag) {
            ab.l("</" + ac + ag + ">\r\n");
        }
        internal static void A(dor ab, string ac, string ag, string aj) {
            M(ab, ac, ag, aj, "");
        }
        /// <summary>
        /// Writes a complete element. A null or empty value gives a self-closing tag, for example
        /// &lt;C:prop-filter name="FN"/&gt;. Otherwise the value is placed between matching open
        /// and close tags. The value is written as given, so callers escape it first.
        /// </summary>
        internal static void M(dor ab, string ac, string ag, string aj, string at) {
            ab.l("<" + ac + ag);
            if (at.Length > 0) {
                if (!(at[0] == ' ')) ab.M(' ');
                ab.l(at);
            }
            if (aj == null || aj.Length == 0) {
                ab.l("/>\r\n");
            } else ab.l(">" + aj + "</" + ac + ag + ">\r\n");
        }
        internal static void g(dor ab, string ac, string ag) {
            M(ab, ac, ag, "");
        }
        /// <summary>
        /// Writes one vCard content line as name, optional ";parameters", ":" and value, then CRLF.
        /// For example, TEL with value 123 and parameters TYPE=cell gives "TEL;TYPE=cell:123". A
        /// null or empty value writes nothing.
        /// </summary>
        internal static void M(dor ab, string ac, string ag, string aj) {
            if (ag != null && ag.Length > 0) {
                ab.l(ac);
                if (aj.Length > 0) ab.l(";" + aj);
                ab.l(":" + ag + "\r\n");
            }
        }
        internal static void x(dor ab, string ac, string ag) {
            // A value that starts with ";" already carries its own parameters and colon, as
            // produced by ReadValueAt, and is appended directly after the name. Any other value
            // gets a ":" separator. Null or empty values are skipped.
            if (ag != null && ag.Length > 0) {
                ab.l(ac);
                if (ag.StartsWith(";", System.StringComparison.Ordinal)) ab.l(ag + "\r\n"); else ab.l(":" + ag + "\r\n");
            }
        }
        private static string ResolveUrl(string baseUrl, string path) {
            int schemePosition = baseUrl.IndexOf("://", System.StringComparison.Ordinal);
            int position = baseUrl.IndexOf("/", schemePosition < 0 ? 0 : schemePosition + 3, System.StringComparison.Ordinal);
            if (position < 0 && schemePosition >= 0 && baseUrl.Length > schemePosition + 3) position = baseUrl.Length;
            if (position < 0) throw new dqJ(202, "Invalid URL: " + baseUrl);
            string root = dqp.s(baseUrl, 0, position);
            path = dqp.A(path);
            if (!path.StartsWith("/", System.StringComparison.Ordinal)) {
                path = "/" + path;
            }
            return root + path;
        }
        private static string ResolveHref(string baseUrl, string href) {
            // Only hrefs beginning with "/" are joined to the base root. Full URLs and relative
            // paths are returned unchanged.
            if (!href.StartsWith("/", System.StringComparison.Ordinal)) return href; else return ResolveUrl(baseUrl, href);
        }
        private static string VCardToXml(string data) {
            dor output = new dor();
            dqi lines = new dqi();
            dCp normalized = new dCp();
            // Line endings are normalized to CRLF first: a lone LF gets a CR before it, and a lone
            // CR gets an LF after it. A newline at position 0 is copied without an added CR.
            for (int position = 0; position < data.Length; position++) {
                if (position > 0 && data[position] == '\n' && !(data[position - 1] == '\r')) normalized.GN('\r');
                normalized.GN(data[position]);
                if (data[position] == '\r' && (position == data.Length - 1 || !(data[position + 1] == '\n'))) normalized.GN('\n');
            }
            JrC.s(lines, normalized.v());
            for (int lineIndex = 0; lineIndex < lines.Count; lineIndex++) {
                JMd line = (JMd)lines[lineIndex];
                // BEGIN and END lines open and close an element named by the line's value. Every
                // other line becomes one element whose tag is the first ";" token of r().
                if (line.M("BEGIN")) output.l("<" + line.D() + ">\r\n"); else if (line.M("END")) output.l("</" + line.D() + ">\r\n"); else {
                    dqr tokens = new dqr(line.r(), ";");
                    string tag = tokens.I();
                    string attributes = "";
                    while (tokens.A()) {
                        string parameter = tokens.I();
                        string[] parts = dqp.t(parameter, "=", false, false);
                        // A parameter with one "=" becomes a quoted, escaped XML attribute with
                        // any "\r\n " continuation removed. A parameter without "=" is appended as
                        // a bare token.
                        if (parts.Length == 2) {
                            parameter = parts[0] + "=\"" + EscapeXml(parts[1].Replace("\r\n ", "")) + "\"";
                        }
                        attributes += " " + parameter;
                    }
                    output.l("<" + tag + attributes + ">");
                    // The value is escaped and "\r\n " sequences are removed. For example, r()
                    // "TEL;TYPE=cell" with D() "123" gives <TEL TYPE="cell">123</TEL>.
                    output.l(EscapeXml(line.D().Replace("\r\n ", "")));
                    output.l("</" + tag + ">\r\n");
                }
            }
            return output.dX();
        }
        private static string ReadValue(Jaw parser) {
            return ReadValueAt(parser, null);
        }
        /// <summary>
        /// With a path that the parser can't reach, the result is "". Otherwise the attributes are
        /// written as ";a=1;b=2:" followed by the element text. With no attributes only the text is
        /// returned, which x then writes with a plain ":".
        /// </summary>
        private static string ReadValueAt(Jaw parser, string path) {
            if (path != null) if (!parser.Mo(path)) return "";
            String parameters = "";
            for (int index = 0; index < parser.CD(); index++) {
                parameters += index == 0 ? ";" : "";
                parameters += parser.ex(index) + "=" + parser.el(index);
                parameters += index == parser.CD() - 1 ? ":" : ";";
            }
            return parameters + parser.eA();
        }
        private static string EscapeXml(string text) {
            dCp output = new dCp();
            char current;
            // Escapes the five XML special characters one by one. For example, "a<b&c" becomes
            // "a&lt;b&amp;c". All other characters pass through unchanged.
            for (int index = 0; index < text.Length; index++) {
                current = text[index];
                switch (current) {
                    case '<':
                        output.GN("&lt;");
                        break;
                    case '>':
                        output.GN("&gt;");
                        break;
                    case '\'':
                        output.GN("&apos;");
                        break;
                    case '"':
                        output.GN("&quot;");
                        break;
                    case '&':
                        output.GN("&amp;");
                        break;
                    default:
                        output.GN(current);
                        break;
                }
            }
            return output.v();
        }
        private static dqi SplitLines(string text) {
            dqi lines = new dqi();
            int end = -1;
            int start = 0;
            // The text is cut at each "\n", and whatever follows the last newline is always added.
            // The result is never empty: "" yields one empty entry, which x skips.
            for (; (end = text.IndexOf("\n", start, System.StringComparison.Ordinal)) != -1; start = end + 1) {
                string line = dqp.s(text, start, end);
                lines.Add(line);
            }
            lines.Add(dqp.qL(text, start));
            return lines;
        }
        private Jwx owner; private string addressbookHomeSet; private string serverProductId; private string serverVersion; private string language; private string status; private string addressLabels; private string agent; private JeZ anniversary; private JeZ birthday; private string categories; private string classification; private string vcardData; private string etag; private string formattedName; private string gender; private string geoLocation; private string impps; private string kind; private string logo; private string mailer; private string members; private string structuredName; private string nickname; private string note; private string organization; private string productId; private string publicKey; private string related; private string revisionTime; private string role; private string sortString; private string sound; private string timezone; private string title; private string uid; private string contactUrl; private string version; private string xmlData; private JeZ photo;
        /// <summary>
        /// DebugTrace flag; when set, ParseVCard reports the converted XML through LY.
        /// </summary>
        internal bool u = false;
        private JGh filter = new JGh();
        private dqi addressbooks = new dqi();
        private dqi addresses = new dqi();
        private dqi emails = new dqi();
        private dqi languages = new dqi();
        private dqi phoneNumbers = new dqi();
        /// <summary>
        /// Cached vCard text from the last parse or export. Any content setter empties it, and it
        /// is reused for upload only while IsRawDataCurrent holds.
        /// </summary>
        private string rawData = "";
        private dqi customProperties = new dqi();
        /// <summary>
        /// Copy of the custom properties taken when rawData was stored, compared against the live
        /// list to detect changes made through l().
        /// </summary>
        private dqi customPropertiesSnapshot = new dqi();
    }
}
