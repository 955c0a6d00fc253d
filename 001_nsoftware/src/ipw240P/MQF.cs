/*
 * Acts as a CalDAV client on top of the MSx HTTP/WebDAV base class. It forwards the base class's
 * connection, transfer, header, cookie and status callbacks to an owning McJ object, and holds the
 * fields of one calendar component (event, to-do, journal or free/busy). It builds XML bodies for
 * MKCALENDAR, calendar-query and free-busy-query requests and sends iCalendar text built by
 * BuildEventStream. Received iCalendar text is rewritten into XML by ConvertToXml, parsed, and
 * copied back into the fields by ParseEvent, with an event-details callback fired for each
 * component. The last received or imported text is kept together with snapshots of its
 * collections, so an unchanged event can be sent back exactly as received; any setter call or
 * collection change discards that copy.
 */
using System;

namespace ipw240P {
    //subclass for subscribing to CalDAV specific HTTP component events
    internal sealed class MQF : MSx {

        /* persistent variables */
        private string serverProductId;
        private string serverVersion;
        private string productId;
        private string preferredLanguage;
        private string maxDateTime;
        private string minDateTime;
        private string calendarContentType;
        private string version;
        /// <summary>
        /// Holds the last calendar text handled: a GET body, one report item's calendar-data, a
        /// free/busy reply, text imported through Jf, or text built by ni.
        /// </summary>
        private string eventData;
        /// <summary>
        /// Set through the ExpandRecurringEvents setting in WB; BuildCalendarQuery writes "expand"
        /// when this is true and "limit-recurrence-set" otherwise.
        /// </summary>
        private bool expandRecurringEvents; /* use CALDAV:Expand */
        private string attendee;
        private string categories;
        private string accessClass;
        private string completedDate;
        private string creationDate;
        private string description;
        private string endDate;
        private string lastModified;
        private string location;
        private string organizer;
        private string responseStatus;
        /// <summary>
        /// Cleared by ResetResponse, set from each href in a report, and overwritten by ParseEvent
        /// from the component's URL property; WriteEvent emits it as URL.
        /// </summary>
        private string eventUrl;
        private string eTag;
        private string startDate;
        private string status;
        private string summary;
        private string dateStamp;
        private string transparency;
        private string uid;
        private string duration;
        private string dueDate;

        /* transient variables */
        private McJ owner = null;
        /// <summary>
        /// Can be replaced through b(MQH); PrepareCalendar recreates it if null and links it to
        /// this instance before each request.
        /// </summary>
        private MQH calendar = new MQH();    /* Calendar */
        private MQN reportFilter = new MQN();
        private MQo timeZones = new MQo();
        /// <summary>
        /// Snapshot taken by SaveEventStream and compared by IsSavedStreamValid; the saved* fields
        /// below work the same way for alarms, free/busy entries, attributes and recurrence.
        /// </summary>
        private MQo savedTimeZones = new MQo();
        private eaa alarms = new eaa(); /* Alarms */
        private eaa freeBusy = new eaa(); /* FreeBusy */
        private eaa eventAttributes = new eaa(); /* EventAttributes */
        private eaa savedAlarms = new eaa();
        private eaa savedFreeBusy = new eaa();
        private eaa savedAttributes = new eaa();
        /// <summary>
        /// Filled only by JE (the ListCalendars setting) and read by X(url, index) and the
        /// ListCalendarsResult* settings.
        /// </summary>
        private eaa calendars = new eaa(); /* Calendars */
        /// <summary>
        /// These three limits go into an MKCALENDAR body only when they are greater than 0; TC sets
        /// them back to 0.
        /// </summary>
        private int maxInstances = 0;
        private int maxAttendeesPerInstance = 0;
        private int maxResourceSize = 0;
        /// <summary>
        /// When 1, ParseEvent puts each ATTENDEE's parameters in front of its address; any other
        /// value stores the bare content.
        /// </summary>
        private int attendeeFormat = 0;
        /// <summary>
        /// Valid range is 0 to 3 (see X(int)); WriteEvent rejects 3 when building a stream to send.
        /// </summary>
        private int eventType = 0;
        private int sequence = 0;
        private int priority = 0;
        /// <summary>
        /// ResetEvent does not clear this, so a RELATED-TO value stays in place across requests
        /// until it is set again.
        /// </summary>
        private string relatedTo = "";
        /// <summary>
        /// Raw iCalendar text from the last GET or import; it stays non-empty only while no setter
        /// has run and the collection snapshots still match.
        /// </summary>
        private string savedEventStream = "";
        /// <summary>
        /// Shared by the StartCalendar, BuildEvent and EndCalendar settings to build one calendar
        /// holding several components.
        /// </summary>
        private euH calendarBuilder = new euH();
        private MQB recurrence = new MQB();
        private MQB savedRecurrence = new MQB();
        /// <summary>
        /// Toggled by the DebugTrace setting; when set, ParseCalendar fires the converted XML as a
        /// transfer event and reports each component's own markup instead of the whole calendar.
        /// </summary>
        internal bool S = false;

        /// <summary>
        /// Keeps the owner only if it is a McJ; otherwise every forwarding method below does
        /// nothing.
        /// </summary>
        public MQF(object owner, object host) : base(owner, host) {
            if (owner is McJ) this.owner = (McJ)owner;
            try {
                // TC resets the component; an euS thrown during that reset is caught here, so
                // construction still completes.
                TC();
            } catch (euS) {
                //do nothing
            }
        }

        //exposing events so they can be fired by the parent
        public void V(string freeBusyType, string freeBusyValue) {
            // Like the other forwarders, this does nothing when there is no McJ owner; ParseEvent
            // calls it for each FREEBUSY line it reads.
            if (this.owner != null) this.owner.FireFreeBusy(freeBusyType, freeBusyValue);
        }

        public void k(string url, string responseStatus, string eTag, string calendarData, string summary) {
            // Called once per component by ParseCalendar, once per report item without
            // calendar-data, and once by JH.
            if (this.owner != null) this.owner.FireEventDetails(url, responseStatus, eTag, calendarData, summary);
        }

        public override void FireError(int errorCode, string description) {
            if (this.owner != null) this.owner.FireError(errorCode, description);
        }

        public override void BT(int direction, long bytesTransferred, byte[] text) {
            // The owner receives an extra value computed by vnm[direction].X(bytesTransferred);
            // base.BT still runs when there is no owner.
            if (this.owner != null) this.owner.FireTransfer(direction, bytesTransferred, vnm[direction].X(bytesTransferred), text);
            base.BT(direction, bytesTransferred, text);
        }

        public override void NN(string connectionEvent, int statusCode, string description, string message) {
            // The message argument is not passed on to the owner.
            if (this.owner != null) this.owner.FireConnectionStatus(connectionEvent, statusCode, description);
        }

        public override void QB(int statusCode, string description) {
            if (this.owner != null) this.owner.FireConnected(statusCode, description);
        }

        public override void Qp(string field, string value) {
            // Headers reach the owner only while xtt is null; SetCookie below uses the same check.
            if (this.owner != null && xtt == null) this.owner.FireHeader(field, value);
        }

        public override void QE(string location, bool[] accept) {
            if (this.owner != null) this.owner.FireRedirect(location, accept);
        }

        public override void BW(string httpVersion, int statusCode, string description) {
            if (this.owner != null) this.owner.FireStatus(httpVersion, statusCode, description);
        }

        public override void WT(int direction) {
            if (this.owner != null) this.owner.FireStartTransfer(direction);
        }

        public override void WW(int direction) {
            if (this.owner != null) this.owner.FireEndTransfer(direction);
        }

        public override void jM(string name, string value, string expires, string domain, string path, bool secure) {
            if (this.owner != null && xtt == null) this.owner.FireSetCookie(name, value, expires, domain, path, secure);
        }

        public override void QQ(int statusCode, string description) {
            // The base handler runs before the owner hears of the disconnect.
            base.QQ(statusCode, description);
            if (this.owner != null) {
                this.owner.FireDisconnected(statusCode, description);
            }
        }

        public override void BS(int level, string message, string logType) {
            if (this.owner != null) {
                this.owner.FireLog(level, message, logType);
            }
        }

        private void PrepareCalendar() {
            // Recreates the calendar object if it was set to null, and calls calendar.n(this)
            // whenever calendar.q() is a different object, which happens after b(MQH) swaps in a
            // new instance.
            if (this.calendar == null)
                this.calendar = new MQH();
            if ((object)this.calendar.q() != (object)this)
                this.calendar.n(this);
        }

        /// <summary>
        /// An MQH object that contains VCALENDAR specific parameters.
        /// </summary>
        public MQH n() {
            return this.calendar;
        }

