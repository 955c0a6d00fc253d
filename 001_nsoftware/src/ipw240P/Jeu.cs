/*
 * Acts as a CalDAV client on top of the JaJ base: it keeps one calendar component's properties in
 * fields, turns them into iCalendar text for upload, and reads downloaded iCalendar back into
 * those fields after converting it to XML. Request methods such as Ac, Ae, AB, AK and AZ each call
 * Attach, reset the response or event state, send a request through base methods, then parse bz()
 * and fire the owner's callbacks, which are raised only when the constructor received a JwG.
 * originalCalendar holds the last text read, and SaveOriginal snapshots the alarm, free/busy,
 * custom-property, timezone and recurrence objects. Most setters clear originalCalendar, and
 * IsUnchanged compares the live objects against the snapshots, so an untouched event is resent as
 * it was read. KX handles named settings, including a StartCalendar, BuildEvent, EndCalendar
 * sequence that builds a multi-event calendar in builder.
 */
using System;
using System.ComponentModel;
using nsoftware.IPWorks.System;
namespace ipw240p {
    internal sealed class Jeu : JaJ {
        /// <summary>
        /// Set only when the constructor's first argument is a JwG. Every forwarding method below
        /// checks it for null, so without it the callbacks are dropped silently.
        /// </summary>
        private JwG owner = null;
        private Jea binding = new Jea();
        /// <summary>
        /// Criteria read by BuildCalendarQuery and BuildFreeBusyQuery; j() and Q() supply the start
        /// and end that WriteTimeRange writes into a time-range element.
        /// </summary>
        private Jek reportFilter = new Jek();
        private Jef timezone = new Jef();
        private string serverProductId;
        private string serverVersion;
        private string productId;
        private string descriptionLanguage;
        private string maxDateTime;
        private string minDateTime;
        private string supportedContentType;
        private string version;
        /// <summary>
        /// Calendar text of the last response, or the text given to og; it is passed on to the
        /// EventDetails callback.
        /// </summary>
        private string calendarData;
        private bool expandRecurringEvents;
        /// <summary>
        /// The alarm, free/busy and custom-property collections are written by WriteEvent and
        /// compared element by element in IsUnchanged.
        /// </summary>
        private dqi alarms = new dqi();
        private dqi freeBusy = new dqi();
        private string attendees;
        private string categories;
        private string classification;
        private string completed;
        private string created;
        private string description;
        private string endDate;
        private string lastModified;
        private string location;
        private string organizer;
        private string responseStatus;
        private string url;
        private string etag;
        private string startDate;
        private string eventStatus;
        private string summary;
        private string timestamp;
        private string transparency;
        private string uid;
        private string duration;
        private string dueDate;
        private dqi customProperties = new dqi();
        /// <summary>
        /// Snapshots filled by SaveOriginal and set to null by ClearOriginal; IsUnchanged treats a
        /// null snapshot as an empty list.
        /// </summary>
        private dqi savedAlarms = new dqi();
        private dqi savedFreeBusy = new dqi();
        private dqi savedCustomProperties = new dqi();
        private Jef savedTimezone = new Jef();
        /// <summary>
        /// Rebuilt by AZ with one Jes per calendar found; read by x(string,int) and by the
        /// ListCalendarsResult settings, which bounds-check the index before reading.
        /// </summary>
        private dqi calendars = new dqi();
        private int maxInstances = 0;
        private int maxAttendeesPerInstance = 0;
        private int maxResourceSize = 0;
        /// <summary>
        /// With 0 only the ATTENDEE value is kept; with 1, set through the AttendeeFormat setting,
        /// each value is prefixed with its parameters, as ReadComponent shows.
        /// </summary>
        private int attendeeFormat = 0;
        /// <summary>
        /// Kept between 0 and 3 by Q; WriteEvent and ReadComponent map 0 to VEVENT, 1 to VTODO, 2
        /// to VJOURNAL and 3 to VFREEBUSY.
        /// </summary>
        private int eventType = 0;
        private int sequence = 0;
        private int priority = 0;
        private string relatedTo = "";
        /// <summary>
        /// Calendar text as last read. While it is non-empty and IsUnchanged holds, Ac and Jk reuse
        /// it instead of rebuilding the text from the fields.
        /// </summary>
        private string originalCalendar = "";
        /// <summary>
        /// Accumulates text across the StartCalendar, BuildEvent and EndCalendar settings; cleared
        /// by YL and by StartCalendar.
        /// </summary>
        private dor builder = new dor();
        private Jew recurrence = new Jew();
        private Jew savedRecurrence = new Jew();
        /// <summary>
        /// Set by the DebugTrace setting. When true, ParseCalendar also passes the intermediate XML
        /// to LY, and reports each component's own text to EventDetails.
        /// </summary>
        internal bool yfk = false;
        /// <summary>
        /// YL sets the defaults; a dqJ raised during that setup is swallowed, so construction does
        /// not fail because of it.
        /// </summary>
        public Jeu(object ab, object ac) : base(ab, ac) {
            if (ab is JwG) owner = (JwG)ab;
            try {
                YL();
            } catch (dqJ) {
            }
        }
        /// <summary>
        /// p fires FreeBusy and w fires EventDetails, with URL, status, ETag, calendar text and
        /// summary in the order callers pass them.
        /// </summary>
        public void p(string ab, string ac) {
            if (owner != null) owner.FireFreeBusy(ab, ac);
        }
        public void w(string ab, string ac, string ag, string aj, string at) {
            if (owner != null) owner.FireEventDetails(ab, ac, ag, aj, at);
        }
        public override void WX(int ab, string ac) {
            if (owner != null) owner.FireError(ab, ac);
        }
        public override void LY(int ab, long ac, byte[] ag) {
            // Forwards the transfer to the owner first, then lets the base handler run.
            if (owner != null) owner.FireTransfer(ab, ac, yvl[ab].D(ac), ag);
            base.LY(ab, ac, ag);
        }
        public override void JX(string ab, int ac, string ag, string aj) {
            if (owner != null) owner.FireConnectionStatus(ab, ac, ag);
        }
        public override void WJ(int ab, string ac) {
            if (owner != null) owner.FireConnected(ab, ac);
        }
        public override void WC(string ab, string ac) {
            // Header callbacks are suppressed while abgo is non-null; TX below applies the same
            // rule to cookies.
            if (owner != null && abgo == null) owner.FireHeader(ab, ac);
        }
        public override void WL(string ab, bool[] ac) {
            if (owner != null) owner.FireRedirect(ab, ac);
        }
        public override void LK(string ab, int ac, string ag) {
            if (owner != null) owner.FireStatus(ab, ac, ag);
        }
        public override void KW(int ab) {
            if (owner != null) owner.FireStartTransfer(ab);
        }
        public override void Km(int ab) {
            if (owner != null) owner.FireEndTransfer(ab);
        }
        public override void TX(string ab, string ac, string ag, string aj, string at, bool av) {
            if (owner != null && abgo == null) owner.FireSetCookie(ab, ac, ag, aj, at, av);
        }
        public override void Wf(int ab, string ac) {
            // The base handler runs before the owner is told about the disconnect.
            base.Wf(ab, ac);
            if (owner != null) {
                owner.FireDisconnected(ab, ac);
            }
        }
        public override void LP(int ab, string ac, string ag) {
            if (owner != null) {
                owner.FireLog(ab, ac, ag);
            }
        }
        /// <summary>
        /// Ensures binding exists and is bound to this instance. It is rebound only when s()
        /// returns a different object, compared by reference, so repeated calls do nothing extra.
        /// Request methods call this before sending.
        /// </summary>
        private void Attach() {
            if (binding == null) binding = new Jea();
            if (!((object)binding.s() == (object)this)) binding.c(this);
        }
        public Jea x() {
            return binding;
        }
        public void g(Jea ab) {
            binding = ab;
        }
        public Jek M() {
            return reportFilter;
        }
        public void A(Jek ab) {
            reportFilter = ab;
        }
        public Jew B() {
            return recurrence;
        }
        public void I(Jew ab) {
            recurrence = ab;
        }
        public Jef l() {
            return timezone;
        }
        public void M(Jef ab) {
            timezone = ab;
        }
        public string w() {
            return productId;
        }
        public dqi n() {
            return alarms;
        }
        public dqi s() {
            return customProperties;
        }
        public dqi r() {
            return freeBusy;
        }
        public void Q(int ab) {
            // Accepts only 0 to 3 and throws error 222 for anything else; 3 passes here even
            // though WriteEvent refuses to write it.
            if (ab < 0 || !(ab < 4)) throw new dqJ(222, "Invalid value for EventType.");
            originalCalendar = "";
            eventType = ab;
        }
        /// <summary>
        /// Like each of the property setters that follow, this clears originalCalendar, so the next
        /// Ac or Jk rebuilds the text from the fields instead of reusing the stored copy.
        /// </summary>
        public void v(int ab) {
            originalCalendar = "";
            priority = ab;
        }
        public void x(int ab) {
            originalCalendar = "";
            sequence = ab;
        }
        public dqi y() {
            return this.calendars;
        }
        public void c(string ab) {
            originalCalendar = "";
            attendees = ab;
        }
        public void U(string ab) {
            originalCalendar = "";
            categories = ab;
        }
        public void p(string ab) {
            originalCalendar = "";
            classification = ab;
        }
        public void B(string ab) {
            originalCalendar = "";
            completed = ab;
        }
        public void Z(string ab) {
            originalCalendar = "";
            created = ab;
        }
        public void Ag(string ab) {
            originalCalendar = "";
            description = ab;
        }
        public void AA(string ab) {
            originalCalendar = "";
            duration = ab;
        }
        public void Ao(string ab) {
            originalCalendar = "";
            this.dueDate = ab;
        }
        public void AI(string ab) {
            originalCalendar = "";
            endDate = ab;
        }
        public void AT(string ab) {
            originalCalendar = "";
            lastModified = ab;
        }
        public void Ah(string ab) {
            originalCalendar = "";
            location = ab;
        }
        public void AS(string ab) {
            originalCalendar = "";
            organizer = ab;
        }
        public void AM(string ab) {
            originalCalendar = "";
            startDate = ab;
        }
        public void AQ(string ab) {
            originalCalendar = "";
            eventStatus = ab;
        }
        public void AW(string ab) {
            originalCalendar = "";
            summary = ab;
        }
        public void Ad(string ab) {
            originalCalendar = "";
            timestamp = ab;
        }
        public void Av(string ab) {
            originalCalendar = "";
            this.transparency = ab;
        }
        public void Af(string ab) {
            originalCalendar = "";
            uid = ab;
        }
        public void Ax(string ab) {
            originalCalendar = "";
            relatedTo = ab;
        }
        public override void KS(string ab) {
            originalCalendar = "";
            url = ab;
        }
        /// <summary>
        /// Unlike the other setters, this one leaves originalCalendar alone, so recording a new
        /// ETag after a request does not force a rebuild.
        /// </summary>
        public void AJ(string ab) {
            etag = ab;
        }
        /// <summary>
        /// Appends and never replaces: two calls with the same name add two entries.
        /// </summary>
        public void l(string ab, string ac) {
            originalCalendar = "";
            if (customProperties == null) customProperties = new dqi();
            customProperties.Add(new Jer(ab, ac));
        }
        public int k() {
            return eventType;
        }
        public int Z() {
            return priority;
        }
        public int hp() {
            return sequence;
        }
        public override string YC() {
            return url;
        }
        public string hx() {
            return responseStatus;
        }
        public string hM() {
            return attendees;
        }
        public string hB() {
            return categories;
        }
        public string hl() {
            return classification;
        }
        public string hn() {
            return completed;
        }
        public string hs() {
            return created;
        }
        public string hr() {
            return description;
        }
        public string hy() {
            return duration;
        }
        public string hw() {
            return this.dueDate;
        }
        public string hk() {
            return endDate;
        }
        public string hZ() {
            return lastModified;
        }
        public string Jp() {
            return location;
        }
        public string Jx() {
            return organizer;
        }
        public string JM() {
            return startDate;
        }
        public string JB() {
            return eventStatus;
        }
        public string Jl() {
            return summary;
        }
        public string Jn() {
            return timestamp;
        }
        public string Js() {
            return this.transparency;
        }
        public string Jr() {
            return uid;
        }
        public string Jy() {
            return etag;
        }
        public string Jw() {
            return relatedTo;
        }
        /// <summary>
        /// Sends MKCALENDAR to ab, with ac as the display name and ag as the description; each is
        /// left out of the body when dqp.KH is true for it.
        /// </summary>
        public void l(string ab, string ac, string ag) {
            this.Attach();
            this.ResetResponse();
            this.A(ab, "MKCALENDAR", BuildMkCalendarBody(ac, ag));
        }
        /// <summary>
        /// Updates the display name and colour of entry ac in the list AZ built, sending to ab. The
        /// index is checked before anything is sent. j() runs before the property list is built and
        /// again in finally, so it also runs when Da throws. A value for which dqp.KH is true is
        /// not sent.
        /// </summary>
        public void x(string ab, int ac) {
            this.Attach();
            this.ResetResponse();
            if (ac < 0 || ac >= this.calendars.Count) {
                throw new dqJ(202, "Invalid Calendar index");
            }
            Jes ag = (Jes)(this.calendars[ac]);
            j();
            try {
                base.p("I", "http://apple.com/ns/ical/");
                if (!dqp.KH(ag.l())) {
                    Jxx av = new Jxx("displayname");
                    av.w(1);
                    av.r(ag.l());
                    n(av);
                }
                if (!dqp.KH(ag.Q())) {
                    Jxx bc = new Jxx("http://apple.com/ns/ical/", "calendar-color");
                    bc.w(1);
                    bc.r(ag.Q());
                    n(bc);
                }
                Da(ab);
            } finally {
                j();
            }
        }
        public void AN(string ab) {
            this.Attach();
            DJ(ab);
        }
        /// <summary>
        /// Uploads the event to ab. When IsUnchanged holds, the stored text is sent as it is;
        /// otherwise BuildCalendarText rebuilds it from the fields. ResetResponse runs first, so
        /// UpdateETag at the end reads the ETag of this response and not a stale one.
        /// </summary>
        public void Ac(string ab) {
            this.Attach();
            this.ResetResponse();
            pX();
            ((JMx)this).AB("text/calendar");
            r(pH().v());
            if (this.IsUnchanged()) Ap(dqp.Ct(originalCalendar)); else Ap(dqp.Ct(this.BuildCalendarText()));
            base.KS(ab);
            base.Po(5);
            this.UpdateETag();
        }
        public void AU(string ab) {
            Ac(ab);
        }
        /// <summary>
        /// Downloads ab and loads it. ResetEvent clears the event fields first, and ParseCalendar
        /// in mode 1 fires EventDetails once per component. SaveOriginal must come last, because
        /// the setters called while parsing clear originalCalendar.
        /// </summary>
        public void Ae(string ab) {
            this.Attach();
            this.ResetEvent();
            Dg(ab);
            calendarData = dqp.Cr(bz());
            this.ParseCalendar(calendarData, 1);
            SaveOriginal(dqp.Cr(bz()));
        }
        public void Ap(string ab) {
            this.Attach();
            this.ResetEvent();
            pX();
            base.KS(ab);
            // oU receives "OPTIONS" for this request only and is set back to empty in finally,
            // even when Af throws.
            oU("OPTIONS");
            r(pH().v());
            try {
                Af(1);
            } finally {
                oU("");
            }
        }
        /// <summary>
        /// Sends a calendar-query REPORT built from reportFilter, then walks the multistatus reply,
        /// firing EventDetails for each result.
        /// </summary>
        public void AB(string ab) {
            this.Attach();
            this.ResetEvent();
            this.A(ab, "REPORT", this.BuildCalendarQuery());
            this.ParseReportResponse();
        }
        /// <summary>
        /// A start in reportFilter.j() is required, or error 704 is thrown before any request is
        /// sent. The reply is parsed in mode 0, so only its first component is read, and
        /// EventDetails fires once with that component's summary.
        /// </summary>
        public void AK(string ab) {
            this.Attach();
            this.ResetEvent();
            if (reportFilter == null || reportFilter.j().Length == 0) {
                throw new dqJ(704, "You must set a ReportFilter.StartDate before requesting a Free/Busy report.");
            }
            this.A(ab, "REPORT", this.BuildFreeBusyQuery());
            calendarData = dqp.Cr(bz());
            this.ParseSingleEvent(calendarData);
            this.UpdateETag();
            this.w(base.YC(), bq(), this.Jy(), calendarData, this.Jl());
        }
        public void M(string ab, string ac) {
            this.Attach();
            this.v(ab, ac);
        }
        public void B(string ab, string ac) {
            this.Attach();
            H(ab, ac);
        }
        /// <summary>
        /// The XML content-type string is handed to base.AB before Attach and before Dy sends the
        /// request.
        /// </summary>
        public void AL(string ab) {
            base.AB("text/xml; charset=\"utf-8\"");
            this.Attach();
            Dy(ab);
        }
        /// <summary>
        /// Same order as AL, with Db sending the request.
        /// </summary>
        public void AR(string ab) {
            base.AB("text/xml; charset=\"utf-8\"");
            this.Attach();
            Db(ab);
        }
        /// <summary>
        /// Same as AN, but also records the ETag from the response headers.
        /// </summary>
        public void AY(string ab) {
            this.Attach();
            DJ(ab);
            this.UpdateETag();
        }
        /// <summary>
        /// Discovers the calendars under ab with three DL requests: the current-user-principal of
        /// ab, the calendar-home-set of that principal, and then the caller's own property list at
        /// depth 2 against the home set. Relative hrefs are joined to ab's scheme and host.
        /// calendars is rebuilt from the third reply.
        /// </summary>
        public void AZ(string ab) {
            this.Attach();
            dqi ac = new dqi();
            dqi ag = this.g();
            Jfn aj = new Jfn();
            Jaw at = new Jaw(owner, new object());
            at.Mc(true);
            int av = base.M();
            // Saves the caller's property list in ac, because ag is cleared and refilled for each
            // discovery request; the finally block puts it back.
            for (int az = 0; az < ag.Count; az++) ac.Add(ag[az]);
            try {
                ag.Clear();
                // The first request asks only for current-user-principal. Its href may be just a
                // path, which ToAbsoluteUrl joins to ab's scheme and host.
                ag.Add(new Jxx("current-user-principal"));
                DL(ab);
                at.en(dqp.Cr(bz()));
                string bg = aj.M(at, "/multistatus/response/propstat/prop/current-user-principal/href");
                ag.Clear();
                Jxx bj = new Jxx("urn:ietf:params:xml:ns:caldav", "calendar-home-set");
                ag.Add(bj);
                DL(this.ToAbsoluteUrl(ab, bg));
                // Ck is called and Mc(true) is applied again before each new response is loaded
                // into at.
                at.Ck();
                at.Mc(true);
                at.en(dqp.Cr(bz()));
                string bk = aj.M(at, "/multistatus/response/propstat/prop/calendar-home-set/href");
                ag.Clear();
                int bl;
                for (int bn = 0; bn < ac.Count; bn++) ag.Add(ac[bn]);
                // D sets the depth, as the Depth setting in KX shows. The caller's value, saved in
                // av, is restored in finally.
                D(2);
                DL(this.ToAbsoluteUrl(ab, bk));
                at.Ck();
                at.Mc(true);
                at.en(dqp.Cr(bz()));
                this.calendars.Clear();
                // calendars has just been cleared, so a reply without a multistatus element throws
                // 202 and leaves the list empty.
                if (!(at.MG("/multistatus"))) throw new dqJ(202, "Invalid response received");
                at.MS("/multistatus");
                bl = at.ex();
                // Responses are indexed from 1 up to the child count of multistatus. Only those
                // whose resourcetype contains a calendar element become entries.
                for (int bs = 1; !(bs > bl); bs++) {
                    if (at.MG("/multistatus/response[" + (bs.ToString() + "]/propstat/prop/resourcetype/calendar"))) {
                        Jes bv = new Jes();
                        bv.c("href", this.ResolveHref(ab, aj.M(at, "/multistatus/response[" + (bs.ToString() + "]/href"))));
                        at.MS("/multistatus/response[" + (bs.ToString() + "]/propstat/prop"));
                        dqi bw = at.CA();
                        for (int by = 0; by < bw.Count; by++) {
                            Jay ca = (Jay)(bw[by]);
                            // Props for which I() is positive are skipped; each other prop is
                            // stored under k() with value w(), next to the resolved href.
                            if (ca.I() > 0) {
                            } else {
                                bv.c(ca.k(), ca.w());
                            }
                        }
                        this.calendars.Add(bv);
                    }
                }
            } finally {
                // Restores the caller's property list and depth even when a request or a parse
                // throws.
                ag.Clear();
                for (int ce = 0; ce < ac.Count; ce++) ag.Add(ac[ce]);
                D(av);
            }
        }
        /// <summary>
        /// Clears the event fields before the base handles the request.
        /// </summary>
        public override void Lb(string ab, string ac, string ag) {
            this.Attach();
            this.ResetEvent();
            base.Lb(ab, ac, ag);
        }
        /// <summary>
        /// Returns calendar text for export. If the stored text is still valid, it is returned,
        /// with METHOD:REQUEST added when it has no METHOD: line; otherwise the fields are rebuilt
        /// and WriteCalendarStart writes the METHOD line.
        /// </summary>
        public string Jk() {
            if (this.IsUnchanged()) {
                if (originalCalendar.IndexOf("METHOD:", System.StringComparison.Ordinal) == -1) {
                    string ag = "BEGIN:VCALENDAR";
                    int aj = originalCalendar.IndexOf(ag, System.StringComparison.Ordinal);
                    if (aj == -1) throw new dqJ(704, "Unable to export this calendar. Missing BEGIN:VCALENDAR.");
                    string at = dqp.s(originalCalendar, 0, aj + ag.Length);
                    // Example: stored text BEGIN:VCALENDAR, CRLF, VERSION:2.0 becomes
                    // BEGIN:VCALENDAR, CRLF, METHOD:REQUEST, followed by the original CRLF and
                    // VERSION:2.0.
                    at = at + "\r\nMETHOD:REQUEST";
                    at = at + dqp.qL(originalCalendar, aj + ag.Length);
                    // Saved again so the stored text holds the METHOD line and the snapshots are
                    // taken afresh from the current objects.
                    SaveOriginal(at);
                }
                return originalCalendar;
            } else {
                calendarData = BuildCalendarText(true);
                return calendarData;
            }
        }
        /// <summary>
        /// Loads calendar text supplied by the caller without sending a request. Mode 1 fires
        /// EventDetails for each component, and the text is saved afterwards so an unedited event
        /// can be uploaded as is.
        /// </summary>
        public void og(string ab) {
            calendarData = ab;
            this.ParseCalendar(ab, 1);
            SaveOriginal(ab);
        }
        /// <summary>
        /// Restores the defaults: the base reset comes first, then the response and event fields, a
        /// new reportFilter, the D and C namespace prefixes, zero or empty MKCALENDAR limits,
        /// version 2.0 and an empty builder.
        /// </summary>
        public override void YL() {
            base.YL();
            AK(true);
            base.KJ(60);
            this.ResetResponse();
            this.ResetEvent();
            reportFilter = new Jek();
            base.p("D", "DAV:");
            base.p("C", "urn:ietf:params:xml:ns:caldav");
            maxInstances = 0;
            maxAttendeesPerInstance = 0;
            maxResourceSize = 0;
            descriptionLanguage = "";
            maxDateTime = "";
            minDateTime = "";
            supportedContentType = "text/calendar";
            version = "2.0";
            productId = "/n software IPWorks CalDAV Component - www.nsoftware.com";
            expandRecurringEvents = false;
            if (builder == null) builder = new dor();
            builder.dC();
            this.ox(0L);
        }
        /// <summary>
        /// Clears what the last response set: the status, url, calendar text, ETag, free/busy list
        /// and server identifiers. The chained assignment gives all four strings the same empty
        /// value.
        /// </summary>
        private void ResetResponse() {
            Jeu ac = this;
            Jeu ag = this;
            Jeu aj = this;
            string ab;
            responseStatus = ab = "";
            aj.url = ab = ab;
            ag.calendarData = ab = ab;
            ac.etag = ab;
            freeBusy = new dqi();
            serverProductId = "";
            serverVersion = "";
        }
        /// <summary>
        /// Clears the event fields and then the response fields. customProperties, relatedTo,
        /// reportFilter and the MKCALENDAR limits are left as they are, and originalCalendar is
        /// emptied so the next upload is rebuilt from the fields.
        /// </summary>
        private void ResetEvent() {
            serverProductId = "";
            serverVersion = "";
            originalCalendar = "";
            freeBusy = new dqi();
            alarms = new dqi();
            timezone = new Jef();
            version = "2.0";
            serverProductId = "";
            attendees = "";
            categories = "";
            classification = "";
            completed = "";
            created = "";
            description = "";
            this.dueDate = "";
            endDate = "";
            lastModified = "";
            location = "";
            organizer = "";
            recurrence = new Jew();
            startDate = "";
            eventStatus = "";
            summary = "";
            timestamp = "";
            this.transparency = "";
            uid = "";
            duration = "";
            eventType = 0;
            sequence = 0;
            priority = 0;
            this.ResetResponse();
        }
        /// <summary>
        /// Builds the MKCALENDAR body: a DAV set/prop that holds only the properties with values.
        /// aj and at are the DAV and CalDAV prefixes picked from the registered namespaces, so the
        /// element names follow those registrations.
        /// </summary>
        private string BuildMkCalendarBody(string ab, string ac) {
            dor ag = new dor();
            string aj = Yf();
            string at = this.CalDavPrefix();
            ag.l("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            ag.l("\r\n<" + at + "mkcalendar" + base.s() + ">\r\n");
            ag.l("<" + aj + "set>\r\n<" + aj + "prop>\r\n");
            // The four-argument M writes an XML element; the three-argument M used inside the
            // CDATA below writes an iCalendar line.
            if (!(dqp.KH(ab))) M(ag, aj, "displayname", XmlEscape(ab));
            if (!(dqp.KH(ac))) {
                // The description carries xml:lang, which is en when descriptionLanguage is empty.
                string bc = "xml:lang=\"" + ((descriptionLanguage.Length == 0 ? "en" : descriptionLanguage) + "\"");
                x(ag, at, "calendar-description", XmlEscape(ac), bc);
            }
            // When timezone.Ym() is true, its YS() text is wrapped in a minimal VCALENDAR with
            // PRODID and VERSION, inside CDATA so the iCalendar text is not XML-escaped.
            if (timezone.Ym()) {
                ag.l("<" + (at + "calendar-timezone><![CDATA["));
                M(ag, "BEGIN", "VCALENDAR");
                M(ag, "PRODID", this.w());
                M(ag, "VERSION", version);
                ag.l(timezone.YS());
                M(ag, "END", "VCALENDAR");
                ag.l("]]></" + at + "calendar-timezone>\r\n");
            }
            if (supportedContentType.Length > 0) {
                // Example: version 2.0 and text/calendar give <C:calendar-data version="2.0"
                // content-type="text/calendar"/>, self-closed because x() receives empty content.
                string bk = "version=\"" + (version + "\" content-type=\"" + (supportedContentType + "\""));
                ag.l("<" + (at + "supported-calendar-data>\r\n"));
                x(ag, at, "calendar-data", "", bk);
                ag.l("</" + (at + "supported-calendar-data>\r\n"));
            }
            // Each limit is sent only when it is positive or non-empty.
            if (maxInstances > 0) I(ag, at, "max-instances", maxInstances);
            if (maxResourceSize > 0) I(ag, at, "max-resource-size", maxResourceSize);
            if (maxAttendeesPerInstance > 0) I(ag, at, "max-attendees-per-instance", maxAttendeesPerInstance);
            if (maxDateTime.Length > 0) M(ag, at, "max-date-time", maxDateTime);
            if (minDateTime.Length > 0) M(ag, at, "min-date-time", minDateTime);
            ag.l("</" + (aj + "prop>\r\n</" + (aj + "set>\r\n</" + (at + "mkcalendar>\r\n"))));
            return ag.dX();
        }
        /// <summary>
        /// Builds the calendar-query body from reportFilter: a DAV prop section that chooses what
        /// comes back, then a filter of nested comp-filters with time ranges and property matches,
        /// then the raw text of reportFilter.x() before the closing tag.
        /// </summary>
        private string BuildCalendarQuery() {
            dor ab = new dor();
            string ac = Yf();
            string ag = this.CalDavPrefix();
            ab.l("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<" + (ag + "calendar-query" + base.s() + ">\r\n"));
            y(ab, ac, "prop");
            if (reportFilter == null) reportFilter = new Jek();
            string aj = reportFilter.j();
            string at = reportFilter.Q();
            string av = reportFilter.t();
            string az = reportFilter.B();
            string bc = reportFilter.H();
            string bg = reportFilter.s();
            // The prop section has three cases. First, a free/busy type (M() of 3) with l() true
            // and a time range asks for limit-freebusy-set. Otherwise a recurrence range from t()
            // and B() asks for expand or limit-recurrence-set and requires l(). Otherwise it asks
            // only for getetag, plus an empty calendar-data when l() is true.
            if (reportFilter.M() == 3 && reportFilter.l() && (aj.Length > 0 || at.Length > 0)) {
                y(ab, ag, "calendar-data");
                this.WriteTimeRange(ab, ag, "limit-freebusy-set", aj, at);
                k(ab, ag, "calendar-data");
            } else if (av.Length > 0 || az.Length > 0) {
                if (!reportFilter.l()) throw new dqJ(704, "The ReturnCalendarData field must be true when filtering by Recurrence dates.");
                y(ab, ag, "calendar-data");
                // expandRecurringEvents, set through the ExpandRecurringEvents setting, selects
                // expand instead of limit-recurrence-set.
                this.WriteTimeRange(ab, ag, expandRecurringEvents ? "expand" : "limit-recurrence-set", av, az);
                k(ab, ag, "calendar-data");
            } else {
                M(ab, ac, "getetag", "");
                if (reportFilter.l()) {
                    M(ab, ag, "calendar-data", "");
                }
            }
            k(ab, ac, "prop");
            y(ab, ag, "filter");
            A(ab, ag, "comp-filter", "name=\"VCALENDAR\"");
            // With M() of 4 no inner comp-filter is written, so the filters below sit directly
            // under VCALENDAR. A value outside 0 to 4 writes an empty name.
            if (!(reportFilter.M() == 4)) {
                ab.l("<" + (ag + "comp-filter name=\""));
                switch (reportFilter.M()) {
                case 0:
                    ab.l("VEVENT");
                    break;
                case 1:
                    ab.l("VTODO");
                    break;
                case 3:
                    ab.l("VFREEBUSY");
                    break;
                case 2:
                    ab.l("VJOURNAL");
                    break;
                }
                ab.l("\">\r\n");
            }
            // The main range uses j() and Q(); WriteTimeRange writes nothing when both are empty.
            this.WriteTimeRange(ab, ag, "time-range", aj, at);
            // An alarm range from H() and s() is nested inside a VALARM comp-filter.
            if (bc.Length > 0 || bg.Length > 0) {
                A(ab, ag, "comp-filter", "name=\"VALARM\"");
                this.WriteTimeRange(ab, ag, "time-range", bc, bg);
                k(ab, ag, "comp-filter");
            }
            if (reportFilter.v().Length > 0) {
                A(ab, ag, "prop-filter", "name=\"UID\"");
                M(ab, ag, "text-match", XmlEscape(reportFilter.v()));
                k(ab, ag, "prop-filter");
            }
            // When O() is non-empty, w() is called first, then yfs and yft are read at the same
            // index as name and value; yft must have at least as many entries as yfs. A name with
            // a value gets a text-match, and a name without one gets an empty self-closing
            // prop-filter.
            if (reportFilter.O().Length > 0) {
                reportFilter.w();
                string bj;
                int cb = 0;
                for (; cb < reportFilter.yfs.Count; cb++) {
                    bj = "name=\"" + ((string)reportFilter.yfs[cb] + "\"");
                    string cc = (string)(reportFilter.yft[cb]);
                    if (cc.Length > 0) {
                        A(ab, ag, "prop-filter", bj);
                        M(ab, ag, "text-match", XmlEscape(cc));
                        k(ab, ag, "prop-filter");
                    } else {
                        x(ab, ag, "prop-filter", "", bj);
                    }
                }
            }
            // Closes the inner comp-filter only when one was opened, then the VCALENDAR one.
            if (!(reportFilter.M() == 4)) {
                k(ab, ag, "comp-filter");
            }
            k(ab, ag, "comp-filter");
            k(ab, ag, "filter");
            ab.l(reportFilter.x());
            k(ab, ag, "calendar-query");
            return ab.dX();
        }
        /// <summary>
        /// Returns the CalDAV prefix with its colon: C: unless an entry in aakd for that URI has a
        /// different non-empty prefix. When several do, the last one wins.
        /// </summary>
        private string CalDavPrefix() {
            string ab = "C:";
            for (int ac = 0; ac < aakd.Count; ac++) {
                Jaa ag = (Jaa)(aakd[ac]);
                if (ag.g().Equals("urn:ietf:params:xml:ns:caldav") && (ag.A().Length > 0 && !(ag.A().Equals("C")))) {
                    ab = ((Jaa)(aakd[ac])).A() + ":";
                }
            }
            return ab;
        }
        /// <summary>
        /// Same rule as CalDavPrefix, for the DAV namespace and default D:.
        /// </summary>
        protected internal override string Yf() {
            string ab = "D:";
            for (int ac = 0; ac < aakd.Count; ac++) {
                Jaa ag = (Jaa)(aakd[ac]);
                if (ag.g().Equals("DAV:") && (ag.A().Length > 0 && !(ag.A().Equals("D")))) {
                    ab = ((Jaa)(aakd[ac])).A() + ":";
                }
            }
            return ab;
        }
        /// <summary>
        /// Example: start S and end E give start="S" end="E". With only end E, av is ` end="E"`;
        /// its leading space tells x() not to add another. With neither, no element is written.
        /// </summary>
        private void WriteTimeRange(dor ab, string ac, string ag, string aj, string at) {
            if (aj.Length == 0 && at.Length == 0) return;
            string av = "";
            if (aj.Length > 0) av = "start=\"" + (aj + "\"");
            if (at.Length > 0) av = av + " end=\"" + (at + "\"");
            x(ab, ac, ag, "", av);
        }
        /// <summary>
        /// Sends only the time range from j() and Q(); AK has already required j() to be non-empty.
        /// </summary>
        private string BuildFreeBusyQuery() {
            dor ab = new dor();
            string ac = this.CalDavPrefix();
            ab.l("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            ab.l("\r\n<" + (ac + "free-busy-query" + base.s() + ">\r\n"));
            this.WriteTimeRange(ab, ac, "time-range", reportFilter.j(), reportFilter.Q());
            k(ab, ac, "free-busy-query");
            return ab.dX();
        }
        /// <summary>
        /// Adds the DAV and CalDAV namespaces with prefixes D and C only when no entry for that URI
        /// exists, so a prefix the caller registered is kept, and CalDavPrefix and Yf then use it.
        /// </summary>
        protected internal override void Yh() {
            bool ab = false;
            bool ac = false;
            for (int ag = 0; ag < aakd.Count; ag++) {
                Jaa aj = (Jaa)(aakd[ag]);
                if ("DAV:".Equals(aj.g())) ab = true;
                if ("urn:ietf:params:xml:ns:caldav".Equals(aj.g())) ac = true;
            }
            if (!ab) aakd.Add(new Jaa("DAV:", "D"));
            if (!ac) aakd.Add(new Jaa("urn:ietf:params:xml:ns:caldav", "C"));
        }
        private string BuildCalendarText() {
            return BuildCalendarText(false);
        }
        /// <summary>
        /// ab true adds METHOD:REQUEST; Jk passes true when exporting, while Ac uses the false
        /// overload.
        /// </summary>
        private string BuildCalendarText(bool ab) {
            dor ac = new dor();
            this.WriteCalendarStart(ac, ab);
            this.WriteEvent(ac);
            WriteCalendarEnd(ac);
            return ac.dX();
        }
        /// <summary>
        /// Writes BEGIN, PRODID, VERSION, the optional METHOD and the timezone block from YS().
        /// recurrence is created here when null because WriteEvent reads it without a check.
        /// text/calendar is passed to base.AB.
        /// </summary>
        private void WriteCalendarStart(dor ab, bool ac) {
            if (recurrence == null) recurrence = new Jew();
            base.AB("text/calendar");
            M(ab, "BEGIN", "VCALENDAR");
            M(ab, "PRODID", this.w());
            M(ab, "VERSION", version);
            if (ac) {
                M(ab, "METHOD", "REQUEST");
            }
            if (timezone != null) {
                ab.l(timezone.YS());
            }
        }
        /// <summary>
        /// Writes one component from the fields. String properties go through v(), which skips
        /// empty values. PRIORITY and SEQUENCE are always written, so a new event carries
        /// PRIORITY:0 and SEQUENCE:0.
        /// </summary>
        private void WriteEvent(dor ab) {
            string ac = "VEVENT";
            // Type 3 throws 222. Q lets only 0 to 3 into eventType, and the initial VEVENT covers
            // any case not listed.
            switch (this.k()) {
            case 0:
                ac = "VEVENT";
                break;
            case 2:
                ac = "VJOURNAL";
                break;
            case 1:
                ac = "VTODO";
                break;
            case 3:
                throw new dqJ(222, "You cannot Put VFREEBUSY events.");
            }
            M(ab, "BEGIN", ac);
            M(ab, "UID", this.Jr());
            // An empty timestamp is replaced by the value from JeV.M().x(""), so DTSTAMP is always
            // present.
            if (dqp.KH(this.Jn())) {
                M(ab, "DTSTAMP", JeV.M().x(""));
            } else {
                M(ab, "DTSTAMP", this.Jn());
            }
            M(ab, "DTSTART", this.JM());
            // ATTENDEE is split on commas into one line per attendee; EXDATE below pairs each
            // value with the matching comma-separated entry from recurrence.A().
            WriteListProperty(ab, "ATTENDEE", this.hM());
            M(ab, "CATEGORIES", this.hB());
            M(ab, "CLASS", this.hl());
            M(ab, "COMPLETED", this.hn());
            M(ab, "CREATED", this.hs());
            M(ab, "DESCRIPTION", this.hr());
            M(ab, "DURATION", this.hy());
            M(ab, "DUE", this.hw());
            M(ab, "DTEND", this.hk());
            M(ab, "LAST-MODIFIED", this.hZ());
            M(ab, "LOCATION", this.Jp());
            M(ab, "ORGANIZER", this.Jx());
            x(ab, "PRIORITY", Z());
            M(ab, "RDATE", recurrence.D());
            WriteListProperty(ab, "EXDATE", recurrence.y(), recurrence.A());
            M(ab, "EXRULE", recurrence.k());
            M(ab, "RECURRENCE-ID", recurrence.x());
            M(ab, "RRULE", recurrence.M());
            x(ab, "SEQUENCE", this.hp());
            M(ab, "STATUS", this.JB());
            M(ab, "SUMMARY", this.Jl());
            M(ab, "TRANSP", this.Js());
            M(ab, "URL", url);
            M(ab, "RELATED-TO", relatedTo);
            if (alarms == null) alarms = new dqi();
            if (customProperties == null) customProperties = new dqi();
            // Alarms are written as the text from Yb(). Custom properties are written with name
            // l(), value H() and parameters s(), and one with an empty value is skipped.
            for (int bc = 0; bc < alarms.Count; bc++) {
                Jen bg = (Jen)(alarms[bc]);
                ab.l(bg.Yb());
            }
            for (int bk = 0; bk < customProperties.Count; bk++) {
                Jer bl = (Jer)(customProperties[bk]);
                v(ab, bl.l(), bl.H(), bl.s());
            }
            M(ab, "END", ac);
        }
        private void WriteCalendarEnd(dor ab) {
            M(ab, "END", "VCALENDAR");
        }
        private void WriteListProperty(dor ab, string ac, string ag) {
            WriteListProperty(ab, ac, ag, "");
        }
        /// <summary>
        /// Example: values "a,b" with parameters "p" write X;p:a and then X:b. The first loop
        /// splits off a and takes p. Since no comma is left in the parameters, b gets none.
        /// </summary>
        private void WriteListProperty(dor ab, string ac, string ag, string aj) {
            // Null or empty values write nothing.
            if ((object)ag == null || !(ag.Length > 0)) return;
            string at = "";
            string av = "";
            int az = 0;
            int bc = 0;
            do {
                az = ag.IndexOf(",", System.StringComparison.Ordinal);
                // az must be above 0, so a comma in the first position is not treated as a
                // separator and the rest is written as one value.
                if (az > 0) {
                    at = dqp.s(ag, 0, az);
                    ag = dqp.qL(ag, az + 1);
                    bc = aj.IndexOf(",", System.StringComparison.Ordinal);
                    if (!(bc < 0)) {
                        av = dqp.s(aj, 0, bc);
                        aj = dqp.qL(aj, bc + 1);
                    } else {
                        av = aj;
                        aj = "";
                    }
                } else {
                    at = ag;
                    ag = "";
                    av = aj;
                    aj = "";
                }
                v(ab, ac, at, av);
            } while (az > 0);
        }
        /// <summary>
        /// Walks a multistatus reply, loading each response into the fields in turn and firing
        /// EventDetails for it.
        /// </summary>
        private void ParseReportResponse() {
            // An empty body is reported through WX as error 701 rather than thrown, so the caller
            // gets an Error callback and no details.
            if (bz().Length == 0) {
                WX(701, "Calendar is empty.");
            } else {
                Jfn ab = new Jfn();
                Jaw ac = new Jaw(owner, new object());
                ac.Mc(true);
                ac.Mq(true);
                ac.en(dqp.Cr(bz()));
                ac.MS("/");
                // The root element's name must contain multistatus, or 700 is thrown.
                if (ac.ee().IndexOf("multistatus", System.StringComparison.Ordinal) == -1) throw new dqJ(700, "Unrecognized response.");
                int ag = ac.ex();
                for (int av = 0; av < ag; av++) {
                    // ResetEvent runs for each response and, through ResetResponse, also clears
                    // url, status and ETag, so those are assigned after it.
                    this.ResetEvent();
                    url = this.ResolveHref(base.YC(), ab.U(ac, "/multistatus/[%i]/href", av));
                    responseStatus = ab.U(ac, "/multistatus/[%i]/propstat/status", av);
                    AJ(ab.U(ac, "/multistatus/[%i]/propstat/prop/getetag", av));
                    calendarData = ab.U(ac, "/multistatus/[%i]/propstat/prop/calendar-data", av);
                    // When propstat has no status, the response-level status is used.
                    if (responseStatus.Length == 0) {
                        responseStatus = ab.U(ac, "/multistatus/[%i]/status", av);
                    }
                    // A response without calendar data still fires EventDetails, with empty data
                    // and an empty summary.
                    if (calendarData.Length > 0) this.ParseCalendar(calendarData, 1); else this.w(YC(), this.hx(), this.Jy(), calendarData, "");
                    YJ();
                }
            }
        }
        /// <summary>
        /// Reads the component at path ac into the fields. Recurrence, alarms and attendees are
        /// reset first, and the type comes from the element name. An element that is none of the
        /// four types returns early and leaves the other fields as they were.
        /// </summary>
        private void ReadComponent(Jaw ab, string ac) {
            Jfn ag = new Jfn();
            recurrence = new Jew();
            alarms = new dqi();
            c("");
            if (freeBusy == null) freeBusy = new dqi();
            this.Q(0);
            ab.MS(ac);
            string aj = ab.ee();
            if (dqp.qi(aj, "VEVENT")) this.Q(0); else if (dqp.qi(aj, "VTODO")) this.Q(1); else if (dqp.qi(aj, "VJOURNAL")) this.Q(2); else if (dqp.qi(aj, "VFREEBUSY")) this.Q(3); else return;
            // ag.p turns the PRIORITY and SEQUENCE text into the integers the setters take.
            this.v(ag.p(ag.t(ab, ac, "/PRIORITY")));
            this.x(ag.p(ag.t(ab, ac, "/SEQUENCE")));
            U(ag.t(ab, ac, "/CATEGORIES"));
            this.p(ag.t(ab, ac, "/CLASS"));
            B(ag.t(ab, ac, "/COMPLETED"));
            Z(ag.t(ab, ac, "/CREATED"));
            Ag(ag.t(ab, ac, "/DESCRIPTION"));
            AA(ag.t(ab, ac, "/DURATION"));
            Ao(ag.t(ab, ac, "/DUE"));
            AI(ag.t(ab, ac, "/DTEND"));
            AT(ag.t(ab, ac, "/LAST-MODIFIED"));
            Ah(ag.t(ab, ac, "/LOCATION"));
            AS(ag.t(ab, ac, "/ORGANIZER"));
            recurrence.l(ag.t(ab, ac, "/RDATE"));
            recurrence.Q(ag.t(ab, ac, "/EXRULE"));
            recurrence.g(ag.t(ab, ac, "/RECURRENCE-ID"));
            recurrence.x(ag.t(ab, ac, "/RRULE"));
            AM(ag.t(ab, ac, "/DTSTART"));
            AQ(ag.t(ab, ac, "/STATUS"));
            AW(ag.t(ab, ac, "/SUMMARY"));
            Ad(ag.t(ab, ac, "/DTSTAMP"));
            Av(ag.t(ab, ac, "/TRANSP"));
            Af(ag.t(ab, ac, "/UID"));
            // url is assigned directly, not through KS. The setters around it each clear
            // originalCalendar, which is why callers save the original only after parsing.
            url = ag.t(ab, ac, "/URL");
            Ax(ag.t(ab, ac, "/RELATED-TO"));
            ab.MS(ac);
            int at = ab.ex();
            // Children are indexed from 1 to ex(). Alarms, free/busy periods, attendees and
            // exclusion dates are collected in this loop instead of by the single-path reads
            // above.
            for (int bk = 1; !(bk > at); bk++) {
                ab.MS(ac + "/[" + bk.ToString() + "]");
                if (ab.ee().Equals("VALARM")) {
                    Jen bn = new Jen();
                    bn.l(ab, ac + "/[" + bk.ToString() + "]");
                    alarms.Add(bn);
                } else if (ab.ee().Equals("FREEBUSY")) {
                    string br = ab.eA();
                    string bs = ab.ey("FBTYPE");
                    freeBusy.Add(new Jey(bs, br));
                    // Each FREEBUSY period is stored and also fired through the FreeBusy callback
                    // with its FBTYPE and value.
                    this.p(bs, br);
                } else if (ab.ee().Equals("ATTENDEE") && ab.eA().Length > 0) {
                    if (attendees.Length > 0) attendees += ",";
                    // Example with format 1 and parameters ROLE=R and CN=N: the entry becomes
                    // ROLE=R;CN=N:value, with the last parameter followed by a colon. Format 0
                    // adds only the value. Entries are joined with commas.
                    if (attendeeFormat == 1) {
                        for (int by = 0; by < ab.CD(); by++) {
                            attendees = attendees + (ab.ex(by) + "=" + ab.el(by));
                            attendees += by == ab.CD() - 1 ? ":" : ";";
                        }
                    }
                    attendees += ab.eA();
                } else if (ab.ee().Equals("EXDATE") && ab.eA().Length > 0) {
                    string cc = recurrence.y();
                    if ((object)cc != null && cc.Length > 0) cc = cc + ",";
                    cc = cc + ab.eA();
                    recurrence.A(cc);
                }
            }
        }
        /// <summary>
        /// Mode 0 reads only the first component found.
        /// </summary>
        private void ParseSingleEvent(string ab) {
            this.ParseCalendar(ab, 0);
        }
        /// <summary>
        /// Converts the text to XML, reads the calendar-level timezone, PRODID and VERSION, then
        /// reads either the first component (mode 0) or every component (mode 1).
        /// </summary>
        private void ParseCalendar(string ab, int ac) {
            string ag = this.ICalendarToXml(ab);
            if (yfk) {
                LY(0, 0L, dqp.Ct(ag));
            }
            Jaw aj = new Jaw(owner, new object());
            aj.Mq(true);
            aj.Mc(true);
            aj.en(ag);
            timezone.c(aj);
            Jfn at = new Jfn();
            // PRODID goes to serverProductId; a missing VERSION falls back to 2.0.
            serverProductId = at.M(aj, "/VCALENDAR/PRODID");
            version = at.M(aj, "/VCALENDAR/VERSION");
            if (version.Length == 0) version = "2.0";
            if (ac == 0) {
                this.Q(0);
                string bg = "";
                // Searches in the order VEVENT, VTODO, VJOURNAL, VFREEBUSY. When none is present,
                // the method returns having read only the calendar-level values.
                if (aj.MG("/VCALENDAR/VEVENT")) bg = "/VCALENDAR/VEVENT"; else if (aj.MG("/VCALENDAR/VTODO")) bg = "/VCALENDAR/VTODO"; else if (aj.MG("/VCALENDAR/VJOURNAL")) bg = "/VCALENDAR/VJOURNAL"; else if (aj.MG("/VCALENDAR/VFREEBUSY")) bg = "/VCALENDAR/VFREEBUSY"; else {
                    return;
                }
                ReadComponent(aj, bg);
            } else if (ac == 1) {
                // The ETag from the report is kept in br because UpdateETag replaces it with the
                // response header, which may be absent. bt falls back to br, and the status falls
                // back to bq().
                string br = this.Jy();
                this.UpdateETag();
                string bs = this.hx().Length > 0 ? this.hx() : bq();
                string bt = this.Jy().Length > 0 ? this.Jy() : br;
                string bv = calendarData;
                string bw = url.Length > 0 ? url : base.YC();
                aj.MS("/VCALENDAR");
                // Each component fires EventDetails after it is read, so a calendar with three
                // events fires three times and the fields end up holding the last one.
                for (int by = aj.ex(), ca = 1; !(ca > by); ca++) {
                    string cb = "/VCALENDAR/[" + ca.ToString() + "]";
                    aj.MS(cb);
                    string cc = aj.ee();
                    if (dqp.qi(cc, "VEVENT") || dqp.qi(cc, "VTODO") || dqp.qi(cc, "VJOURNAL") || dqp.qi(cc, "VFREEBUSY")) {
                        // With DebugTrace on, the component's own text from el() is reported
                        // instead of the whole calendar.
                        if (yfk) bv = aj.el();
                        ReadComponent(aj, cb);
                        this.w(url.Length > 0 ? url : bw, bs, bt, bv, this.Jl());
                    }
                }
            }
        }
        /// <summary>
        /// Converts iCalendar text to XML. BEGIN and END lines become open and close tags named by
        /// their value, and every other line becomes an element named after the property, with its
        /// parameters as attributes and its escaped value as content.
        /// </summary>
        private string ICalendarToXml(string ab) {
            dor ac = new dor();
            dqi ag = new dqi();
            dCp aj = new dCp();
            for (int at = 0; at < ab.Length; at++) {
                // Line endings are normalised first: a lone LF gets a CR before it and a lone CR
                // gets an LF after it, so "A\nB" becomes "A\r\nB" before JrC.s splits the text.
                if (at > 0 && ab[at] == '\n' && !(ab[at - 1] == '\r')) aj.GN('\r');
                aj.GN(ab[at]);
                if (ab[at] == '\r' && (at == ab.Length - 1 || !(ab[at + 1] == '\n'))) aj.GN('\n');
            }
            JrC.s(ag, aj.v());
            for (int bg = 0; bg < ag.Count; bg++) {
                JMd bj = (JMd)(ag[bg]);
                // BEGIN:X opens element X and END:X closes it, so the nesting of the iCalendar
                // text becomes the nesting of the XML.
                if (bj.M("BEGIN")) ac.l("<" + (bj.D() + ">\r\n")); else if (bj.M("END")) ac.l("</" + (bj.D() + ">\r\n")); else {
                    // r() is split on semicolons; the first token is the element name, and each
                    // further token becomes an attribute. Example: TZID=Z gives TZID="Z" and FOO=
                    // gives FOO=""; a token with no equals sign or with several is copied as it
                    // is. Folded continuations, CRLF followed by a space, are removed.
                    dqr bn = new dqr(bj.r(), ";");
                    string bp = bn.I();
                    string br = "";
                    while (bn.A()) {
                        string bs = bn.I();
                        string[] bt = dqp.t(bs, "=", false, false);
                        if (bt.Length == 2) {
                            bs = bt[0] + "=\"" + (this.XmlEscape(bt[1].Replace("\r\n ", "")) + "\"");
                        } else if (bt.Length == 1 && bs.Contains("=")) {
                            bs = bt[0] + "=\"\"";
                        }
                        br = br + " " + bs;
                    }
                    ac.l("<" + (bp + br + ">"));
                    ac.l(this.XmlEscape(bj.D().Replace("\r\n ", "")));
                    ac.l("</" + (bp + ">\r\n"));
                }
            }
            return ac.dX();
        }
        /// <summary>
        /// Takes the ETag header from ypr, or empty when there is none.
        /// </summary>
        private void UpdateETag() {
            JMd ab = JrC.B(ypr, "ETag");
            if (ab == null) AJ(""); else AJ(ab.D());
        }
        /// <summary>
        /// Empty or null text clears the snapshot. Otherwise the text is stored along with the
        /// results of Jen.s, Jey.l and Jer.w for each element, and of Jef.qo and Jew.c for the
        /// timezone and recurrence, which IsUnchanged later compares with the live objects.
        /// </summary>
        private void SaveOriginal(string ab) {
            if ((object)ab == null || ab.Length == 0) {
                this.ClearOriginal();
            } else {
                originalCalendar = ab;
                savedAlarms = new dqi();
                this.savedFreeBusy = new dqi();
                savedCustomProperties = new dqi();
                for (int ag = 0; alarms != null && ag < alarms.Count; ag++) savedAlarms.Add(Jen.s(alarms[ag]));
                for (int at = 0; freeBusy != null && at < freeBusy.Count; at++) this.savedFreeBusy.Add(Jey.l(freeBusy[at]));
                for (int az = 0; customProperties != null && az < customProperties.Count; az++) savedCustomProperties.Add(Jer.w(customProperties[az]));
                savedTimezone = Jef.qo(timezone);
                savedRecurrence = Jew.c((object)recurrence);
            }
        }
        /// <summary>
        /// Drops the stored text and sets every snapshot to null, so IsUnchanged returns false
        /// until the next SaveOriginal.
        /// </summary>
        private void ClearOriginal() {
            originalCalendar = "";
            savedAlarms = null;
            this.savedFreeBusy = null;
            savedCustomProperties = null;
            savedTimezone = null;
            savedRecurrence = null;
        }
        /// <summary>
        /// True only when stored text exists and the alarms, free/busy list and custom properties
        /// match their snapshots in count and pairwise (Jen.A, Jey.l, Jer.l), and the timezone and
        /// recurrence match through Jef.g and Jew.c. Any mismatch calls ClearOriginal, so a false
        /// result lasts until the next SaveOriginal. Scalar fields are not compared because their
        /// setters already clear originalCalendar.
        /// </summary>
        private bool IsUnchanged() {
            if ((object)originalCalendar != null && originalCalendar.Length > 0) {
                dqi ac = alarms;
                dqi ag = savedAlarms;
                if (ac == null) ac = new dqi();
                if (ag == null) ag = new dqi();
                if (!(ac.Count == ag.Count)) {
                    this.ClearOriginal();
                    return false;
                } else {
                    for (int az = 0; az < ac.Count; az++) {
                        if (!(Jen.A(ac[az], ag[az]))) {
                            this.ClearOriginal();
                            return false;
                        }
                    }
                    ac = freeBusy;
                    ag = this.savedFreeBusy;
                    if (ac == null) ac = new dqi();
                    if (ag == null) ag = new dqi();
                    if (!(ac.Count == ag.Count)) {
                        this.ClearOriginal();
                        return false;
                    } else {
                        for (int bn = 0; bn < ac.Count; bn++) {
                            if (!(Jey.l(ac[bn], ag[bn]))) {
                                this.ClearOriginal();
                                return false;
                            }
                        }
                        ac = customProperties;
                        ag = savedCustomProperties;
                        if (ac == null) ac = new dqi();
                        if (ag == null) ag = new dqi();
                        if (!(ac.Count == ag.Count)) {
                            this.ClearOriginal();
                            return false;
                        } else {
                            for (int bw = 0; bw < ac.Count; bw++) {
                                if (!(Jer.l(ac[bw], ag[bw]))) {
                                    this.ClearOriginal();
                                    return false;
                                }
                            }
                            if (!(Jef.g(timezone, savedTimezone))) {
                                this.ClearOriginal();
                                return false;
                            } else if (!(Jew.c((object)recurrence, (object)savedRecurrence))) {
                                this.ClearOriginal();
                                return false;
                            } else return true;
                        }
                    }
                }
            } else {
                this.ClearOriginal();
                return false;
            }
        }
        /// <summary>
        /// Only hrefs starting with "/" are joined to ab; any other href is returned unchanged.
        /// </summary>
        private string ResolveHref(string ab, string ac) {
            if (!(ac.StartsWith("/", System.StringComparison.Ordinal))) return ac; else return this.ToAbsoluteUrl(ab, ac);
        }
        private string ToAbsoluteUrl(string ab, string ac) {
            int af = ab.IndexOf("://", System.StringComparison.Ordinal);
            int ag = ab.IndexOf("/", af < 0 ? 0 : af + 3, System.StringComparison.Ordinal);
            if (ag < 0 && af >= 0 && ab.Length > af + 3) ag = ab.Length;
            if (ag < 0) throw new dqJ(202, "Invalid URL: " + ab);
            string aj = dqp.s(ab, 0, ag);
            ac = dqp.A(ac);
            if (!(ac.StartsWith("/", System.StringComparison.Ordinal))) {
                ac = "/" + ac;
            }
            return aj + ac;
        }
        /// <summary>
        /// Replaces the five XML special characters with entities; every other character is passed
        /// through.
        /// </summary>
        private string XmlEscape(string ab) {
            dCp ac = new dCp();
            char ag;
            int aj = 0;
            for (; aj < ab.Length; aj++) {
                ag = ab[aj];
                switch (ag) {
                case '<':
                    ac.GN("&lt;");
                    break;
                case '>':
                    ac.GN("&gt;");
                    break;
                case '\'':
                    ac.GN("&apos;");
                    break;
                case '"':
                    ac.GN("&quot;");
                    break;
                case '&':
                    ac.GN("&amp;");
                    break;
                default:
                    ac.GN(ag);
                    break;
                }
            }
            return ac.v();
        }
        /// <summary>
        /// y, A and k open and close XML elements with a prefix, and A adds a space before
        /// attributes that lack one.
        /// </summary>
        internal static void y(dor ab, string ac, string ag) {
            A(ab, ac, ag, "");
        }
        internal static void A(dor ab, string ac, string ag, string aj) {
            ab.l("<" + (ac + ag));
            if (aj.Length > 0) {
                if (!(aj[0] == ' ')) ab.M(' ');
                ab.l(aj);
            }
            ab.l(">\r\n");
        }
        internal static void k(dor ab, string ac, string ag) {
            ab.l("</" + (ac + (ag + ">\r\n")));
        }
        internal static void I(dor ab, string ac, string ag, int aj) {
            t(ab, ac, ag, aj, "");
        }
        internal static void t(dor ab, string ac, string ag, int aj, string at) {
            x(ab, ac, ag, aj.ToString() ?? "", at);
        }
        internal static void M(dor ab, string ac, string ag, string aj) {
            x(ab, ac, ag, aj, "");
        }
        /// <summary>
        /// Writes a complete element; empty content self-closes it. Example: prefix C:, name
        /// calendar-data, no content and attribute version="2.0" give &lt;C:calendar-data
        /// version="2.0"/&gt;.
        /// </summary>
        internal static void x(dor ab, string ac, string ag, string aj, string at) {
            ab.l("<" + (ac + ag));
            if (at.Length > 0) {
                if (!(at[0] == ' ')) ab.M(' ');
                ab.l(at);
            }
            if ((object)aj == null || aj.Length == 0) {
                ab.l("/>\r\n");
            } else ab.l(">" + (aj + "</" + (ac + (ag + ">\r\n"))));
        }
        /// <summary>
        /// The integer overloads always write a line, since a number's text is never empty;
        /// PRIORITY with 0 gives PRIORITY:0.
        /// </summary>
        internal static void x(dor ab, string ac, int ag) {
            Q(ab, ac, ag, "");
        }
        internal static void M(dor ab, string ac, string ag) {
            v(ab, ac, ag, "");
        }
        internal static void Q(dor ab, string ac, int ag, string aj) {
            v(ab, ac, ag.ToString() ?? "", aj);
        }
        /// <summary>
        /// Writes NAME;PARAMS:VALUE with CRLF, leaving out ";PARAMS" when the parameters are empty
        /// and writing nothing at all when the value is null or empty.
        /// </summary>
        internal static void v(dor ab, string ac, string ag, string aj) {
            if ((object)ag != null && ag.Length > 0) {
                ab.l(ac);
                if (aj.Length > 0) ab.l(";" + aj);
                ab.l(":" + (ag + "\r\n"));
            }
        }
        /// <summary>
        /// Handles named settings by name and passes any name it does not know to the base.
        /// </summary>
        protected internal override string KX(doT ab) {
            // FullRequest joins yph and ypi.s(); FullResponse joins bq(), eu() and the body,
            // separated by CRLF.
            if (ab.GN("FullRequest")) {
                return dqp.Cr(yph) + dqp.Cr(ypi.s());
            } else if (ab.GN("FullResponse")) {
                return bq() + "\r\n" + this.eu() + "\r\n" + dqp.Cr(bz());
            } else if (ab.GN("Version")) {
                // For settings that hold a value, l() true is a read that returns it, and false is
                // a write that takes the new value and returns empty.
                if (ab.l()) return version; else {
                    version = ab.v();
                    return "";
                }
            } else if (ab.GN("ServerVersion")) {
                if (ab.l()) return serverVersion; else {
                    serverVersion = ab.v();
                    return "";
                }
            } else if (ab.GN("ProductId")) {
                if (ab.l()) return productId; else {
                    productId = ab.v();
                    return "";
                }
            } else if (ab.GN("ServerProductId")) {
                if (ab.l()) return serverProductId; else {
                    serverProductId = ab.v();
                    return "";
                }
            } else if (ab.GN("DebugTrace")) {
                if (ab.l()) return yfk ? "True" : "False"; else {
                    yfk = ab.c();
                    return "";
                }
            } else if (ab.GN("AuthScheme")) {
                if (ab.l()) return bS().ToString() ?? ""; else {
                    this.oo(ab.w());
                    return "";
                }
            } else if (ab.GN("ExpandRecurringEvents")) {
                if (ab.l()) return expandRecurringEvents ? "True" : "False"; else {
                    expandRecurringEvents = ab.c();
                    return "";
                }
            } else if (ab.GN("StartCalendar")) {
                if (ab.l()) {
                    builder.dC();
                    this.WriteCalendarStart(builder, false);
                }
                return "";
            } else if (ab.GN("BuildEvent")) {
                if (ab.l()) {
                    this.WriteEvent(builder);
                }
                return "";
            } else if (ab.GN("EndCalendar")) {
                if (ab.l()) {
                    WriteCalendarEnd(builder);
                    return builder.dX();
                } else {
                    return "";
                }
            } else if (ab.GN("RecurrenceExceptionDatesAttrs")) {
                if (ab.l()) {
                    return recurrence.A();
                } else {
                    recurrence.v(ab.v());
                    return "";
                }
            } else if (ab.GN("ListCalendars")) {
                // Both reading and writing ListCalendars run AZ on the URL from ab.r().
                string ci = ab.r();
                AZ(ci);
                return "";
            } else if (ab.GN("ListCalendarsResultCount") && ab.l()) {
                return this.calendars.Count.ToString() ?? "";
            } else if (ab.GN("ListCalendarsResultURL") && ab.l()) {
                int co = ab.M();
                if (co < 0 || co >= this.calendars.Count) throw new dqJ(202, "Invalid index");
                return ((Jes)(this.calendars[co])).A();
            } else if (ab.GN("ListCalendarsResultDisplayName") && ab.l()) {
                int cs = ab.M();
                if (cs < 0 || cs >= this.calendars.Count) throw new dqJ(202, "Invalid index");
                return ((Jes)(this.calendars[cs])).l();
            } else if (ab.GN("StatusLine") && ab.l()) {
                return bq();
            } else if (ab.GN("Depth")) {
                if (ab.l()) return base.M().ToString() ?? ""; else {
                    D(ab.w());
                    return "";
                }
            } else if (ab.GN("Created")) {
                if (ab.l()) return this.hs() ?? ""; else {
                    Z(ab.r());
                    return "";
                }
            } else if (ab.GN("AttendeeFormat")) {
                if (ab.l()) return attendeeFormat.ToString() ?? ""; else {
                    attendeeFormat = ab.w();
                    return "";
                }
            } else return base.KX(ab);
        }
    }
}