        /// <summary>
        /// An MQN object that contains report query filters.
        /// </summary>
        public MQN V() {
            return this.reportFilter;
        }

        /// <summary>
        /// An MQB object that contains recurrence information for an event.
        /// </summary>
        public MQB R() {
            return this.recurrence;
        }

        public MQo m() {
            return this.timeZones;
        }

        public eaa l() {
            // These getters return the live collections, so callers can change them without any
            // setter running; IsSavedStreamValid catches such changes by comparing against the
            // snapshots.
            return this.alarms;
        }

        public eaa o() {
            return this.eventAttributes;
        }

        public eaa u() {
            return this.freeBusy;
        }

        public eaa J() {
            return this.calendars;
        }

        public void b(MQH value) {
            // A null value is tolerated, because PrepareCalendar creates a new MQH at the next
            // request.
            this.calendar = value;
        }

        public void J(MQN value) {
            // If this is set to null, BuildCalendarQuery creates a new filter, while JH throws
            // error 704.
            this.reportFilter = value;
        }

        public void w(MQB value) {
            this.recurrence = value;
        }

        public void V(MQo value) {
            this.timeZones = value;
        }

        public string c() {
            return this.productId;
        }

        public void X(int value) {
            // Values outside 0..3 throw error 222 before anything changes; ParseEvent relies on
            // this setter to set the component type.
            if (value < 0 || value >= 4)
                throw new euS(222, "Invalid value for EventType.");
            // Each setter except JV clears savedEventStream, so the next send rebuilds the text
            // from the fields.
            this.savedEventStream = "";
            this.eventType = value;
        }

        public void m(int value) {
            this.savedEventStream = "";
            this.priority = value;
        }

        public void k(int value) {
            this.savedEventStream = "";
            this.sequence = value;
        }

        public void P(string value) {
            this.savedEventStream = "";
            this.attendee = value;
        }

        public void t(string value) {
            this.savedEventStream = "";
            this.categories = value;
        }

        public void u(string value) {
            this.savedEventStream = "";
            this.accessClass = value;
        }

        public void Y(string value) {
            this.savedEventStream = "";
            this.completedDate = value;
        }

        public void Cb(string value) {
            this.savedEventStream = "";
            this.creationDate = value;
        }

        public void CJ(string value) {
            this.savedEventStream = "";
            this.description = value;
        }

        public void Cw(string value) {
            this.savedEventStream = "";
            this.duration = value;
        }

        public void CV(string value) {
            this.savedEventStream = "";
            this.dueDate = value;
        }

        public void CX(string value) {
            this.savedEventStream = "";
            this.endDate = value;
        }

        public void Cm(string value) {
            this.savedEventStream = "";
            this.lastModified = value;
        }

        public void Ck(string value) {
            this.savedEventStream = "";
            this.location = value;
        }

        public void CP(string value) {
            this.savedEventStream = "";
            this.organizer = value;
        }

        public void Ct(string value) {
            this.savedEventStream = "";
            this.startDate = value;
        }

        public void Cu(string value) {
            this.savedEventStream = "";
            this.status = value;
        }

        public void CY(string value) {
            this.savedEventStream = "";
            this.summary = value;
        }

        public void Jb(string value) {
            this.savedEventStream = "";
            this.dateStamp = value;
        }

        public void JC(string value) {
            this.savedEventStream = "";
            this.transparency = value;
        }

        public void JJ(string value) {
            this.savedEventStream = "";
            this.uid = value;
        }

        public void Jw(string value) {
            this.savedEventStream = "";
            this.relatedTo = value;
        }

        public override void WS(string value) {
            this.savedEventStream = "";
            this.eventUrl = value;
        }

        public void JV(string value) {
            // Unlike the other setters, this keeps the saved stream, because an ETag does not
            // change the event's content.
            this.eTag = value;
        }

        /// <summary>
        /// Returns the type of event, 0 (VEVENT), 1 (VTODO), 2 (VJOURNAL) or 3 (VFREEBUSY).
        /// </summary>
        public int i() {
            return this.eventType;
        }

        /// <summary>
        /// Returns the event's priority.
        /// </summary>
        public int A() {
            return this.priority;
        }

        /// <summary>
        /// Returns the event sequence number.
        /// </summary>
        public int s() {
            return this.sequence;
        }

        public override string TD() {
            // Returns this class's eventUrl; code that needs the base class's own value calls
            // base.TD() explicitly.
            return this.eventUrl;
        }

        public string k() {
            // Empty unless a report item supplied a status line.
            return this.responseStatus;
        }

        public string z() {
            return this.attendee;
        }

        public string nt() {
            return this.categories;
        }

        public string nn() {
            return this.accessClass;
        }

        public string nG() {
            return this.completedDate;
        }

        public string nQ() {
            return this.creationDate;
        }

        public string nD() {
            return this.description;
        }

        public string nV() {
            return this.duration;
        }

        public string nR() {
            return this.dueDate;
        }

        public string nm() {
            return this.endDate;
        }

        public string nx() {
            return this.lastModified;
        }

        public string nl() {
            return this.location;
        }

        public string nB() {
            return this.organizer;
        }

        public string no() {
            return this.startDate;
        }

        public string nH() {
            return this.status;
        }

        public string nu() {
            return this.summary;
        }

        public string nJ() {
            return this.dateStamp;
        }

        public string nf() {
            return this.transparency;
        }

        public string nc() {
            return this.uid;
        }

        public string nE() {
            return this.eTag;
        }

        public string ny() {
            return this.relatedTo;
        }

        /// <summary>
        /// Creates a new calendar on the server with an extended MKCALENDAR request.
        /// </summary>
        public void V(string url, string calendarName, string calendarDescription) {
            // ResetResponse clears the previous request's URL, ETag and free/busy results, but
            // keeps the event fields.
            PrepareCalendar();
            ResetResponse();
            this.J(url, "MKCALENDAR", BuildMkCalendarRequest(calendarName, calendarDescription));
        }

        public void X(string url, int index) {
            PrepareCalendar();
            ResetResponse();
            // An index outside the list filled by JE throws error 202 before any request is made.
            if (index < 0 || index >= this.calendars.Count) {
                throw new euS(202, "Invalid Calendar index");
            }
            MQu selected = (MQu)this.calendars[index];
            // this.b() runs both before the request and, in the finally block, after it, even if
            // the request throws.
            this.b();
            try {
                // Registers a prefix through the same g call that TC uses for "D" and "C", so the
                // calendar-color element below can be qualified.
                this.g("I", "http://apple.com/ns/ical/");
                if (!euT.JD(selected.k())) {
                    MBJ displayName = new MBJ("displayname");
                    displayName.Wf(1);
                    displayName.WK(selected.k());
                    CJ(displayName);
                }
                if (!euT.JD(selected.V())) {
                    MBJ color = new MBJ("http://apple.com/ns/ical/", "calendar-color");
                    color.Wf(1);
                    color.WK(selected.V());
                    CJ(color);
                }
                base.Jw(url);
            } finally {
                this.b();
            }
        }

        public void JX(string url) {
            PrepareCalendar();
            // Unlike JN, this neither resets response state nor reads back the ETag.
            base.Jb(url);
        }

        public void Jm(string url) {
            PrepareCalendar();
            ResetResponse();
            Sb();
            // The content type is set to text/calendar before the body is chosen.
            this.go("text/calendar");
            this.b(Sn().Y());
            // A stream kept from the last GET or import is sent as it is if nothing has changed
            // since; otherwise the text is rebuilt from the fields. ResetResponse has already
            // cleared eventUrl, so a rebuilt stream has no URL line.
            if (IsSavedStreamValid())
                gp(euT.JN(this.savedEventStream));
            else
                gp(euT.JN(BuildEventStream()));
            base.WS(url);
            base.SL(5);
            // Reads the ETag header of the reply, or stores an empty string if there is none.
            UpdateETag();
        }

        public void Ja(string url) {
            // Same behaviour as Jm.
            Jm(url);
        }

        public void JI(string url) {
            PrepareCalendar();
            // ResetEvent clears every field first, so properties missing from the reply end up
            // empty and are not left over from earlier.
            ResetEvent();
            base.Ct(url);
            this.eventData = euT.JH(JZ());
            // ParseCalendar runs the setters, and the setters clear savedEventStream, so the
            // stream must be saved after parsing, not before.
            this.ParseCalendar(this.eventData, 1);
            SaveEventStream(euT.JH(JZ()));
        }

        public void Jk(string url) {
            PrepareCalendar();
            ResetEvent();
            Sb();
            base.WS(url);
            // It receives "OPTIONS" for this request and "" again in finally, so the value is not
            // left in place after an exception.
            It("OPTIONS");
            this.b(Sn().Y());
            try {
                gm(1);
            } finally {
                It("");
            }
        }

        public void JG(string url) {
            PrepareCalendar();
            ResetEvent();
            // The reply is a multistatus document; ProcessReportResponse fires one callback for
            // each response element in it.
            this.J(url, "REPORT", BuildCalendarQuery());
            ProcessReportResponse();
        }

        public void JH(string url) {
            PrepareCalendar();
            ResetEvent();
            // A free/busy query needs a start time. Without one, error 704 is thrown before any
            // request is sent.
            if (this.reportFilter == null || this.reportFilter.n().Length == 0) {
                throw new euS(704, "You must set a ReportFilter.StartDate before requesting a Free/Busy report.");
            }
            this.J(url, "REPORT", BuildFreeBusyQuery());
            this.eventData = euT.JH(JZ());
            // Mode 0 parses only the first component found, and collects its FREEBUSY lines into
            // the free/busy collection.
            ParseFreeBusyData(this.eventData);
            UpdateETag();
            // Fires one event-details callback for the whole free/busy reply, using the base URL
            // and status line.
            k(base.TD(), Jt(), nE(), this.eventData, nu());
        }

        public void k(string url, string method) {
            PrepareCalendar();
            // Passes the method through without resetting any event or response state.
            this.J(url, method);
        }

        public void q(string source, string destination) {
            PrepareCalendar();
            base.b(source, destination);
        }

        public void JL(string url) {
            // The XML content type is set before the request; JP does the same.
            base.go("text/xml; charset=\"utf-8\"");
            PrepareCalendar();
            base.Ck(url);
        }

        public void JP(string url) {
            base.go("text/xml; charset=\"utf-8\"");
            PrepareCalendar();
            base.Cm(url);
        }

        public void JN(string url) {
            PrepareCalendar();
            // Reads the ETag of the reply after the request.
            base.Jb(url);
            UpdateETag();
        }

        /// <summary>
        /// Gets a list of available calendars for the user at the given URL.
        /// </summary>
        public void JE(string url) {
            PrepareCalendar();
            // The caller's property list and depth are saved here, because the two discovery steps
            // replace them and the finally block must restore them.
            eaa savedProperties = new eaa();
            eaa properties = base.z();
            MLF reader = new MLF();
            MIy parser = new MIy(this.owner, new object());
            parser.GB(true);
            int depth = base.V();
            for (int p = 0; p < properties.Count; p++) savedProperties.Add(properties[p]);
            try {
                // Step one asks the given URL for current-user-principal and reads the href from
                // the reply.
                properties.Clear();
                properties.Add(new MBJ("current-user-principal"));
                base.JJ(url);
                parser.HH(euT.JH(JZ()));
                string principal = reader.X(parser, "/multistatus/response/propstat/prop/current-user-principal/href");

                properties.Clear();
                properties.Add(new MBJ("urn:ietf:params:xml:ns:caldav", "calendar-home-set"));
                // Step two asks the principal's URL, built from the scheme and host of url, for
                // calendar-home-set.
                base.JJ(this.CombineUrl(url, principal));
                // The parser is reset and reconfigured before each new document, in the same way
                // as before the first parse.
                parser.LD();
                parser.GB(true);
                parser.HH(euT.JH(JZ()));
                string homeSet = reader.X(parser, "/multistatus/response/propstat/prop/calendar-home-set/href");

                properties.Clear();
                for (int p = 0; p < savedProperties.Count; p++) properties.Add(savedProperties[p]);
                // Step three restores the caller's property list so those properties come back for
                // each calendar, and requests the home set with depth 2.
                this.J(2);
                base.JJ(this.CombineUrl(url, homeSet));
                parser.LD();
                parser.GB(true);
                parser.HH(euT.JH(JZ()));

                // The previous list is cleared only after all three replies have arrived, so a
                // failure in an earlier step leaves it unchanged.
                this.calendars.Clear();
                if (!parser.GQ("/multistatus"))
                    throw new euS(202, "Invalid response received");
                parser.GC("/multistatus");
                int responseCount = parser.Wi();
                // The response paths are 1-based; only responses whose resourcetype contains a
                // calendar element are kept.
                for (int p = 1; p <= responseCount; p++) {
                    string response = "/multistatus/response[" + p.ToString() + "]";
                    if (parser.GQ(response + "/propstat/prop/resourcetype/calendar")) {
                        MQu found = new MQu();
                        found.b("href", this.ResolveUrl(url, reader.X(parser, response + "/href")));
                        parser.GC(response + "/propstat/prop");
                        eaa children = parser.Lj();
                        for (int c = 0; c < children.Count; c++) {
                            MIB property = (MIB)children[c];
                            // Only child properties whose s() is at most 0 are copied into the
                            // entry, stored under property.b() with value property.k().
                            if (property.s() <= 0) {
                                found.b(property.b(), property.k());
                            }
                        }
                        this.calendars.Add(found);
                    }
                }
            } finally {
                // Runs on success and on failure, so the caller's properties and depth always come
                // back.
                properties.Clear();
                for (int p = 0; p < savedProperties.Count; p++) properties.Add(savedProperties[p]);
                this.J(depth);
            }
        }

        public override void BO(string url, string method, string data) {
            // Every request made through this override starts from a cleared event.
            PrepareCalendar();
            ResetEvent();
            base.BO(url, method, data);
        }

        /// <summary>
        /// Returns the iTIP event as a string.
        /// </summary>
        public string ni() {                        /* calendar event to send */
            // If the saved stream has no METHOD line, one is inserted and the result is saved
            // again, which takes fresh snapshots.
            if (IsSavedStreamValid()) {
                if (this.savedEventStream.IndexOf("METHOD:", StringComparison.Ordinal) == -1) {
                    string strTag = "BEGIN:VCALENDAR";
                    int nIndex = this.savedEventStream.IndexOf(strTag, StringComparison.Ordinal);
                    if (nIndex == -1)
                        throw new euS(704, "Unable to export this calendar. Missing BEGIN:VCALENDAR.");
                    // The cut position is nIndex plus the length of BEGIN:VCALENDAR, so CRLF and
                    // METHOD:REQUEST are placed straight after that tag and before the rest of the
                    // stream.
                    string stream = euT.Sy(this.savedEventStream, 0, nIndex + strTag.Length);
                    stream += "\r\nMETHOD:REQUEST";
                    stream += euT.JC(this.savedEventStream, nIndex + strTag.Length);
                    SaveEventStream(stream);
                }
                return this.savedEventStream;
            }
            else {
                // Without a valid saved stream, the text is built from the fields with
                // METHOD:REQUEST in the header; it is stored in eventData but not kept as a saved
                // stream.
                this.eventData = BuildEventStream(true);
                return this.eventData;
            }
        }

        public void Jf(string cICalendar) {       /* calendar event to send */
            // Parses the text in mode 1, so event-details callbacks fire for each component, and
            // then saves the text after the setters have run.
            this.eventData = cICalendar;
            this.ParseCalendar(cICalendar, 1);
            SaveEventStream(cICalendar);
        }

        /// <summary>
        /// Adds an MQa object to the list of attributes to set for the event to be created.
        /// </summary>
        /// <param name="name">Name of the attribute to set.</param>
        /// <param name="value">Value of the attribute to set.</param>
        public void P(string name, string value) {
            // Attributes build up: ResetEvent never clears this list, duplicate names are kept,
            // and WriteEvent writes each one.
            this.savedEventStream = "";
            if (this.eventAttributes == null)
                this.eventAttributes = new eaa();
            this.eventAttributes.Add(new MQa(name, value));
        }

        public override void TC() {
            // The base reset runs first, then response and event state, the report filter, the D
            // and C prefixes and the defaults are reset.
            base.TC();
            gK(true);
            base.Wp(60);
            ResetResponse();
            ResetEvent();
            this.reportFilter = new MQN();
            this.g("D", "DAV:");
            this.g("C", "urn:ietf:params:xml:ns:caldav");
            this.maxInstances = 0;
            this.maxAttendeesPerInstance = 0;
            this.maxResourceSize = 0;
            this.preferredLanguage = "";
            this.maxDateTime = "";
            this.minDateTime = "";
            this.calendarContentType = "text/calendar";
            this.version = "2.0";
            // c() returns this value, and it is written as PRODID in every calendar header and
            // timezone block.
            this.productId = "Sample Vendor IPWorks CalDAV Component - www.samplevendor.example";
            this.expandRecurringEvents = false;
            if (this.calendarBuilder == null) {
                this.calendarBuilder = new euH();
            }
            // calendarBuilder is created if needed and then gets the same vS() call that
            // StartCalendar makes.
            this.calendarBuilder.vS();
            this.IQ(0L);
        }

        private void ResetResponse() {
            // Clears only the results of a request. The event fields, alarms and time zones are
            // left in place.
            this.responseStatus = "";
            this.eventUrl = "";
            this.eventData = "";
            this.eTag = "";
            this.freeBusy = new eaa();
            this.serverProductId = "";
            this.serverVersion = "";
        }

        private void ResetEvent() {
            // Clears every event field and then the response state. Event attributes, relatedTo,
            // the calendar list and the report filter are left in place.
            this.serverProductId = "";
            this.serverVersion = "";
            this.savedEventStream = "";
            this.freeBusy = new eaa();
            this.alarms = new eaa();
            this.timeZones = new MQo();
            this.version = "2.0";
            this.serverProductId = "";
            this.attendee = "";
            this.categories = "";
            this.accessClass = "";
            this.completedDate = "";
            this.creationDate = "";
            this.description = "";
            this.dueDate = "";
            this.endDate = "";
            this.lastModified = "";
            this.location = "";
            this.organizer = "";
            this.recurrence = new MQB();
            this.startDate = "";
            this.status = "";
            this.summary = "";
            this.dateStamp = "";
            this.transparency = "";
            this.uid = "";
            this.duration = "";
            this.eventType = 0;
            this.sequence = 0;
            this.priority = 0;
            this.ResetResponse();
        }

        //private helper functions
        /// <summary>
        /// Creates an extended MKCALENDAR request to create a new calendar on the server.
        /// </summary>
        private string BuildMkCalendarRequest(string strCalName, string strCalDesc) {
            // The prefixes come from TT and GetCalDavPrefix, so element names match the prefixes
            // the caller registered.
            euH oH = new euH();
            string szDavNS = this.TT();
            string szCalDAVNS = GetCalDavPrefix();

            oH.aj("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            // The value of base.i() is appended inside the root tag; the query builders do the
            // same.
            oH.aj("\r\n<" + szCalDAVNS + "mkcalendar" + base.i() + ">\r\n");
            oH.aj("<" + szDavNS + "set>\r\n<" + szDavNS + "prop>\r\n");

            // The display name and description are XML-escaped, but the date-time limits are
            // written as given.
            if (!euT.JD(strCalName)) V(oH, szDavNS, "displayname", XmlEscape(strCalName));

            if (!euT.JD(strCalDesc)) {
                // The description gets an xml:lang attribute, which is "en" when preferredLanguage
                // is empty.
                string propAttrs = "xml:lang=\"" + (this.preferredLanguage.Length == 0 ? "en" : this.preferredLanguage) + "\"";
                q(oH, szCalDAVNS, "calendar-description", XmlEscape(strCalDesc), propAttrs);
            }

            // When TO() is true, the time zones are wrapped in a small VCALENDAR with PRODID and
            // VERSION, inside a CDATA section.
            if (this.timeZones.TO()) {
                oH.aj("<" + szCalDAVNS + "calendar-timezone><![CDATA[");
                w(oH, "BEGIN", "VCALENDAR");
                w(oH, "PRODID", c());
                w(oH, "VERSION", this.version);
                oH.aj(this.timeZones.Tx());
                w(oH, "END", "VCALENDAR");
                oH.aj("]]></" + szCalDAVNS + "calendar-timezone>\r\n");
            }

            // TC sets the content type to text/calendar, so this element is written unless that
            // value has been cleared.
            if (this.calendarContentType.Length > 0) {
                string dataAttrs = "version=\"" + this.version + "\" content-type=\"" + this.calendarContentType + "\"";
                oH.aj("<" + szCalDAVNS + "supported-calendar-data>\r\n");
                q(oH, szCalDAVNS, "calendar-data", "", dataAttrs);
                oH.aj("</" + szCalDAVNS + "supported-calendar-data>\r\n");
            }

            // Zero means "no limit", so a zero value is left out of the body.
            if (this.maxInstances > 0)
                w(oH, szCalDAVNS, "max-instances", this.maxInstances);
            if (this.maxResourceSize > 0)
                w(oH, szCalDAVNS, "max-resource-size", this.maxResourceSize);
            if (this.maxAttendeesPerInstance > 0)
                w(oH, szCalDAVNS, "max-attendees-per-instance", this.maxAttendeesPerInstance);
            if (this.maxDateTime.Length > 0)
                V(oH, szCalDAVNS, "max-date-time", this.maxDateTime);
            if (this.minDateTime.Length > 0)
                V(oH, szCalDAVNS, "min-date-time", this.minDateTime);

            oH.aj("</" + szDavNS + "prop>\r\n</" + szDavNS + "set>\r\n</" + szCalDAVNS + "mkcalendar>\r\n");

            return oH.vT();
        }

        private string BuildCalendarQuery() {
            // Builds a calendar-query whose prop section and filter depend on the report filter's
            // type z(), its R() flag and its date ranges.
            euH ol = new euH();
            string szDavNS = this.TT();
            string szCalDAVNS = GetCalDavPrefix();
            ol.aj("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<" + szCalDAVNS + "calendar-query" + base.i() + ">\r\n");

            b(ol, szDavNS, "prop");

            if (this.reportFilter == null)
                this.reportFilter = new MQN();
            string szStart = this.reportFilter.n();
            string szEnd = this.reportFilter.c();
            string szExpandStart = this.reportFilter.s();
            string szExpandEnd = this.reportFilter.i();
            string szAlarmStart = this.reportFilter.m();
            string szAlarmEnd = this.reportFilter.V();

            // For type 3 with R() set and a start or end time, the free/busy set is limited to the
            // same range that is used for filtering.
            if (this.reportFilter.z() == 3 && this.reportFilter.R() && (szStart.Length > 0 || szEnd.Length > 0)) {
                /* make sure we time-range limit the freebusy set expansion! */
                b(ol, szCalDAVNS, "calendar-data");
                this.WriteTimeRange(ol, szCalDAVNS, "limit-freebusy-set", szStart, szEnd);
                q(ol, szCalDAVNS, "calendar-data");
            }
            else if (szExpandStart.Length > 0 || szExpandEnd.Length > 0) {
                // Recurrence ranges go inside calendar-data, so they need R() to be true;
                // otherwise error 704 is thrown.
                if (!this.reportFilter.R())
                    throw new euS(704, "The ReturnCalendarData field must be true when filtering by Recurrence dates.");
                b(ol, szCalDAVNS, "calendar-data");
                this.WriteTimeRange(ol, szCalDAVNS, this.expandRecurringEvents ? "expand" : "limit-recurrence-set", szExpandStart, szExpandEnd);
                q(ol, szCalDAVNS, "calendar-data");
            }
            else {
                // In the plain case only getetag is requested, plus calendar-data when R() is
                // true.
                V(ol, szDavNS, "getetag", "");

                if (this.reportFilter.R()) {
                    V(ol, szCalDAVNS, "calendar-data", "");
                }
            }

            q(ol, szDavNS, "prop");

            b(ol, szCalDAVNS, "filter");

            J(ol, szCalDAVNS, "comp-filter", "name=\"VCALENDAR\"");

            // Type 4 adds no inner comp-filter; 0 gives VEVENT, 1 VTODO, 2 VJOURNAL and 3
            // VFREEBUSY.
            if (this.reportFilter.z() != 4) {  /* all components, no filter */
                ol.aj("<" + szCalDAVNS + "comp-filter name=\"");
                switch (this.reportFilter.z()) {
                    case 0: ol.aj("VEVENT"); break; /* VEVENTs */
                    case 1: ol.aj("VTODO"); break; /* VTODOs */
                    case 3: ol.aj("VFREEBUSY"); break; /* VFREEBUSYs */
                    case 2: ol.aj("VJOURNAL"); break; /* VJOURNALs */
                }
                ol.aj("\">\r\n");
            }

            // This time-range sits inside the inner comp-filter, or directly inside the VCALENDAR
            // filter for type 4.
            this.WriteTimeRange(ol, szCalDAVNS, "time-range", szStart, szEnd);

            // Alarm ranges get their own nested VALARM comp-filter.
            if (szAlarmStart.Length > 0 || szAlarmEnd.Length > 0) {
                J(ol, szCalDAVNS, "comp-filter", "name=\"VALARM\"");
                this.WriteTimeRange(ol, szCalDAVNS, "time-range", szAlarmStart, szAlarmEnd);
                q(ol, szCalDAVNS, "comp-filter");
            }

            if (this.reportFilter.q().Length > 0) {
                J(ol, szCalDAVNS, "prop-filter", "name=\"UID\"");
                V(ol, szCalDAVNS, "text-match", XmlEscape(this.reportFilter.q()));
                q(ol, szCalDAVNS, "prop-filter");
            }

            if (this.reportFilter.o().Length > 0) {
                // LR() is called before the loop, which then reads uzp[p] and e[p] with the same
                // index.
                this.reportFilter.LR();  //make sure arrays are same length

                for (int p = 0; p < this.reportFilter.uzp.Count; p++) {
                    string tag = "name=\"" + (string)this.reportFilter.uzp[p] + "\"";
                    string lDesc = (string)this.reportFilter.e[p];

                    // A property with match text gets a text-match element; one without becomes an
                    // empty prop-filter, which only checks that the property is present.
                    if (lDesc.Length > 0) {
                        J(ol, szCalDAVNS, "prop-filter", tag);
                        V(ol, szCalDAVNS, "text-match", XmlEscape(lDesc));
                        q(ol, szCalDAVNS, "prop-filter");
                    }
                    else {
                        q(ol, szCalDAVNS, "prop-filter", "", tag);
                    }
                }
            }

            // Closes the inner comp-filter only when one was opened above; the next line closes
            // the VCALENDAR filter.
            if (this.reportFilter.z() != 4) { //close comp-filter we added for VEVENT, VTODO etc (only if we put it there!)
                q(ol, szCalDAVNS, "comp-filter");
            }
            q(ol, szCalDAVNS, "comp-filter");
            q(ol, szCalDAVNS, "filter");

            // The text from t() is appended as it is, after the filter and before the closing tag.
            ol.aj(this.reportFilter.t());

            q(ol, szCalDAVNS, "calendar-query");

            return ol.vT();
        }

        private string GetCalDavPrefix() {
            // Returns "C:" unless an entry in wyh for the CalDAV namespace has a prefix that is
            // not empty and not "C"; if there are several, the last one wins.
            string nC = "C:";

            for (int p = 0; p < this.wyh.Count; p++) {
                MIr op = (MIr)this.wyh[p];
                if (op.V().Equals("urn:ietf:params:xml:ns:caldav") && op.X().Length > 0 && !op.X().Equals("C"))
                    nC = ((MIr)this.wyh[p]).X() + ":";
            }

            return nC;
        }

        protected internal override string TT() {
            // Same rule as GetCalDavPrefix, for the DAV: namespace and the default "D:".
            string nC = "D:"; //default name we set

            for (int p = 0; p < this.wyh.Count; p++) {
                MIr op = (MIr)this.wyh[p];
                if (op.V().Equals("DAV:") && op.X().Length > 0 && !op.X().Equals("D")) //if default has been overridden by user..
                    nC = ((MIr)this.wyh[p]).X() + ":";  //return the overridden prefix so tag names match
            }

            return nC;
        }

        private void WriteTimeRange(euH ol, string h, string tag, string val1, string val2) {
            // Writes nothing if both ends are empty. For example, an end time alone gives the
            // attributes ' end="E"', and q skips its own space because the string already starts
            // with one.
            if (val1.Length == 0 && val2.Length == 0)
                return;
            string szVal = "";

            if (val1.Length > 0)
                szVal = "start=\"" + val1 + "\"";
            if (val2.Length > 0)
                szVal = szVal + " end=\"" + val2 + "\"";

            q(ol, h, tag, "", szVal);
        }

        private string BuildFreeBusyQuery() {
            // Only the report filter's start and end times go into the body.
            euH ol = new euH();
            string h = GetCalDavPrefix();

            ol.aj("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            ol.aj("\r\n<" + h + "free-busy-query" + base.i() + ">\r\n");

            this.WriteTimeRange(ol, h, "time-range", this.reportFilter.n(), this.reportFilter.c());

            q(ol, h, "free-busy-query");

            return ol.vT();
        }

        protected internal override void TW() {
            // Adds the D and C prefixes only for namespaces not already in wyh, so prefixes the
            // caller registered are kept.
            bool hasDav = false; //assume not defined
            bool hasCalDav = false;

            //if default namespaces are not redefined, set them to be DAV:= D: and urn:ietf:params:xml:ns:caldav C:
            for (int p = 0; p < this.wyh.Count; p++) {
                MIr op = (MIr)this.wyh[p];
                if ("DAV:".Equals(op.V()))
                    hasDav = true;
                if ("urn:ietf:params:xml:ns:caldav".Equals(op.V()))
                    hasCalDav = true;
            }
            if (!hasDav) // if they dont exist, set defaults
                this.wyh.Add(new MIr("DAV:", "D"));
            if (!hasCalDav)
                this.wyh.Add(new MIr("urn:ietf:params:xml:ns:caldav", "C"));
        }

        private string BuildEventStream() {
            return this.BuildEventStream(false);
        }

        private string BuildEventStream(bool add) {
            euH dt = new euH();

            // The header, one component and the footer are written in that order.
            this.WriteCalendarHeader(dt, add);

            WriteEvent(dt);

            WriteCalendarFooter(dt);

            return dt.vT();
        }

        private void WriteCalendarHeader(euH dt, bool bR) {
            // Also sets the request content type to text/calendar, including when the
            // StartCalendar setting calls it.
            if (this.recurrence == null) this.recurrence = new MQB();
            base.go("text/calendar");
            w(dt, "BEGIN", "VCALENDAR");

            w(dt, "PRODID", c());

            w(dt, "VERSION", this.version);

            if (bR) {
                w(dt, "METHOD", "REQUEST");
            }

            // Time zones are written after VERSION and before the component.
            if (this.timeZones != null) {
                dt.aj(this.timeZones.Tx());
            }
        }

        private void WriteEvent(euH dt) {
            // A type outside 0..3 keeps the VEVENT default; type 3 throws error 222.
            string szItem = "VEVENT";

            switch (this.i()) {
                case 0: //VEVENTs
                    szItem = "VEVENT";
                    break;
                case 2: //VJOURNALs
                    szItem = "VJOURNAL";
                    break;
                case 1: //VTODOs
                    szItem = "VTODO";
                    break;
                case 3: //VFREEBUSYs
                    throw new euS(222, "You cannot Put VFREEBUSY events.");
            }

            w(dt, "BEGIN", szItem);
            w(dt, "UID", nc());
            // If euT.JD reports the stored DTSTAMP as missing, a value from MHL.c().d("") is
            // written instead.
            if (euT.JD(nJ())) {
                w(dt, "DTSTAMP", MHL.c().d(""));
            }
            else {
                w(dt, "DTSTAMP", nJ());
            }

            w(dt, "DTSTART", no());
            this.WriteListProperty(dt, "ATTENDEE", this.z());
            w(dt, "CATEGORIES", nt());
            w(dt, "CLASS", nn());
            w(dt, "COMPLETED", nG());
            w(dt, "CREATED", nQ());
            w(dt, "DESCRIPTION", nD());
            w(dt, "DURATION", nV());
            w(dt, "DUE", nR());
            w(dt, "DTEND", nm());
            w(dt, "LAST-MODIFIED", nx());
            w(dt, "LOCATION", nl());
            w(dt, "ORGANIZER", nB());
            // Priority and sequence are always written, because a number never turns into an empty
            // string; 0 gives "PRIORITY:0".
            i(dt, "PRIORITY", A());
            w(dt, "RDATE", this.recurrence.R());

            // EXDATE values and their attribute pieces are paired by their position in the two
            // comma-separated lists.
            this.WriteListProperty(dt, "EXDATE", this.recurrence.l(), this.recurrence.m()); /* comma delim values, with their params*/
            w(dt, "EXRULE", this.recurrence.c());
            w(dt, "RECURRENCE-ID", this.recurrence.b());
            w(dt, "RRULE", this.recurrence.F());
            i(dt, "SEQUENCE", s());
            w(dt, "STATUS", nH());
            w(dt, "SUMMARY", nu());
            w(dt, "TRANSP", nf());
            w(dt, "URL", this.eventUrl);
            w(dt, "RELATED-TO", this.relatedTo);

            /* Write alarms & attributes */

            if (this.alarms == null) this.alarms = new eaa();
            if (this.eventAttributes == null) this.eventAttributes = new eaa();

            // Each alarm contributes its own ready-made text from Y().
            for (int p = 0; p < this.alarms.Count; p++) {
                MQV ob = (MQV)this.alarms[p];
                dt.aj(ob.Y());
            }

            // Each attribute is written with its name, value and the parameters from h(); an
            // attribute with an empty value is skipped.
            for (int p = 0; p < this.eventAttributes.Count; p++) {
                MQa oy = (MQa)this.eventAttributes[p];
                m(dt, oy.b(), oy.X(), oy.h());
            }

            w(dt, "END", szItem);
        }

        private void WriteCalendarFooter(euH dt) {
            w(dt, "END", "VCALENDAR");
        }

        private void WriteListProperty(euH dt, string p, string val) {
            this.WriteListProperty(dt, p, val, "");
        }

        private void WriteListProperty(euH dt, string p, string val, string szAttrib) {
            // Null or empty input writes nothing. Otherwise each comma-separated value becomes its
            // own line, with the attribute piece at the same position; once the attribute pieces
            // run out, the remaining lines get none.
            if (val == null || val.Length <= 0)
                return;

            string ot = "";
            string ve = "";
            int nm = 0; int nw = 0;

            do {
                nm = val.IndexOf(",", StringComparison.Ordinal);

                if (nm > 0) {
                    ot = euT.Sy(val, 0, nm);
                    val = euT.JC(val, nm + 1); //trim it out

                    nw = szAttrib.IndexOf(",", StringComparison.Ordinal);
                    if (nw >= 0) {
                        ve = euT.Sy(szAttrib, 0, nw);
                        szAttrib = euT.JC(szAttrib, nw + 1);
                    }
                    else {
                        ve = szAttrib;
                        szAttrib = "";
                    }
                }
                else {
                    ot = val;
                    val = "";
                    ve = szAttrib;
                    szAttrib = "";
                }

                m(dt, p, ot, ve);

            } while (nm > 0);
        }

        /// <summary>
        /// Reads and processes the server's multistatus response and fires an event for each item.
        /// </summary>
        private void ProcessReportResponse() {
            // An empty body is reported through FireError with code 701, without throwing.
            if (JZ().Length == 0) {
                FireError(701, "Calendar is empty.");
            }
            else {
                MLF oQ = new MLF();
                MIy oB = new MIy(this.owner, new object());

                oB.GB(true);
                oB.HL(true);

                oB.HH(euT.JH(JZ()));

                oB.GC("/"); //must (re)set current tag - default currenttag is empty.

                // The root name is only checked for containing "multistatus", so a
                // namespace-prefixed root name also passes.
                if (oB.WR().IndexOf("multistatus", StringComparison.Ordinal) == -1)
                    throw new euS(700, "Unrecognized response.");

                int ne = oB.Wi();

                // The response index mC is 0-based, as used by the "[%i]" paths.
                for (int mC = 0; mC < ne; mC++) {
                    // Runs before the fields are filled, because ResetEvent also clears eventUrl,
                    // responseStatus, eTag and eventData.
                    ResetEvent();
                    this.eventUrl = this.ResolveUrl(base.TD(), oQ.h(oB, "/multistatus/[%i]/href", mC));
                    this.responseStatus = oQ.h(oB, "/multistatus/[%i]/propstat/status", mC);
                    JV(oQ.h(oB, "/multistatus/[%i]/propstat/prop/getetag", mC));
                    this.eventData = oQ.h(oB, "/multistatus/[%i]/propstat/prop/calendar-data", mC);
                    // If propstat has no status, the response-level status is used.
                    if (this.responseStatus.Length == 0) {
                        this.responseStatus = oQ.h(oB, "/multistatus/[%i]/status", mC);
                    }

                    // An item with calendar-data fires one callback per component; an item without
                    // fires a single callback with an empty summary.
                    if (this.eventData.Length > 0)
                        this.ParseCalendar(this.eventData, 1);
                    else
                        k(TD(), k(), nE(), this.eventData, "");
                    this.TQ();
                }
            }
        }

        /// <summary>
        /// Reads the given element and fills the event properties from it.
        /// </summary>
        private void ParseEvent(MIy oB, string tF) {
            // Clears recurrence, alarms and attendee for each component, but keeps the free/busy
            // list, so FREEBUSY lines from several components build up.
            MLF oQ = new MLF();

            this.recurrence = new MQB();
            this.alarms = new eaa();
            this.P("");
            if (this.freeBusy == null) this.freeBusy = new eaa();
            this.X(0);	//Allow VEVENTs to be the default EventType.

            oB.GC(tF);  //set the tag we are parsing
            string tagName = oB.WR();
            // An element that is not one of the four component types returns here, after the
            // resets above and with the type left at 0.
            if (euT.JJ(tagName, "VEVENT")) this.X(0);
            else if (euT.JJ(tagName, "VTODO")) this.X(1);
            else if (euT.JJ(tagName, "VJOURNAL")) this.X(2);
            else if (euT.JJ(tagName, "VFREEBUSY")) this.X(3);
            else return;

            // PRIORITY and SEQUENCE text is converted with oQ.F before it is stored.
            this.m(oQ.F(oQ.o(oB, tF, "/PRIORITY")));
            k(oQ.F(oQ.o(oB, tF, "/SEQUENCE")));
            t(oQ.o(oB, tF, "/CATEGORIES"));
            u(oQ.o(oB, tF, "/CLASS"));
            Y(oQ.o(oB, tF, "/COMPLETED"));
            Cb(oQ.o(oB, tF, "/CREATED"));
            CJ(oQ.o(oB, tF, "/DESCRIPTION"));
            Cw(oQ.o(oB, tF, "/DURATION"));
            CV(oQ.o(oB, tF, "/DUE"));
            CX(oQ.o(oB, tF, "/DTEND"));
            Cm(oQ.o(oB, tF, "/LAST-MODIFIED"));
            Ck(oQ.o(oB, tF, "/LOCATION"));
            CP(oQ.o(oB, tF, "/ORGANIZER"));

            this.recurrence.s(oQ.o(oB, tF, "/RDATE"));
            this.recurrence.l(oQ.o(oB, tF, "/EXRULE"));
            this.recurrence.c(oQ.o(oB, tF, "/RECURRENCE-ID"));
            this.recurrence.b(oQ.o(oB, tF, "/RRULE"));

            Ct(oQ.o(oB, tF, "/DTSTART"));
            Cu(oQ.o(oB, tF, "/STATUS"));
            CY(oQ.o(oB, tF, "/SUMMARY"));
            Jb(oQ.o(oB, tF, "/DTSTAMP"));
            JC(oQ.o(oB, tF, "/TRANSP"));
            JJ(oQ.o(oB, tF, "/UID"));
            // Assigned directly, so a component without a URL property leaves eventUrl empty.
            this.eventUrl = oQ.o(oB, tF, "/URL");
            Jw(oQ.o(oB, tF, "/RELATED-TO"));

            oB.GC(tF);
            int ob = oB.Wi();	//Enumerate through the child tags.

            // The child loop uses 1-based paths and handles VALARM, FREEBUSY, ATTENDEE and EXDATE
            // children; other children are ignored.
            for (int p = 1; p <= ob; p++) {
                oB.GC(tF + "/[" + p.ToString() + "]");
                if (oB.WR().Equals("VALARM")) {
                    MQV oH = new MQV();
                    oH.V(oB, tF + "/[" + p.ToString() + "]");
                    this.alarms.Add(oH);
                }
                else if (oB.WR().Equals("FREEBUSY")) {
                    //for each FREEBUSY element, add to freebusy collection.
                    string val = oB.Wc();
                    // The FBTYPE parameter and the line's content are stored as a pair and also
                    // fired straight away to the owner.
                    string oL = oB.HO("FBTYPE");
                    this.freeBusy.Add(new StringPair(oL, val));
                    this.V(oL, val);
                }
                else if (oB.WR().Equals("ATTENDEE") && oB.Wc().Length > 0) {
                    //for each ATTENDEE element, add the address in the content to the list.
                    if (this.attendee.Length > 0) this.attendee += ",";
                    // Each entry becomes oB.HW(a)=oB.HS(a) for each of oB.Ls() entries, joined by
                    // ";" and ending with ":", followed by the content. Several attendees are
                    // separated by commas.
                    if (this.attendeeFormat == 1) {
                        for (int a = 0; a < oB.Ls(); a++) {
                            this.attendee = this.attendee + oB.HW(a) + "=" + oB.HS(a);
                            this.attendee += (a == oB.Ls() - 1) ? ":" : ";";
                        }
                    }
                    this.attendee += oB.Wc();
                }
                else if (oB.WR().Equals("EXDATE") && oB.Wc().Length > 0) {
                    // EXDATE lines are combined into one comma-separated list on the recurrence
                    // object.
                    string val = this.recurrence.l();

                    if (val != null && val.Length > 0) val += ",";

                    val += oB.Wc();

                    this.recurrence.R(val);
                }
            }
        }

        private void ParseFreeBusyData(string data) {
            // Mode 0 handles only the first component found.
            this.ParseCalendar(data, 0);
        }

        private void ParseCalendar(string data, int mode) {
            // The iCalendar text is turned into XML before it is parsed, so the XML path lookups
            // below can be used.
            string xml = ConvertToXml(data);
            if (S) {
                this.BT(0, 0L, euT.JN(xml));
            }
            MIy oB = new MIy(this.owner, new object());
            oB.HL(true);
            oB.GB(true);
            oB.HH(xml);
            // Time zones are loaded from the whole document before any component is read.
            this.timeZones.b(oB);
            MLF oQ = new MLF();
            this.serverProductId = oQ.X(oB, "/VCALENDAR/PRODID");
            this.version = oQ.X(oB, "/VCALENDAR/VERSION");
            // A missing VERSION falls back to "2.0".
            if (this.version.Length == 0) this.version = "2.0";
            // Mode 0 looks for VEVENT, VTODO, VJOURNAL and VFREEBUSY in that order and parses only
            // the first one present.
            if (mode == 0) {
                this.X(0);
                string szItem = "";
                if (oB.GQ("/VCALENDAR/VEVENT")) szItem = "/VCALENDAR/VEVENT";
                else if (oB.GQ("/VCALENDAR/VTODO")) szItem = "/VCALENDAR/VTODO";
                else if (oB.GQ("/VCALENDAR/VJOURNAL")) szItem = "/VCALENDAR/VJOURNAL";
                else if (oB.GQ("/VCALENDAR/VFREEBUSY")) szItem = "/VCALENDAR/VFREEBUSY";
                else {
                    return; //unknown child type
                }
                ParseEvent(oB, szItem);
            }
            else if (mode == 1) {
                // Status, ETag, data and base URL are captured before the loop, because ParseEvent
                // overwrites the fields they come from. The ETag from a header is preferred, and
                // the earlier value is kept when there is no header.
                string previousETag = nE();
                UpdateETag();
                string itemStatus = k().Length > 0 ? k() : Jt();
                string itemETag = nE().Length > 0 ? nE() : previousETag;
                string itemData = this.eventData;
                string baseUrl = this.eventUrl.Length > 0 ? this.eventUrl : base.TD();
                oB.GC("/VCALENDAR");
                int count = oB.Wi();
                for (int p = 1; p <= count; p++) {
                    string path = "/VCALENDAR/[" + p.ToString() + "]";
                    oB.GC(path);
                    string tagName = oB.WR();
                    if (euT.JJ(tagName, "VEVENT") || euT.JJ(tagName, "VTODO") || euT.JJ(tagName, "VJOURNAL") || euT.JJ(tagName, "VFREEBUSY")) {
                        // Without S, each callback gets the whole calendar text; with S, it gets
                        // oB.LH() for that component.
                        if (S) itemData = oB.LH();
                        ParseEvent(oB, path);
                        // A component with its own URL property reports that URL; otherwise the
                        // captured base URL is used.
                        k(this.eventUrl.Length > 0 ? this.eventUrl : baseUrl, itemStatus, itemETag, itemData, nu());
                    }
                }
            }
        }

        private string ConvertToXml(string data) {
            // Rewrites iCalendar lines as XML: BEGIN and END lines become opening and closing
            // tags, and any other line becomes one element with attributes.
            euH xml = new euH();
            eaa lines = new eaa();
            eaT normalized = new eaT();
            for (int p = 0; p < data.Length; p++) {
                // Line endings are made CRLF: a lone LF gets a CR in front of it, except at
                // position 0, and a lone CR gets an LF after it.
                if (p > 0 && data[p] == '\n' && data[p - 1] != '\r') normalized.aj('\r');
                normalized.aj(data[p]);
                if (data[p] == '\r' && (p == data.Length - 1 || data[p + 1] != '\n')) normalized.aj('\n');
            }
            // MWg.g fills the list with one MBS entry per line of the normalized text.
            MWg.g(lines, normalized.Y());
            for (int p = 0; p < lines.Count; p++) {
                MBS line = (MBS)lines[p];
                if (line.q("BEGIN")) {
                    xml.aj("<" + line.X() + ">\r\n");
                }
                else if (line.q("END")) {
                    xml.aj("</" + line.X() + ">\r\n");
                }
                else {
                    // line.V() is split on ";". The first piece is the element name and each later
                    // piece becomes an attribute; for example "ATTENDEE;ROLE=CHAIR" gives
                    // <ATTENDEE ROLE="CHAIR">.
                    eaH tokens = new eaH(line.V(), ";");
                    string tagName = tokens.i();
                    string attributes = "";
                    while (tokens.h()) {
                        string attribute = tokens.i();
                        string[] parts = euT.h(attribute, "=", false, false);
                        if (parts.Length == 2) {
                            // Folded "CRLF plus space" sequences are removed and the value is
                            // escaped. A piece with "=" that does not split into two parts gets an
                            // empty value, and a piece without "=" is added bare.
                            attribute = parts[0] + "=\"" + XmlEscape(parts[1].Replace("\r\n ", "")) + "\"";
                        }
                        else if (parts.Length == 1 && attribute.Contains("=")) {
                            attribute = parts[0] + "=\"\"";
                        }
                        attributes = attributes + " " + attribute;
                    }
                    xml.aj("<" + tagName + attributes + ">");
                    // The element text is line.X(), with the same unfolding and escaping applied.
                    xml.aj(XmlEscape(line.X().Replace("\r\n ", "")));
                    xml.aj("</" + tagName + ">\r\n");
                }
            }
            return xml.vT();
        }

        private void UpdateETag() {
            // Looks up the ETag header in viu; if there is none, the stored ETag becomes empty
            // instead of keeping an old value.
            MBS header = MWg.m(viu, "ETag");
            if (header == null)
                JV("");
            else
                JV(header.X());
        }

        private void SaveEventStream(string stream) {
            // Null or empty text clears the saved stream and its snapshots. Otherwise snapshots of
            // the alarms, free/busy entries, attributes, time zones and recurrence are made with
            // the Wa, g, m, CV and m helpers of their types.
            if (stream == null || stream.Length == 0) {
                ClearSavedStream();
            }
            else {
                this.savedEventStream = stream;
                this.savedAlarms = new eaa();
                this.savedFreeBusy = new eaa();
                this.savedAttributes = new eaa();
                for (int p = 0; this.alarms != null && p < this.alarms.Count; p++) this.savedAlarms.Add(MQV.Wa(this.alarms[p]));
                for (int p = 0; this.freeBusy != null && p < this.freeBusy.Count; p++) this.savedFreeBusy.Add(StringPair.g(this.freeBusy[p]));
                for (int p = 0; this.eventAttributes != null && p < this.eventAttributes.Count; p++) this.savedAttributes.Add(MQa.m(this.eventAttributes[p]));
                this.savedTimeZones = MQo.CV(this.timeZones);
                this.savedRecurrence = MQB.m((object)this.recurrence);
            }
        }

        private void ClearSavedStream() {
            this.savedEventStream = "";
            this.savedAlarms = null;
            this.savedFreeBusy = null;
            this.savedAttributes = null;
            this.savedTimeZones = null;
            this.savedRecurrence = null;
        }

        private bool IsSavedStreamValid() {
            // The saved stream counts only while each collection has the same count as its
            // snapshot and each element pair passes its type's comparer. The first mismatch clears
            // the whole snapshot.
            if (this.savedEventStream == null || this.savedEventStream.Length == 0) {
                ClearSavedStream();
                return false;
            }

            eaa current = this.alarms == null ? new eaa() : this.alarms;
            eaa saved = this.savedAlarms == null ? new eaa() : this.savedAlarms;
            if (current.Count != saved.Count) {
                ClearSavedStream();
                return false;
            }
            for (int p = 0; p < current.Count; p++) {
                if (!MQV.X(current[p], saved[p])) {
                    ClearSavedStream();
                    return false;
                }
            }

            current = this.freeBusy == null ? new eaa() : this.freeBusy;
            saved = this.savedFreeBusy == null ? new eaa() : this.savedFreeBusy;
            if (current.Count != saved.Count) {
                ClearSavedStream();
                return false;
            }
            for (int p = 0; p < current.Count; p++) {
                if (!StringPair.h(current[p], saved[p])) {
                    ClearSavedStream();
                    return false;
                }
            }

            current = this.eventAttributes == null ? new eaa() : this.eventAttributes;
            saved = this.savedAttributes == null ? new eaa() : this.savedAttributes;
            if (current.Count != saved.Count) {
                ClearSavedStream();
                return false;
            }
            for (int p = 0; p < current.Count; p++) {
                if (!MQa.R(current[p], saved[p])) {
                    ClearSavedStream();
                    return false;
                }
            }

            // Time zones and recurrence are compared as whole objects, after the list checks.
            if (!MQo.V((object)this.timeZones, (object)this.savedTimeZones) || !MQB.s((object)this.recurrence, (object)this.savedRecurrence)) {
                ClearSavedStream();
                return false;
            }
            return true;
        }

        private string ResolveUrl(string baseUrl, string href) {
            // An href that does not start with "/" is returned unchanged; otherwise it is put on
            // the scheme and host of baseUrl.
            if (!href.StartsWith("/", StringComparison.Ordinal))
                return href;
            return this.CombineUrl(baseUrl, href);
        }

        private string CombineUrl(string baseUrl, string path) {
            int schemeIndex = baseUrl.IndexOf("://", StringComparison.Ordinal);
            int index = baseUrl.IndexOf("/", schemeIndex < 0 ? 0 : schemeIndex + 3, StringComparison.Ordinal);
            // A base URL with a host but no path uses the whole string as the root; a base URL
            // with neither a slash nor a host throws error 202.
            if (index < 0 && schemeIndex >= 0 && baseUrl.Length > schemeIndex + 3) index = baseUrl.Length;
            if (index < 0) throw new euS(202, "Invalid URL: " + baseUrl);
            string root = euT.Sy(baseUrl, 0, index);
            path = euT.CJ(path);
            if (!path.StartsWith("/", StringComparison.Ordinal)) {
                path = "/" + path;
            }
            return root + path;
        }

        private string XmlEscape(string value) {
            // Replaces the five characters that are special in XML with their entity names.
            eaT escaped = new eaT();
            for (int p = 0; p < value.Length; p++) {
                char ch = value[p];
                switch (ch) {
                    case '<':
                        escaped.aj("&lt;");
                        break;
                    case '>':
                        escaped.aj("&gt;");
                        break;
                    case '\'':
                        escaped.aj("&apos;");
                        break;
                    case '"':
                        escaped.aj("&quot;");
                        break;
                    case '&':
                        escaped.aj("&amp;");
                        break;
                    default:
                        escaped.aj(ch);
                        break;
                }
            }
            return escaped.Y();
        }

        internal static void b(euH builder, string prefix, string tag) {
            // Opens an XML element; J adds attributes and puts a single space before them unless
            // they already start with one.
            J(builder, prefix, tag, "");
        }

        internal static void J(euH builder, string prefix, string tag, string attributes) {
            builder.aj("<" + prefix + tag);
            if (attributes.Length > 0) {
                if (attributes[0] != ' ') builder.aD(' ');
                builder.aj(attributes);
            }
            builder.aj(">\r\n");
        }

        internal static void q(euH builder, string prefix, string tag) {
            // Closes an element, followed by CRLF.
            builder.aj("</" + prefix + tag + ">\r\n");
        }

        internal static void w(euH builder, string prefix, string tag, int value) {
            // The integer overloads turn the number into text and pass it on, so even 0 is written
            // as element content.
            V(builder, prefix, tag, value, "");
        }

        internal static void V(euH builder, string prefix, string tag, int value, string attributes) {
            q(builder, prefix, tag, value.ToString(), attributes);
        }

        internal static void V(euH builder, string prefix, string tag, string value) {
            q(builder, prefix, tag, value, "");
        }

        internal static void q(euH builder, string prefix, string tag, string value, string attributes) {
            builder.aj("<" + prefix + tag);
            if (attributes.Length > 0) {
                if (attributes[0] != ' ') builder.aD(' ');
                builder.aj(attributes);
            }
            // An empty or null value gives a self-closing element, which the query builders use
            // for elements such as getetag and time-range.
            if (value == null || value.Length == 0) {
                builder.aj("/>\r\n");
            }
            else {
                builder.aj(">" + value + "</" + prefix + tag + ">\r\n");
            }
        }

        internal static void i(euH builder, string name, int value) {
            // These write iCalendar "NAME;params:value" lines; m writes nothing when the value is
            // null or empty, which is how unset properties are left out.
            X(builder, name, value, "");
        }

        internal static void w(euH builder, string name, string value) {
            m(builder, name, value, "");
        }

        internal static void X(euH builder, string name, int value, string parameters) {
            m(builder, name, value.ToString(), parameters);
        }

        internal static void m(euH builder, string name, string value, string parameters) {
            if (value != null && value.Length > 0) {
                builder.aj(name);
                if (parameters.Length > 0) builder.aj(";" + parameters);
                builder.aj(":" + value + "\r\n");
            }
        }

        /// <summary>
        /// Handles configuration settings.
        /// </summary>
        protected internal override string WB(euk action) {
            // Handles the named settings. For most of them, the branch taken when action.h() is
            // true returns the current value, and the other branch stores the value given; any
            // name not listed goes to base.WB.
            if (action.P("FullRequest")) {
                return euT.JH(vij) + euT.JH(vik.Y());
            }
            else if (action.P("FullResponse")) {
                // The status line, the value of wb() and the body are joined with CRLF.
                return Jt() + "\r\n" + wb() + "\r\n" + euT.JH(JZ());
            }
            else if (action.P("Version")) {
                if (action.h())
                    return this.version;
                else {
                    this.version = action.R();
                    return "";
                }
            }
            else if (action.P("ServerVersion")) {
                if (action.h())
                    return this.serverVersion;
                else {
                    this.serverVersion = action.R();
                    return "";
                }
            }
            else if (action.P("ProductId")) {
                if (action.h())
                    return this.productId;
                else {
                    this.productId = action.R();
                    return "";
                }
            }
            else if (action.P("ServerProductId")) {
                if (action.h())
                    return this.serverProductId;
                else {
                    this.serverProductId = action.R();
                    return "";
                }
            }
            else if (action.P("DebugTrace")) {
                if (action.h())
                    return S ? "True" : "False";
                else {
                    // S controls the debug output in ParseCalendar.
                    S = action.J();
                    return "";
                }
            }
            else if (action.P("AuthScheme")) {
                if (action.h())
                    return JG().ToString();
                else {
                    // The value from action.P() is passed to Ij, and JG() reports it back as text.
                    Ij(action.P());
                    return "";
                }
            }
            else if (action.P("ExpandRecurringEvents")) {
                if (action.h())
                    return this.expandRecurringEvents ? "True" : "False";
                else {
                    this.expandRecurringEvents = action.J();
                    return "";
                }
            }
            else if (action.P("StartCalendar")) {
                if (action.h()) {
                    // The builder is cleared and a header is written without METHOD. Call this
                    // before BuildEvent and EndCalendar.
                    this.calendarBuilder.vS();
                    this.WriteCalendarHeader(this.calendarBuilder, false);
                }

                return "";
            }
            else if (action.P("BuildEvent")) {
                if (action.h()) {
                    // Each call adds the current fields as one more component, so changing the
                    // fields between calls gives several components.
                    WriteEvent(this.calendarBuilder);
                }

                return "";
            }
            else if (action.P("EndCalendar")) {
                if (action.h()) {
                    // Adds the footer and returns the text; the builder is not cleared, so calling
                    // this again adds a second footer.
                    WriteCalendarFooter(this.calendarBuilder);
                    return this.calendarBuilder.vT();
                }
                else {
                    return "";
                }
            }
            else if (action.P("RecurrenceExceptionDatesAttrs")) {
                if (action.h()) {
                    return this.recurrence.m();
                }
                else {
                    // Stores the attribute list that WriteEvent pairs with the EXDATE values.
                    this.recurrence.F(action.R());
                    return "";
                }
            }
            else if (action.P("ListCalendars")) {
                // Runs the full three-step calendar discovery in JE, whichever branch would
                // otherwise apply.
                string url = action.g();
                JE(url);

                return "";
            }
            else if (action.P("ListCalendarsResultCount") && action.h()) {
                return this.calendars.Count.ToString();
            }
            else if (action.P("ListCalendarsResultURL") && action.h()) {
                int ind = action.b();
                // Indices come from the last ListCalendars run; one outside the list throws error
                // 202.
                if (ind < 0 || ind >= this.calendars.Count)
                    throw new euS(202, "Invalid index");

                return ((MQu)this.calendars[ind]).e();
            }
            else if (action.P("ListCalendarsResultDisplayName") && action.h()) {
                int ind = action.b();
                if (ind < 0 || ind >= this.calendars.Count)
                    throw new euS(202, "Invalid index");

                return ((MQu)this.calendars[ind]).k();
            }
            else if (action.P("StatusLine") && action.h()) {
                return Jt();
            }
            else if (action.P("Depth")) {
                // The depth reported here is the same value JE saves and restores around its
                // requests.
                if (action.h())
                    return base.V().ToString();
                else {
                    this.J(action.P());
                    return "";
                }
            }
            else if (action.P("Created")) {
                if (action.h())
                    return nQ() ?? "";
                else {
                    Cb(action.g());
                    return "";
                }
            }
            else if (action.P("AttendeeFormat")) {
                if (action.h())
                    return this.attendeeFormat.ToString();
                else {
                    // Only 1 changes how ParseEvent stores attendees.
                    this.attendeeFormat = action.P();
                    return "";
                }
            }
            else
                return base.WB(action);
        }
    }
}
