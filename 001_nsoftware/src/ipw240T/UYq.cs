/*
 * Acts as a CalDAV client on top of its base class. It holds one calendar event's fields, builds
 * MKCALENDAR, calendar-query and free-busy-query XML bodies and iCalendar text, sends them through
 * base request methods, and parses the replies back into those fields. Incoming iCalendar text is
 * first rewritten as XML by ConvertToXml and read with a UoK parser, and ReadEvent copies each
 * component's properties into the fields. Fetched or imported text is kept in originalCalendar
 * with snapshots of the list-valued fields, and PUT and export resend that text as is while
 * IsUnchanged finds no edit; the scalar event setters empty it so any edit forces a rebuild.
 * Request methods call AttachContext first, and callbacks reach the owner only when it is a UjX.
 */
using System;

namespace ipw240T {
      internal sealed class UYq : UEq {
         /// <summary>
         /// Filled from the PRODID of parsed calendars; serverVersion is set only through the
         /// ServerVersion setting, and both are emptied by each reset.
         /// </summary>
         private string serverProductId;
         private string serverVersion;

         /// <summary>
         /// Written as PRODID in every built calendar and in the MKCALENDAR timezone block; Ds sets
         /// the default and the ProductId setting changes it.
         /// </summary>
         private string productId;

         /// <summary>
         /// Used as the xml:lang of the MKCALENDAR description, with en used while it is empty.
         /// </summary>
         private string language;

         /// <summary>
         /// Optional MKCALENDAR date limits, written only when non-empty; Ds empties both.
         /// </summary>
         private string maxDateTime;

         private string minDateTime;

         /// <summary>
         /// Content type advertised in MKCALENDAR's supported-calendar-data block; an empty value
         /// drops that block.
         /// </summary>
         private string supportedContentType;

         /// <summary>
         /// Written as VERSION; parsing replaces it with the calendar's VERSION, or 2.0 when the
         /// calendar has none.
         /// </summary>
         private string version;

         /// <summary>
         /// Last calendar text fetched, imported or rebuilt for export.
         /// </summary>
         private string calendarData;

         /// <summary>
         /// Chooses expand instead of limit-recurrence-set in calendar queries that carry a
         /// recurrence range.
         /// </summary>
         private bool expandRecurringEvents;

         /// <summary>
         /// Comma-separated list; WriteList splits it into one ATTENDEE line per entry.
         /// </summary>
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

         /// <summary>
         /// Status of the current multistatus response, filled only by ParseReportResponse.
         /// </summary>
         private string statusLine;

         /// <summary>
         /// Event URL, kept apart from the request URL held by the base class.
         /// </summary>
         private string url;

         private string eTag;

         private string startDate;

         private string status;

         private string summary;

         private string timestamp;

         private string transparency;

         private string uid;

         private string duration;

         private string dueDate;

         /// <summary>
         /// Receives every forwarded callback; stays null when the owner is not a UjX.
         /// </summary>
         private UjX component = null;
         private UYZ context = new UYZ();

         /// <summary>
         /// Criteria for calendar-query and free-busy-query bodies; Ds replaces it with an empty
         /// one.
         /// </summary>
         private UbI reportFilter = new UbI();

         private UbU timezone = new UbU();

         /// <summary>
         /// originalTimezone and the original lists below are snapshots taken by SaveOriginal, set
         /// to null by ClearOriginal and compared by IsUnchanged.
         /// </summary>
         private UbU originalTimezone = new UbU();

         private XXw alarms = new XXw();

         /// <summary>
         /// Ranges read from FREEBUSY children; each reset replaces it with a new empty list.
         /// </summary>
         private XXw freeBusy = new XXw();

         private XXw customProperties = new XXw();

         private XXw originalAlarms = new XXw();

         private XXw originalFreeBusy = new XXw();

         private XXw originalCustomProperties = new XXw();

         /// <summary>
         /// Entries found by bU; E and the ListCalendarsResult settings index into it from 0.
         /// </summary>
         private XXw calendars = new XXw();

         /// <summary>
         /// MKCALENDAR limits, written only when above zero; Ds sets all three to 0.
         /// </summary>
         private int maxInstances = 0;

         private int maxAttendeesPerInstance = 0;

         private int maxResourceSize = 0;

         /// <summary>
         /// The value 1 keeps attendee parameters in the attendees text; any other value keeps only
         /// each attendee's value.
         /// </summary>
         private int attendeeFormat = 0;

         /// <summary>
         /// 0 to 3 for VEVENT, VTODO, VJOURNAL and VFREEBUSY, a range enforced by h.
         /// </summary>
         private int eventType = 0;

         private int sequence = 0;

         private int priority = 0;

         private string relatedTo = "";

         /// <summary>
         /// Calendar text that bi and xY resend as is while IsUnchanged holds; empty means the
         /// event must be rebuilt from the fields.
         /// </summary>
         private string originalCalendar = "";

         /// <summary>
         /// Holds the output of the StartCalendar, BuildEvent and EndCalendar settings across
         /// separate calls.
         /// </summary>
         private XUM calendarBuilder = new XUM();

         private Uba recurrence = new Uba();

         private Uba originalRecurrence = new Uba();

         /// <summary>
         /// Set by the DebugTrace setting.
         /// </summary>
         internal bool tmi = false;

         /// <summary>
         /// When the owner is a UjX it is kept in component; for any other owner component stays
         /// null and the forwarding methods below do nothing beyond the base calls in kP and ek. An
         /// XUZ thrown while Ds applies defaults is caught, so the constructor itself does not
         /// throw it.
         /// </summary>
         public UYq(object owner, object state) :
                 base(owner, state) {
            if (owner is UjX) component = (UjX)owner;
             try {
               this.Ds();
            }
            catch (XUZ) {
            }
         }

        /// <summary>
        /// Relays one free/busy range to the owner; ReadEvent calls it for each FREEBUSY child
        /// right after adding the range to freeBusy.
        /// </summary>
        public void F(string freeBusyType, string freeBusyRange) {
            if (component != null) component.FireFreeBusy(freeBusyType, freeBusyRange);
            
        }

        /// <summary>
        /// Relays one parsed resource to the owner. ParseCalendar in mode 1 calls it once per
        /// VEVENT, VTODO, VJOURNAL or VFREEBUSY child, ParseReportResponse calls it for a response
        /// with no calendar-data, and bP calls it once after a free/busy report.
        /// </summary>
        public void F(
            string eventUrl,
            string responseStatus,
            string eventETag,
            string eventData,
            string eventSummary) {
            if (component != null) component.FireEventDetails(eventUrl, responseStatus, eventETag, eventData, eventSummary);
            
        }

         /// <summary>
         /// Errors passed to et reach the owner only; with no UjX owner they are dropped, so the
         /// empty-body error 701 from ParseReportResponse then goes unseen.
         /// </summary>
         public override void et(int code,
                 string message) {
            if (component != null) component.FireError(code, message);
            
        }

        

         /// <summary>
         /// The owner gets both the raw count and the value ubq[direction].p derives from it, and
         /// the base kP runs whether or not an owner exists. ParseCalendar also calls this with
         /// direction 0, count 0 and the generated XML when DebugTrace is on.
         /// </summary>
         public override void kP(int direction, long bytesTransferred,
                 byte[] text) {
            if (component != null)
               component.FireTransfer(direction, bytesTransferred, ubq[direction].p(bytesTransferred), text);
            
            base.kP(direction, bytesTransferred, text);
         }

         /// <summary>
         /// The extra argument is not passed on to the owner.
         /// </summary>
         public override void IW(string connectionEvent, int statusCode,
                 string description, string extra) {
            if (component != null)
               component.FireConnectionStatus(connectionEvent, statusCode, description);
            
         }

        public override void eR(int statusCode,
                  string description) {
            if (component != null) component.FireConnected(statusCode, description);
            
        }

        
        /// <summary>
        /// Headers are forwarded only while wge is null; the SetCookie forwarder below uses the
        /// same condition.
        /// </summary>
        public override void eI(string field,
                  string value) {
            if (component != null && wge == null) component.FireHeader(field, value);
            
        }

        

         public override void es(string location,
                 bool[] accept) {
            if (component != null) component.FireRedirect(location, accept);
            
         }

         public override void kc(string httpVersion,
                 int statusCode, string description) {
            if (component != null) component.FireStatus(httpVersion, statusCode, description);
            
        }

        public override void Yc(int direction) {
            if (component != null) component.FireStartTransfer(direction);
            
        }

        public override void YD(int direction) {
            if (component != null) component.FireEndTransfer(direction);
            
        }

        public override void X(string name,
                  string value,
                  string expires,
                  string domain,
                  string path,
                  bool secure) {
            if (component != null && wge == null)
               component.FireSetCookie(name, value, expires, domain, path, secure);
            
        }

        /// <summary>
        /// The base disconnect handling runs before the owner is told.
        /// </summary>
        public override void ek(int statusCode,
                 string description) {
            base.ek(statusCode, description);
            if (component != null) {
               component.FireDisconnected(statusCode, description);
            }
        }

         public override void kD(int logLevel,
                 string message, string logType) {
            if (component != null) {
               component.FireLog(logLevel, message, logType);
            }
         }

         /// <summary>
         /// Recreates the context if it was set to null through b(UYZ), then hands this object to
         /// it unless context.o() already returns this, so repeated calls do not attach again.
         /// </summary>
         private void AttachContext() {
            if (this.context == null) this.context = new UYZ();
            if (!(this.context.o() == this)) this.context.y(this);
         }

         public UYZ F() {
            return this.context;
         }

         public UbI V() {
            return reportFilter;
         }

         public Uba g() {
            return recurrence;
         }

         public UbU p() {
            return timezone;
         }

         public XXw h() {
            return alarms;
         }

         public XXw i() {
            return customProperties;
         }
         public XXw U() {
            return freeBusy;
         }

         public XXw J() {
            return calendars;
         }

         /// <summary>
         /// The context may be replaced, even with null; AttachContext builds a new one at the next
         /// request in that case.
         /// </summary>
         public void b(UYZ value) {
            this.context = value;
         }

         public void g(UbI value) {
            reportFilter = value;
         }

         /// <summary>
         /// Replacing recurrence or timezone does not empty originalCalendar; IsUnchanged catches
         /// such edits by comparing against the snapshots taken in SaveOriginal.
         /// </summary>
         public void F(Uba value) {
            recurrence = value;
         }

         public void S(UbU value) {
            timezone = value;
         }

         public string l() {
            return productId;
         }

         /// <summary>
         /// Accepts 0 to 3 only, which WriteEvent and ReadEvent map to VEVENT, VTODO, VJOURNAL and
         /// VFREEBUSY; 4 or a negative value throws XUZ 222. Like each scalar setter from here
         /// through YY, it empties originalCalendar so the next PUT or export is rebuilt from the
         /// fields instead of resending fetched text.
         /// </summary>
         public void h(
             int value) {
            if(value < 0 || value >= 4)
               throw new XUZ(222, "Invalid value for EventType.");
            
            originalCalendar = "";
            eventType = value;
         }

         public void r(int value) {
            originalCalendar = "";
            priority = value;
         }

         public void x(
             int value) {
            originalCalendar = "";
            sequence = value;
         }

         public void C(
             string value) {
            originalCalendar = "";
            attendees = value;
         }

         public void i(
             string value) {
            originalCalendar = "";
            categories = value;
         }

         public void A(
             string value) {
            originalCalendar = "";
            classification = value;
         }

         public void K(
             string value) {
            originalCalendar = "";
            completed = value;
         }

         public void V(
             string value) {
            originalCalendar = "";
            created = value;
         }

         public void U(
             string value) {
            originalCalendar = "";
            description = value;
         }

         public void bn(string value) {
            originalCalendar = "";
            duration = value;
         }

         public void bb(
             string value) {
            originalCalendar = "";
            dueDate = value;
         }

         public void bg(
             string value) {
            originalCalendar = "";
            endDate = value;
         }

         public void bQ(
             string value) {
            originalCalendar = "";
            lastModified = value;
         }

         public void bO(
             string value) {
            originalCalendar = "";
            location = value;
         }

         public void bW(
             string value) {
            originalCalendar = "";
            organizer = value;
         }

         public void bF(
             string value) {
            originalCalendar = "";
            startDate = value;
         }

         public void bS(
             string value) {
            originalCalendar = "";
            status = value;
         }

         public void bh(
             string value) {
            originalCalendar = "";
            summary = value;
         }

         public void br(
             string value) {
            originalCalendar = "";
            timestamp = value;
         }

         public void bL(string value) {
            originalCalendar = "";
            transparency = value;
         }

         public void bM(
             string value) {
            originalCalendar = "";
            uid = value;
         }

         public void bx(
             string value) {
            originalCalendar = "";
            relatedTo = value;
         }

         /// <summary>
         /// Overrides the base URL setter so that the stored event URL changes and originalCalendar
         /// is emptied; bi and bY call base.YY directly, which leaves this field and the saved text
         /// alone.
         /// </summary>
         public override void YY(
             string value) {
            originalCalendar = "";
            url = value;
         }

         /// <summary>
         /// The ETag setter is the one field setter that leaves originalCalendar alone, so
         /// refreshing the ETag after a PUT or a report does not force a rebuild on the next PUT.
         /// </summary>
         public void bC(
             string value) {
            eTag = value;
         }

         public int N() {
            return eventType;
         }

         public int r() {
            return priority;
         }

         public int d() {
            return sequence;
         }

         /// <summary>
         /// Returns the event URL in url, which ReadEvent fills from the URL property and
         /// ParseReportResponse from each response href; base.DI() is called where the request URL
         /// is meant.
         /// </summary>
         public override string DI() {
            return url;
         }

         public string w() {
            return statusLine;
         }

         public string T() {
            return attendees;
         }

         public string z() {
            return categories;
         }

         public string xc() {
            return classification;
         }

         public string xx() {
            return completed;
         }

         public string xF() {
            return created;
         }

         public string xV() {
            return description;
         }

         public string xM() {
            return duration;
         }

         public string xg() {
            return dueDate;
         }

         public string xp() {
            return endDate;
         }

         public string xB() {
            return lastModified;
         }

         public string xh() {
            return location;
         }

         public string xi() {
            return organizer;
         }

         public string xk() {
            return startDate;
         }

         public string xU() {
            return status;
         }

         public string xJ() {
            return summary;
         }

         public string xa() {
            return timestamp;
         }

         public string xl() {
            return transparency;
         }

         public string xN() {
            return uid;
         }

         public string xe() {
            return eTag;
         }

         public string xr()
         {
            return relatedTo;
         }

         /// <summary>
         /// Creates a calendar collection; the MKCALENDAR body carries the display name,
         /// description and the optional timezone, content-type and limit properties built by
         /// BuildMkCalendarBody.
         /// </summary>
         public void kj(
             string calendarUrl,
             string displayName,
             string calendarDescription) {
            AttachContext();
            ResetResponse();
            V(calendarUrl, "MKCALENDAR", BuildMkCalendarBody(displayName, calendarDescription));
         }

         /// <summary>
         /// Sends a property update for one entry of the list filled by bU; an index outside
         /// calendars throws XUZ 202 before anything is sent. Only a non-empty o() value (as
         /// displayname) or p() value (as calendar-color) is added, so an entry with neither adds
         /// no property. q() runs before the properties are added and again in finally, so it also
         /// runs when VI throws.
         /// </summary>
         public void E(
             string calendarUrl, int index) {
            AttachContext();
            ResetResponse();
            if (index < 0 || index >= calendars.Count) {
               throw new XUZ(202, "Invalid Calendar index");
            }
            UYL calendar = (UYL) calendars[index];
            q();
            try {
               base.T("I", "http://apple.com/ns/ical/");
               if (!XUq.WW(calendar.o())) {
                  UvM displayName = new UvM("displayname");

                  displayName.A(1);
                  displayName.m(calendar.o());
                  kJ(displayName);
               }
               if (!XUq.WW(calendar.p())) {
                  UvM color = 
                        new UvM("http://apple.com/ns/ical/",
                              "calendar-color");
                  color.A(1);
                  color.m(calendar.p());
                  kJ(color);
               }
               VI(calendarUrl);
            } finally {
               q();
            }
         }

         /// <summary>
         /// Unlike bV, this does not refresh eTag afterwards.
         /// </summary>
         public void bt(
             string resourceUrl) {
            AttachContext();
            VV(resourceUrl);
         }

         /// <summary>
         /// Uploads the event. IsUnchanged picks the body: while fetched or imported text is still
         /// unedited it is sent byte for byte, otherwise BuildPutCalendar rebuilds the text without
         /// a METHOD line. A difference found by IsUnchanged also discards the saved text, so once
         /// one PUT is rebuilt later PUTs keep rebuilding. The new ETag is read from the response
         /// headers at the end.
         /// </summary>
         public void bi(string resourceUrl) {
            AttachContext();
            ResetResponse();
            Lb();
            AT("text/calendar");
            d(base.z().F());
            if(IsUnchanged()) AH(XUq.bo(originalCalendar));
            else AH(XUq.bo(BuildPutCalendar()));
            base.YY(resourceUrl);
            base.jQ(5);
            UpdateETag();
         }

        /// <summary>
        /// Same upload as bi.
        /// </summary>
        public void bA(string resourceUrl) {
            bi(resourceUrl);
        }

         /// <summary>
         /// Fetches one resource: fields are reset, the body becomes calendarData and is parsed in
         /// mode 1, which fires one event-details callback per component. SaveOriginal must run
         /// after parsing, because ReadEvent's setters empty originalCalendar and the snapshots
         /// must copy the alarms, free/busy list, timezone and recurrence that parsing just filled.
         /// </summary>
         public void bD(string resourceUrl) {
            AttachContext();
            ResetEvent();
            kz(resourceUrl);
            calendarData = XUq.bk(Ec());
            ParseCalendar(calendarData, 1);
            SaveOriginal(XUq.bk(Ec()));
         }

         /// <summary>
         /// Rz is given OPTIONS for this request and an empty string in finally, even when Aw
         /// throws.
         /// </summary>
         public void bY(string resourceUrl) {
            AttachContext();
            ResetEvent();
            Lb();
            base.YY(resourceUrl);
            Rz("OPTIONS");
            d(base.z().F());
            try {
                Aw(1);
            } finally {
                Rz("");
            }
         }

         /// <summary>
         /// Runs a calendar-query REPORT built from reportFilter, then walks the multistatus reply
         /// and fires callbacks per event.
         /// </summary>
         public void bj(string calendarUrl) {
            AttachContext();
            ResetEvent();
            V(calendarUrl, "REPORT", BuildCalendarQuery());
            ParseReportResponse();
         }

         /// <summary>
         /// A free/busy report needs a non-empty reportFilter.y(), the value both query builders
         /// write as the time-range start; without it XUZ 704 is thrown before any request. The
         /// reply is parsed in mode 0, so only its first component fills the fields, and one
         /// event-details callback follows with the request URL, the status from EF(), the new ETag
         /// and the summary.
         /// </summary>
         public void bP(string calendarUrl) {
            AttachContext();
            ResetEvent();
            if (reportFilter == null
                  || reportFilter.y().Length == 0) {
               throw new XUZ(704,
                     "You must set a ReportFilter.StartDate before "
                           + "requesting a Free/Busy report.");
            }
            V(calendarUrl, "REPORT", BuildFreeBusyQuery());
            calendarData = XUq.bk(Ec());
            ParseSingleEvent(calendarData);
            UpdateETag();
            F(base.DI(), EF(), xe(), calendarData, xJ());
         }

         public void V(
             string resourceUrl,
             string body) {
            AttachContext();
            base.p(resourceUrl, body);
         }

         public void b(
             string resourceUrl,
             string body) {
            AttachContext();
            d(resourceUrl, body);
         }

         /// <summary>
         /// The XML content type is set before the request is made; bK does the same.
         /// </summary>
         public void be(string resourceUrl) {
            AT("text/xml; charset=\"utf-8\"");
            AttachContext();
            kl(resourceUrl);
         }

         public void bK(string resourceUrl) {
            AT("text/xml; charset=\"utf-8\"");
            AttachContext();
            kb(resourceUrl);
         }

         /// <summary>
         /// Same call as bt, followed by reading the ETag header of the response.
         /// </summary>
         public void bV(string resourceUrl) {
            AttachContext();
            VV(resourceUrl);
            UpdateETag();
         }


         /// <summary>
         /// Discovers calendars with three chained requests: current-user-principal at serverUrl,
         /// calendar-home-set at the principal href, then the caller's own property list at depth 2
         /// on the home href. Each href is joined to the scheme and host of serverUrl by
         /// CombineUrl. The property list and depth are saved first and restored in finally, so a
         /// failure at any step leaves them as they were.
         /// </summary>
         public void bU(string serverUrl)
         {
            AttachContext();
            XXw savedProperties = new XXw();
            XXw properties = o();
            ULc reader = new ULc();
            UoK parser = new UoK(component, new object());

            parser.Lr(true);
            // Depth in force before the call; step three sets 2 and finally puts this value back.
            int savedDepth = base.T();

            // Copies the caller's properties, because properties is cleared and refilled for the
            // first two queries.
            for (int index = 0; index < properties.Count; index++) {
               savedProperties.Add(properties[index]);
            }

            try {
               // first query for current-user-principal
               properties.Clear();
               properties.Add(new UvM("current-user-principal"));
               VU(serverUrl);
               parser.Lb(XUq.bk(Ec()));
               string principal = reader.b(parser,
                     "/multistatus/response/propstat/prop/current-user-principal/href");

               // now query for the principal's calendar home
               properties.Clear();
               UvM homeSet =
                     new UvM("urn:ietf:params:xml:ns:caldav",
                           "calendar-home-set");
               properties.Add(homeSet);
               VU(CombineUrl(serverUrl, principal));

               // The parser is reset with bO and Lr(true) is applied again before each new
               // response is loaded.
               parser.bO();
               parser.Lr(true);
               parser.Lb(XUq.bk(Ec()));
               string calendarHome = reader.b(parser,
                     "/multistatus/response/propstat/prop/calendar-home-set/href");

               // now query for the calendar list resources
               properties.Clear();
               for (int index = 0; index < savedProperties.Count; index++)
                  properties.Add(savedProperties[index]);
               V(2);
               VU(CombineUrl(serverUrl, calendarHome));
               parser.bO();
               parser.Lr(true);
               parser.Lb(XUq.bk(Ec()));

               // Cleared before the multistatus check, so an invalid response leaves the list
               // empty instead of holding earlier results.
               calendars.Clear();
               if (!parser.LS("/multistatus"))
                  throw new XUZ(202, "Invalid response received");
               parser.Lp("/multistatus");
               int responseCount = parser.bV();
               // Response positions in these paths are 1-based, so responses 1 to responseCount
               // are checked; only those whose resourcetype holds a calendar element become
               // entries.
               for (int response = 1; response <= responseCount; response++) {
                  if (parser.LS("/multistatus/response[" +
                              response.ToString()
                              + "]/propstat/prop/resourcetype/calendar")) {
                     UYL calendar = new UYL();
                     // The href is joined to the base host only when it starts with a slash; see
                     // ToAbsoluteUrl.
                     calendar.d("href", ToAbsoluteUrl(serverUrl, reader.b(parser,
                           "/multistatus/response[" + response.ToString() +
                                 "]/href")));
                     
                     parser.Lp("/multistatus/response[" + response.ToString() +
                           "]/propstat/prop");
                     XXw children = parser.bS();
                     for (int child = 0; child < children.Count; child++) {
                        UoM element = (UoM) children[child];
                        // Children whose F() is above zero are skipped; each other child is stored
                        // with d(J(), q()), which is where the o() and p() values read by E come
                        // from.
                        if (element.F() > 0) continue;
                        calendar.d(element.J(), element.q());
                     }
                     calendars.Add(calendar);
                  }
               }
            } finally {
               properties.Clear();
               for (int index = 0; index < savedProperties.Count; index++) {
                  properties.Add(savedProperties[index]);
               }
               V(savedDepth);
            }
         }

         /// <summary>
         /// Clears the event fields before the base call so nothing from an earlier event survives
         /// it.
         /// </summary>
         public override void kY(
             string resourceUrl,
             string firstArgument,
             string secondArgument){
            AttachContext();
            ResetEvent();
            base.kY(resourceUrl, firstArgument, secondArgument);
         }

         /// <summary>
         /// Exports the event as text with a METHOD line. While the fetched text is unedited it is
         /// returned, after METHOD:REQUEST is placed just past BEGIN:VCALENDAR when no METHOD:
         /// appears anywhere in it; BEGIN:VCALENDAR followed by VERSION:2.0 becomes
         /// BEGIN:VCALENDAR, METHOD:REQUEST, VERSION:2.0. The patched text becomes the new
         /// original, so a second export finds METHOD: and returns it as is. An edited event is
         /// rebuilt with withMethod true and also kept in calendarData.
         /// </summary>
         public string xY() {
            if (IsUnchanged()) {
               if (originalCalendar.IndexOf("METHOD:") == -1) {
                  string begin = "BEGIN:VCALENDAR";
                  int beginIndex = originalCalendar.IndexOf(begin);
                  // Text without BEGIN:VCALENDAR cannot be patched, so XUZ 704 is thrown instead
                  // of returning it.
                  if (beginIndex == -1) throw new XUZ(704,
                        "Unable to export this calendar. "
                              + "Missing BEGIN:VCALENDAR.");
                  string exported = XUq.z(originalCalendar, 0, beginIndex + begin.Length);
                  exported += "\r\nMETHOD:REQUEST";
                  exported += XUq.Ai(originalCalendar, beginIndex + begin.Length);
                  SaveOriginal(exported);
               }
               return originalCalendar;
            }

            calendarData = BuildCalendar(true);
            return calendarData;
         }

         /// <summary>
         /// Imports iCalendar text: parsing in mode 1 fires one callback per component, and saving
         /// afterwards makes the unedited text what bi and xY send back.
         /// </summary>
         public void bZ(
             string data) {
            calendarData = data;
            ParseCalendar(data, 1);
            SaveOriginal(data);
         }

         /// <summary>
         /// Each call appends, so adding the same name twice yields two properties; WriteEvent
         /// writes them in insertion order after the alarms.
         /// </summary>
         public void m(
             string name,
             string value) {
            originalCalendar = "";
            if (customProperties == null) customProperties = new XXw();
            customProperties.Add(new UYg(name, value));
         }

        /// <summary>
        /// base.Ds runs first, then the event and response state is cleared and the defaults read
        /// by BuildMkCalendarBody and WriteCalendarHeader are set; calendarBuilder is emptied so
        /// any half-built StartCalendar output is dropped.
        /// </summary>
        public override void Ds() {
            base.Ds();

            AJ(true);
            Yk(60);

            ResetResponse();
            ResetEvent();
            reportFilter = new UbI();
            base.T("D", "DAV:");
            base.T("C", "urn:ietf:params:xml:ns:caldav");
            maxInstances = 0;
            maxAttendeesPerInstance = 0;
            maxResourceSize = 0;
            language = "";
            maxDateTime = "";
            minDateTime = "";
            supportedContentType = "text/calendar";
            version = "2.0";
            productId = "Calendar Client Component - www.vendor.example";
            expandRecurringEvents = false;
            if(calendarBuilder == null) calendarBuilder = new XUM();
            calendarBuilder.C();
            RJ(0);
        }

        /// <summary>
        /// The chained assignment sets statusLine, url, calendarData and eTag all to the empty
        /// string; freeBusy is replaced by a new list rather than cleared.
        /// </summary>
        private void ResetResponse() {
            string value;
            statusLine = value = "";
            url = value = value;
            this.calendarData = value = value;
            eTag = value;
            freeBusy = new XXw();
            serverProductId = "";
            serverVersion = "";
            
         }

         /// <summary>
         /// Clears each event field and then the response values. customProperties, relatedTo,
         /// reportFilter and attendeeFormat are not touched, so custom properties and RELATED-TO
         /// carry into the next event unless replaced.
         /// </summary>
         private void ResetEvent() {
            serverProductId = "";
            serverVersion = "";
            // Emptying originalCalendar here means a fetched event counts as unedited only after
            // SaveOriginal runs again.
            originalCalendar = "";
            freeBusy = new XXw();
            alarms = new XXw();
            timezone = new UbU();
            version = "2.0";
            serverProductId = "";
            attendees = "";
            categories = "";
            classification = "";
            completed = "";
            created = "";
            description = "";
            dueDate = "";
            endDate = "";
            lastModified = "";
            location = "";
            organizer = "";
            recurrence = new Uba();
            startDate = "";
            status = "";
            summary = "";
            timestamp = "";
            transparency = "";
            uid = "";
            duration = "";
            eventType = 0;
            sequence = 0;
            priority = 0;
            
            ResetResponse();
         }

         /// <summary>
         /// Builds the MKCALENDAR body as mkcalendar, set, prop, escaping the display name and
         /// description. With the C prefix and the defaults from Ds, the supported-calendar-data
         /// block holds a self-closing C:calendar-data with version 2.0 and content-type
         /// text/calendar. The integer limits appear only above zero and the date limits only when
         /// non-empty, so the defaults add none of them.
         /// </summary>
         private string BuildMkCalendarBody(
             string displayName,
             string calendarDescription) {
            XUM request = new XUM();
            String davPrefix = Dk();
            String calDavPrefix = CalDavPrefix();
            request.F("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            request.F("\r\n<" + calDavPrefix + "mkcalendar" + base.w() + ">\r\n");
            request.F("<" + davPrefix + "set>\r\n<" + davPrefix + "prop>\r\n");
            if (!XUq.WW(displayName)) J(request, davPrefix, "displayname", EscapeXml(displayName));
            if (!XUq.WW(calendarDescription)) {
               String langAttribute = "xml:lang=\"" +
                     (language.Length == 0 ? "en" : language)
                     + "\"";
               b(request, calDavPrefix, "calendar-description", EscapeXml(calendarDescription), langAttribute);
            }

            // The timezone block is written only when timezone.p() is true; the text from S() is
            // wrapped in a minimal VCALENDAR inside CDATA, so it is not XML-escaped.
            if (timezone.p()) {
               request.F("<" + calDavPrefix + "calendar-timezone><![CDATA[");
               kM(request, "BEGIN", "VCALENDAR");
               kM(request, "PRODID", l());
               kM(request, "VERSION", version);
               request.F(timezone.S());
               kM(request, "END", "VCALENDAR");
               request.F("]]></" + calDavPrefix + "calendar-timezone>\r\n");
            }

            if (supportedContentType.Length > 0) {
               String dataAttributes = "version=\"" + version + "\" content-type=\"" +
                     supportedContentType + "\"";
               request.F("<" + calDavPrefix + "supported-calendar-data>\r\n");
               b(request, calDavPrefix, "calendar-data", "", dataAttributes);
               request.F("</" + calDavPrefix + "supported-calendar-data>\r\n");
            }

            if (maxInstances > 0) E(request, calDavPrefix, "max-instances", maxInstances);
            if (maxResourceSize > 0) E(request, calDavPrefix, "max-resource-size", maxResourceSize);
            if (maxAttendeesPerInstance > 0) E(request, calDavPrefix, "max-attendees-per-instance", maxAttendeesPerInstance);
            if (maxDateTime.Length > 0) J(request, calDavPrefix, "max-date-time", maxDateTime);
            if (minDateTime.Length > 0) J(request, calDavPrefix, "min-date-time", minDateTime);
            request.F("</" + davPrefix + "prop>\r\n</" + davPrefix + "set>\r\n</" + calDavPrefix +
                  "mkcalendar>\r\n");

            return request.o();
         }

         /// <summary>
         /// Builds the calendar-query body. The prop section takes one of three forms: for
         /// free/busy (type 3) with ReturnCalendarData and a time range, calendar-data with
         /// limit-freebusy-set; otherwise, with a recurrence range, calendar-data with expand or
         /// limit-recurrence-set; otherwise getetag plus, when requested, an empty calendar-data.
         /// The filter nests a VCALENDAR comp-filter around one for the chosen type, and type 4
         /// leaves out the inner one so the time range and property filters apply to VCALENDAR.
         /// </summary>
         private string BuildCalendarQuery() {
            XUM query = new XUM();
            String davPrefix = Dk();
            String calDavPrefix = CalDavPrefix();
            query.F("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<" + calDavPrefix +
                  "calendar-query" + base.w() + ">\r\n");
            kH(query, davPrefix, "prop");
            // A null filter is replaced by an empty one so the getters below can be read.
            if (reportFilter == null) reportFilter = new UbI();
               String start = reportFilter.y();
               String end = reportFilter.b();
               String recurrenceStart = reportFilter.U();
               String recurrenceEnd = reportFilter.g();
               String alarmStart = reportFilter.V();
               String alarmEnd = reportFilter.J();
               if (reportFilter.kd() == 3 && reportFilter.d() && (start.Length > 0 || end.Length > 0)) {
                  kH(query, calDavPrefix, "calendar-data");
                  WriteTimeRange(query, calDavPrefix, "limit-freebusy-set", start, end);
                  ku(query, calDavPrefix, "calendar-data");
               }
               else if (recurrenceStart.Length > 0 || recurrenceEnd.Length > 0) {
                  // expand and limit-recurrence-set are written inside calendar-data, so a
                  // recurrence range without ReturnCalendarData throws XUZ 704.
                  if (!reportFilter.d())
                     throw new XUZ(704,
                           "The ReturnCalendarData field "
                                 + "must be true when filtering by "
                                 + "Recurrence dates.");
                  kH(query, calDavPrefix, "calendar-data");
                  WriteTimeRange(query, calDavPrefix,
                        expandRecurringEvents ? "expand" : "limit-recurrence-set",
                        recurrenceStart, recurrenceEnd);
                  ku(query, calDavPrefix, "calendar-data");
               }
               else {
                  J(query, davPrefix, "getetag", "");
                  if (reportFilter.d()) {
                     J(query, calDavPrefix, "calendar-data", "");
                  }
               }
               ku(query, davPrefix, "prop");

               kH(query, calDavPrefix, "filter");
               g(query, calDavPrefix, "comp-filter", "name=\"VCALENDAR\"");
               if (reportFilter.kd() != 4) {
                  // Codes 0, 1, 2 and 3 give VEVENT, VTODO, VJOURNAL and VFREEBUSY; any other code
                  // except 4 leaves the name attribute empty.
                  query.F("<" + calDavPrefix + "comp-filter name=\"");
                  switch (reportFilter.kd()) {
                     case 0:
                        query.F("VEVENT");
                        break;
                     case 1:
                        query.F("VTODO");
                        break;
                     case 3:
                        query.F("VFREEBUSY");
                        break;
                     case 2:
                        query.F("VJOURNAL");
                        break;
                  }
                  query.F("\">\r\n");
               }
               WriteTimeRange(query, calDavPrefix, "time-range", start, end);
               // An alarm range adds a nested VALARM comp-filter carrying its own time-range.
               if (alarmStart.Length > 0 || alarmEnd.Length > 0) {
                  g(query, calDavPrefix, "comp-filter", "name=\"VALARM\"");
                  WriteTimeRange(query, calDavPrefix, "time-range", alarmStart, alarmEnd);
                  ku(query, calDavPrefix, "comp-filter");
               }

               if (reportFilter.o().Length > 0) {
                  g(query, calDavPrefix, "prop-filter", "name=\"UID\"");
                  J(query, calDavPrefix, "text-match", reportFilter.o());
                  ku(query, calDavPrefix, "prop-filter");
               }

               // kV() is called before C and tms are read; the two lists are read at the same
               // index, pairing each name with its match text. A name with empty match text gets a
               // self-closing prop-filter holding only the name attribute.
               if (reportFilter.l().Length > 0) {
                  reportFilter.kV();
                  for (int index = 0; index < reportFilter.C.Count; index++) {
                     string nameAttribute = "name=\"" + (string)reportFilter.C[index] + "\"";
                     string match = (string) reportFilter.tms[index];
                     if (match.Length > 0) {
                        g(query, calDavPrefix, "prop-filter", nameAttribute);
                        J(query, calDavPrefix, "text-match", match);
                        ku(query, calDavPrefix, "prop-filter");
                     }
                     else {
                        b(query, calDavPrefix, "prop-filter", "", nameAttribute);
                     }

                  }
               }

               // Closing tags mirror the openings: the inner comp-filter only when it was opened,
               // then the VCALENDAR one and the filter.
               if (reportFilter.kd() != 4) {
                  ku(query, calDavPrefix, "comp-filter");
               }
               ku(query, calDavPrefix, "comp-filter");

               ku(query, calDavPrefix, "filter");

               // Text from reportFilter.z() is inserted as is after the filter, inside
               // calendar-query.
               query.F(reportFilter.z());
               ku(query, calDavPrefix, "calendar-query");
               
               return query.o();
            }

         /// <summary>
         /// Returns the prefix registered in vmh for the CalDAV namespace, defaulting to C:. An
         /// entry with an empty prefix or C itself keeps the default, and among several matching
         /// entries the last wins; an entry with prefix cal gives cal:.
         /// </summary>
         private string CalDavPrefix()

         {
            string prefix = "C:";
            for (int index = 0; index < vmh.Count; index++) {
               Uos ns = (Uos) vmh[index];
               if (ns.y().Equals("urn:ietf:params:xml:ns:caldav") &&
                  ns.g().Length >
                        0
                  &&
                  !ns.g().Equals("C"))
                  prefix = ((Uos) vmh[index]).g() + ":";
            }
            return prefix;
         }

        /// <summary>
        /// Same selection as CalDavPrefix for the DAV: namespace, defaulting to D:.
        /// </summary>
        protected internal override string Dk() {
               string prefix = "D:";

               for (int index = 0; index < vmh.Count; index++) {
                  Uos ns = (Uos) vmh[index];
                  if (ns.y().Equals("DAV:") && ns.g().Length > 0 &&
                        !ns.g().Equals("D")) {
                     prefix = ((Uos) vmh[index]).g() + ":";
                  }
               }

               return prefix;
            }

         /// <summary>
         /// Writes a self-closing element with start and end attributes, or nothing when both
         /// bounds are empty. With start S and end E the attributes read start="S" end="E"; with
         /// only an end the attribute text begins with a space, which b accepts without adding a
         /// second one.
         /// </summary>
         private void WriteTimeRange(
             XUM output,
             string prefix,
             string element,
             string start,
             string end) {
            if (start.Length == 0 && end.Length == 0) return;
            
            string attributes = "";
            if (start.Length > 0) attributes = "start=\"" + start + "\"";
            if (end.Length > 0) attributes = attributes + " end=\"" + end + "\"";
            b(output, prefix, element, "", attributes);
         }

         /// <summary>
         /// Builds a free-busy-query holding only the filter's time range; bP has already checked
         /// that a start is set.
         /// </summary>
         private string BuildFreeBusyQuery() {
            XUM query = new XUM();
            String calDavPrefix = CalDavPrefix();
            query.F("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            query.F("\r\n<" + calDavPrefix + "free-busy-query" + base.w() + ">\r\n");
            WriteTimeRange(query, calDavPrefix, "time-range", reportFilter.y(), reportFilter.b());
            ku(query, calDavPrefix, "free-busy-query");
            return query.o();
         }

        /// <summary>
        /// Ensures vmh lists the DAV: and CalDAV namespaces, adding them with prefixes D and C only
        /// when no entry for that URI exists, whatever prefix an existing entry uses.
        /// </summary>
        protected internal override void DB() {
              bool hasDav = false;
              bool hasCalDav = false;

              for (int index = 0; index < vmh.Count; index++) {
                  Uos ns = (Uos) vmh[index];
                  if ("DAV:".Equals(ns.y())) hasDav = true;
                  if ("urn:ietf:params:xml:ns:caldav".Equals(ns.y())) hasCalDav = true;
               }

               if (!hasDav) vmh.Add(new Uos("DAV:", "D"));
               if (!hasCalDav) vmh.Add(new Uos(
                     "urn:ietf:params:xml:ns:caldav", "C"));
            }

         private string BuildPutCalendar() {
            return BuildCalendar(false);
         }

         /// <summary>
         /// Calendar text is header, the single current event, then footer; withMethod adds
         /// METHOD:REQUEST, which xY passes and PUT does not.
         /// </summary>
         private string BuildCalendar(bool withMethod) {
            XUM output = new XUM();
            WriteCalendarHeader(output, withMethod);
            WriteEvent(output);
            WriteCalendarFooter(output);
            return output.o();
         }


         /// <summary>
         /// Also sets the text/calendar content type as a side effect and gives recurrence a
         /// default object so WriteEvent can read it. The timezone text from S() is copied in as
         /// is, after VERSION and any METHOD line and before the event.
         /// </summary>
         private void WriteCalendarHeader(XUM output, bool withMethod) {
            if (recurrence == null) recurrence = new Uba();
            AT("text/calendar");
            kM(output, "BEGIN", "VCALENDAR");
            kM(output, "PRODID", l());
            kM(output, "VERSION", version);
            if (withMethod) {
               kM(output, "METHOD", "REQUEST");
            }
            if (timezone != null) {
               output.F(timezone.S());
            }
         }

         /// <summary>
         /// Writes one component from the fields. The name follows eventType, with free/busy
         /// rejected by XUZ 222 and a value outside 0 to 3 keeping VEVENT. kM skips empty values,
         /// so only set properties appear, while PRIORITY and SEQUENCE go through kL and are
         /// written even at 0 as PRIORITY:0 and SEQUENCE:0.
         /// </summary>
         private void WriteEvent(XUM output) {
            string componentName = "VEVENT";
            switch (N()) {
               case 0:
                  componentName = "VEVENT";
                  break;
               case 2:
                  componentName = "VJOURNAL";
                  break;
               case 1:
                  componentName = "VTODO";
                  break;
               case 3:
                  throw new XUZ(222,
                        "You cannot Put VFREEBUSY events.");
            }
            kM(output, "BEGIN", componentName);
            kM(output, "UID", xN());
            // An empty timestamp is replaced by the text UYK.N().b("") returns.
            if (XUq.WW(xa())) {
               kM(output, "DTSTAMP", UYK.N().b(""));
            }
            else {
               kM(output, "DTSTAMP", xa());
            }
            kM(output, "DTSTART", xk());
            // ATTENDEE and EXDATE hold comma-separated lists and are split into one line per
            // value; EXDATE takes its per-value parameters from recurrence.r().
            WriteList(output, "ATTENDEE", T());
            kM(output, "CATEGORIES", z());
            kM(output, "CLASS", xc());
            kM(output, "COMPLETED", xx());
            kM(output, "CREATED", xF());
            kM(output, "DESCRIPTION", xV());
            kM(output, "DURATION", xM());
            kM(output, "DUE", xg());
            kM(output, "DTEND", xp());
            kM(output, "LAST-MODIFIED", xB());
            kM(output, "LOCATION", xh());
            kM(output, "ORGANIZER", xi());
            kL(output, "PRIORITY", r());
            kM(output, "RDATE", recurrence.E());
            WriteList(output, "EXDATE", recurrence.V(), recurrence.r());
            kM(output, "EXRULE", recurrence.b());
            kM(output, "RECURRENCE-ID", recurrence.m());
            kM(output, "RRULE", recurrence.T());
            kL(output, "SEQUENCE", d());
            kM(output, "STATUS", xU());
            kM(output, "SUMMARY", xJ());
            kM(output, "TRANSP", xl());
            kM(output, "URL", url);
            kM(output, "RELATED-TO", relatedTo);

            if(alarms == null) alarms = new XXw();
            if(customProperties == null) customProperties = new XXw();

            // Alarm text from p() is copied raw, then each custom property is written as a line
            // with its own parameters.
            for (int index = 0; index < alarms.Count; index++) {
               UYD alarm = (UYD) alarms[index];
               output.F(alarm.p());
            }
            for (int index = 0; index < customProperties.Count; index++) {
               UYg property = (UYg) customProperties[index];
               N(output, property.b(), property.g(), property.F());
            }
            kM(output, "END", componentName);
         }

         private void WriteCalendarFooter(XUM output) {
            kM(output, "END", "VCALENDAR");
         }

         private void WriteList(
             XUM output,
             string name,
             string values) {
            WriteList(output, name, values, "");
         }

         /// <summary>
         /// Splits values at commas and writes one line per piece, pairing each with the next
         /// comma-separated piece of attributes. For values a,b and attributes X the lines are
         /// NAME;X:a then NAME:b; with attributes X,Y they are NAME;X:a and NAME;Y:b. Splitting
         /// stops at a comma in position 0, so values ,a becomes a single line with value ,a; null
         /// or empty values write nothing.
         /// </summary>
         private void WriteList(
             XUM output,
             string name,
             string values,
             string attributes) {
            if (values == null || !(values.Length > 0)) return;
            string value = "";
            string valueAttributes = "";
            int comma = 0;
            int attributeComma = 0;
            do {
               comma = values.IndexOf(",");
               if (comma > 0) {
                  value = XUq.z(values, 0, comma);
                  values = XUq.Ai(values, comma + 1);
                  attributeComma = attributes.IndexOf(",");
                  if (attributeComma >= 0) {
                     valueAttributes = XUq.z(attributes, 0, attributeComma);
                     attributes = XUq.Ai(attributes, attributeComma + 1);
                  }
                  else {
                     valueAttributes = attributes;
                     attributes = "";
                  }
               }
               else {
                  value = values;
                  values = "";
                  valueAttributes = attributes;
                  attributes = "";
               }
               N(output, name, value, valueAttributes);
            }
            while (comma > 0);
         }

         /// <summary>
         /// Walks a multistatus reply. An empty body reports error 701 through et and returns
         /// without throwing, and a root whose name lacks multistatus throws XUZ 700. Response
         /// positions here are 0-based through the [%i] form of reader.y. Each response starts from
         /// a reset event, then gets its absolute href, status, ETag and calendar-data.
         /// </summary>
         private void ParseReportResponse() {
            if (Ec().Length == 0) {
               et(701, "Calendar is empty.");
               return;
            }
            ULc reader = new ULc();
            UoK parser = new UoK(component, new object());
            parser.Lr(true);
            parser.LK(true);
            parser.Lb(XUq.bk(Ec()));
            parser.Lp("/");
            if (parser.bj().IndexOf("multistatus") == -1)
               throw new XUZ(700, "Unrecognized response.");
            int count = parser.bV();
            for (int index = 0; index < count; index++) {
               ResetEvent();
               url = ToAbsoluteUrl(
                     base.DI(),
                     reader.y(parser, "/multistatus/[%i]/href", index));
               statusLine = reader.y(parser, "/multistatus/[%i]/propstat/status", index);
               bC(reader.y(parser, "/multistatus/[%i]/propstat/prop/getetag", index));
               this.calendarData = reader.y(parser,
                     "/multistatus/[%i]/propstat/prop/calendar-data", index);

               // When propstat carries no status, the response-level status is used.
               if (statusLine.Length == 0) {
                  statusLine = reader.y(parser, "/multistatus/[%i]/status", index);
               }
               // A response with calendar data fires one callback per component through
               // ParseCalendar; one without fires a single callback with an empty summary so that
               // response still reaches the owner. DR() follows each response.
               if (this.calendarData.Length > 0) ParseCalendar(this.calendarData, 1);
               else
                  F(DI(), w(), xe(), this.calendarData, "");
               DR();
            }
         }

         /// <summary>
         /// Copies one component at path into the fields. Attendees, alarms and recurrence start
         /// fresh, but freeBusy is only created when null, so free/busy ranges from several
         /// components in one parse accumulate. An element name other than the four component names
         /// returns early with type 0 and only attendees, alarms and recurrence reset. Because the
         /// setters used here empty originalCalendar, callers that keep the text call SaveOriginal
         /// afterwards.
         /// </summary>
         private void ReadEvent(
             UoK parser,
             string path) {
            ULc reader = new ULc();
            recurrence = new Uba();
            alarms = new XXw();
            C("");
            if(freeBusy == null) freeBusy = new XXw();
            h(0);
            parser.Lp(path);
            string name = parser.bj();
            if (XUq.Am(name, "VEVENT")) h(0);
            else if (XUq.Am(name, "VTODO")) h(1);
            else if (XUq.Am(name, "VJOURNAL")) h(2);
            else if (XUq.Am(name, "VFREEBUSY")) h(3);
            else return;
            // PRIORITY and SEQUENCE text is passed through reader.w to get the ints that r and x
            // store.
            r(reader.w(reader.g(parser, path, "/PRIORITY")));
            x(reader.w(reader.g(parser, path, "/SEQUENCE")));
            i(reader.g(parser, path, "/CATEGORIES"));
            A(reader.g(parser, path, "/CLASS"));
            K(reader.g(parser, path, "/COMPLETED"));
            V(reader.g(parser, path, "/CREATED"));
            U(reader.g(parser, path, "/DESCRIPTION"));
            bn(reader.g(parser, path, "/DURATION"));
            bb(reader.g(parser, path, "/DUE"));
            bg(reader.g(parser, path, "/DTEND"));
            bQ(reader.g(parser, path, "/LAST-MODIFIED"));
            bO(reader.g(parser, path, "/LOCATION"));
            bW(reader.g(parser, path, "/ORGANIZER"));
            recurrence.y(reader.g(parser, path, "/RDATE"));
            recurrence.E(reader.g(parser, path, "/EXRULE"));
            recurrence.J(reader.g(parser, path, "/RECURRENCE-ID"));
            recurrence.V(reader.g(parser, path, "/RRULE"));
            bF(reader.g(parser, path, "/DTSTART"));
            bS(reader.g(parser, path, "/STATUS"));
            bh(reader.g(parser, path, "/SUMMARY"));
            br(reader.g(parser, path, "/DTSTAMP"));
            bL(reader.g(parser, path, "/TRANSP"));
            bM(reader.g(parser, path, "/UID"));
            // The URL property is assigned directly, so an event without one leaves url empty and
            // ParseCalendar then falls back to its base URL.
            url = reader.g(parser, path, "/URL");
            bx(reader.g(parser, path, "/RELATED-TO"));

            
            // Child positions are 1-based; this loop handles VALARM, FREEBUSY, ATTENDEE and EXDATE
            // children one by one, so repeated entries are all kept.
            parser.Lp(path);
            int count = parser.bV();
            for (int index = 1; index <= count; index++) {
               parser.Lp(path + "/[" + index.ToString() + "]");
               if (parser.bj().Equals("VALARM")) {
                  UYD alarm = new UYD();
                  alarm.et(parser, path + "/[" + index.ToString() + "]");
                  alarms.Add(alarm);
               }
               else if (parser.bj().Equals("FREEBUSY")) {
                  // The range text and its FBTYPE parameter are stored and also sent to the owner.
                  String range = parser.bZ();
                  String freeBusyType = parser.LT("FBTYPE");
                  freeBusy.Add(new UYt(freeBusyType, range));
                  F(freeBusyType, range);
               }
               else if (parser.bj().Equals("ATTENDEE")
                     && parser.bZ()
                           .Length > 0) {

                  // Attendees are joined with commas. With attendeeFormat 1 each is prefixed by
                  // its parameters as name=value pairs separated by semicolons with a colon after
                  // the last, so parameters ROLE=R and RSVP=X before value V give ROLE=R;RSVP=X:V.
                  if (attendees.Length > 0) attendees += ",";
                  if (attendeeFormat == 1) {
                     for (int param = 0; param < parser.bg(); param++) {
                        attendees = attendees + parser.p(param) + "="
                              + parser.z(param);
                        attendees += param == parser.bg() - 1 ? ":" : ";";
                     }
                  }
                  attendees += parser.bZ();
               }
               else if (parser.bj().Equals("EXDATE")
                     && parser.bZ()
                           .Length > 0) {

                  // Each exception date is appended with a comma to the list read by
                  // recurrence.V() and written back through g.
                  String exceptionDates = recurrence.V();
                  if (exceptionDates != null && exceptionDates.Length > 0) exceptionDates += ",";
                  exceptionDates += parser.bZ();
                  recurrence.g(exceptionDates);
               }
            }
         }

         private void ParseSingleEvent(string data) {
            ParseCalendar(data, 0);
         }

         /// <summary>
         /// Parses iCalendar text after ConvertToXml. Timezone, PRODID and VERSION are read first,
         /// VERSION defaulting to 2.0. Mode 0 reads only the first component found, checked in the
         /// order VEVENT, VTODO, VJOURNAL, VFREEBUSY, and fires no event-details callback; mode 1
         /// reads every such child of VCALENDAR and fires one callback after each.
         /// </summary>
         private void ParseCalendar(
             string data,
             int mode) {
            string xml = ConvertToXml(data);
            // With DebugTrace on, the generated XML is passed to kP as direction 0 with a count of
            // 0.
            if (tmi) {
               kP(0, 0, XUq.bo(xml));
            }

            UoK parser = new UoK(component, new object());
            parser.LK(true);
            parser.Lr(true);
            parser.Lb(xml);
            timezone.o(parser);
            ULc reader = new ULc();
            serverProductId = reader.b(parser, "/VCALENDAR/PRODID");
            version = reader.b(parser, "/VCALENDAR/VERSION");
            if (version.Length == 0) version = "2.0";
            if (mode == 0) {
               h(0);
               string eventPath = "";
               if (parser.LS("/VCALENDAR/VEVENT")) eventPath = "/VCALENDAR/VEVENT";
               else if (parser.LS("/VCALENDAR/VTODO")) eventPath = "/VCALENDAR/VTODO";
               else if (parser.LS("/VCALENDAR/VJOURNAL")) eventPath = "/VCALENDAR/VJOURNAL";
               else if (parser.LS("/VCALENDAR/VFREEBUSY")) eventPath = "/VCALENDAR/VFREEBUSY";
               else {
                  return;
               }
               ReadEvent(parser, eventPath);
            }
            else if (mode ==
                  1) {
               // Values shared by every callback are fixed before the loop: the ETag is refreshed
               // from the headers but the earlier one is kept when none came back, the status
               // falls back from statusLine to EF(), and the URL falls back from url to the
               // request URL.
               String previousETag = xe();
               UpdateETag();
               String responseStatus = w().Length > 0 ? w() : EF();
               String eventETag = xe().Length > 0 ? xe() : previousETag;
               string eventData = calendarData;
               String baseUrl = url.Length > 0 ? url : base.DI();
               parser.Lp("/VCALENDAR");
               int count = parser.bV();
               for (int index = 1; index <= count; index++) {
                  string childPath = "/VCALENDAR/[" + index.ToString() + "]";
                  parser.Lp(childPath);
                  String name = parser.bj();
                  if (XUq.Am(name, "VEVENT") || XUq.Am(name, "VTODO") ||
                        XUq.Am(name, "VJOURNAL") ||
                        XUq.Am(name, "VFREEBUSY")) {
                     // With DebugTrace on, each callback carries that component's own text from
                     // bD() instead of the whole calendar.
                     if (tmi) eventData = parser.bD();
                     ReadEvent(parser, childPath);
                     F(url.Length > 0 ? url : baseUrl, responseStatus, eventETag, eventData, xJ());
                  }
               }
            }
         }

         /// <summary>
         /// Rewrites iCalendar text as XML. Line endings become CRLF first: a lone LF gets a CR
         /// before it and a lone CR gets an LF after it, so A, LF, B, CR, C becomes A CRLF B CRLF
         /// C, while an LF at position 0 is left alone. BEGIN and END lines become tags named by
         /// their value. Other lines become an element named by the first semicolon token of
         /// line.b(), with later tokens as attributes and the escaped line.g() as content, so
         /// DTSTART;TZID=Z:V becomes a DTSTART element with TZID="Z" and content V.
         /// </summary>
         private string ConvertToXml(string data) {
            XUM output = new XUM();
            XXw lines = new XXw();
            XXq normalized = new XXq();

            for (int index = 0; index < data.Length; index++) {
               if (index > 0 &&
                  data[index] == '\n' &&
                  data[index - 1] != '\r')
                  normalized.OI('\r');
               normalized.OI(data[index]);
               if (data[index] == '\r' &&
                  (index == data.Length - 1 || data[index + 1] != '\n'))
                  normalized.OI('\n');
            }

            UsN.PB(lines, normalized.F());

            for (int lineIndex = 0; lineIndex < lines.Count; lineIndex++) {
               UFF line = (UFF) lines[lineIndex];
               if (line.N("BEGIN")) output.F("<" + line.g() + ">\r\n");
               else if (line.N("END")) output.F("</" + line.g() + ">\r\n");
               else {
                  XXM tokens = new XXM(line.b(), ";");
                  string name = tokens.N();
                  string attributes = "";
                  while (tokens.i()) {
                     string token = tokens.N();
                     String[] parts = XUq.y(token, "=", false, false);
                     if (parts.Length == 2) {
                        // Folded continuations (CRLF plus a space) are removed from parameter
                        // values before escaping and quoting; a token such as X= that splits into
                        // one part gets an empty quoted value, and a token without = is kept bare.
                        token = parts[0] + "=\""
                              + EscapeXml(parts[1].Replace("\r\n ", ""))
                              + "\"";
                     }
                     else if (parts.Length == 1 && token.Contains("=")) {
                        token = parts[0] + "=\"\"";
                     }
                     attributes = attributes + " " + token;
                  }
                  output.F("<" + name + attributes + ">");
                  output.F(EscapeXml(line.g().Replace("\r\n ", "")));
                  output.F("</" + name + ">\r\n");
               }
            }
            return output.o();
         }

         /// <summary>
         /// Sets eTag from the ETag header held in twz, or to empty when the response had none.
         /// </summary>
         private void UpdateETag() {
            UFF header = UsN.Pe(twz, "ETag");
            if (header == null) bC("");
            else bC(header.g());
         }

         /// <summary>
         /// Keeps data as the unedited original, with copies of alarms, free/busy entries, custom
         /// properties, timezone and recurrence made through UYD.J, UYt.d, UYg.J, UbU.Ro and Uba.q
         /// for IsUnchanged to compare later. Null or empty data clears everything instead.
         /// </summary>
         private void SaveOriginal(
             string data) {
            if (data == null || data.Length == 0) {
               ClearOriginal();
               return;
            }
            // store off original data
            originalCalendar = data;
            originalAlarms = new XXw();
            originalFreeBusy = new XXw();
            originalCustomProperties = new XXw();
            for (int index = 0; alarms != null && index < alarms.Count; index++)
               originalAlarms.Add(UYD.J(alarms[index]));
            for (int index = 0; freeBusy != null && index < freeBusy.Count; index++)
               originalFreeBusy.Add(UYt.d(freeBusy[index]));
            for (int index = 0; customProperties != null && index < customProperties.Count; index++)
               originalCustomProperties.Add(UYg.J(customProperties[index]));
            originalTimezone = UbU.Ro(timezone);
            originalRecurrence = Uba.q(recurrence);
         }

         /// <summary>
         /// Sets the snapshots to null; IsUnchanged treats null lists as empty.
         /// </summary>
         private void ClearOriginal() {
            originalCalendar = "";
            originalAlarms = null;
            originalFreeBusy = null;
            originalCustomProperties = null;
            originalTimezone = null;
            originalRecurrence = null;
         }

         /// <summary>
         /// Returns true only when an original text exists and the alarms, free/busy entries,
         /// custom properties, timezone and recurrence all match their snapshots, lists compared
         /// pairwise in order. Scalar fields need no check because their setters already empty
         /// originalCalendar. A mismatch or a missing original calls ClearOriginal, so once false
         /// it stays false until SaveOriginal runs again.
         /// </summary>
         private bool IsUnchanged() {
            if (originalCalendar != null && originalCalendar.Length > 0) {
               XXw current = alarms;
               XXw original = originalAlarms;
               if(current == null) current = new XXw();
               if(original == null) original = new XXw();
               if (current.Count != original.Count) {
                  ClearOriginal();
                  return false;
               }
               for (int index = 0; index < current.Count; index++) {
                  if (!UYD.eR(current[index], original[index])) {
                     ClearOriginal();
                     return false;
                  }
               }

               current = freeBusy;
               original = originalFreeBusy;
               if(current == null) current = new XXw();
               if(original == null) original = new XXw();
               if (current.Count != original.Count) {
                  ClearOriginal();
                  return false;
               }
               for (int index = 0; index < current.Count; index++) {
                  if (!UYt.d(current[index], original[index])) {
                     ClearOriginal();
                     return false;
                  }

               }

               current = customProperties;
               original = originalCustomProperties;
               if(current == null) current = new XXw();
               if(original == null) original = new XXw();
               if (current.Count != original.Count) {
                  ClearOriginal();
                  return false;
               }
               for (int index = 0; index < current.Count; index++) {
                  if (!UYg.w(current[index], original[index])) {
                     ClearOriginal();
                     return false;
                  }
               }

               if (!UbU.o(timezone, originalTimezone)) {
                  ClearOriginal();
                  return false;
               }
               
               if (!Uba.w(recurrence, originalRecurrence)) {
                  ClearOriginal();
                  return false;
               }
               
               return true;
            }

            ClearOriginal();
            return false;
         }

         /// <summary>
         /// Only hrefs beginning with a slash are joined to the base host; anything else, such as a
         /// full URL, is returned unchanged.
         /// </summary>
         private string ToAbsoluteUrl(
             string baseUrl,
             string path) {
            if (!path.StartsWith("/")) return path;
            return CombineUrl(baseUrl, path);
         }

         private string CombineUrl(
             string baseUrl,
             string path) {
            int schemeIndex = baseUrl.IndexOf("://");
            int index = baseUrl.IndexOf("/", schemeIndex < 0 ? 0 : schemeIndex + 3);
            if (index < 0 && schemeIndex >= 0 && baseUrl.Length > schemeIndex + 3)
               index = baseUrl.Length;
            if (index < 0)
               throw new XUZ(202, "Invalid URL: " + baseUrl);
            string host = XUq.z(baseUrl, 0, index);
            path = XUq.o(path);
            if (!path.StartsWith("/")) {
               path = "/" + path;
            }
            return host + path;
         }

         /// <summary>
         /// Replaces the five XML special characters with entity references and copies each other
         /// character unchanged.
         /// </summary>
         private string EscapeXml(string text) {
            XXq output = new XXq();
            char current;
            for (int index = 0; index < text.Length; index++) {
               current = text[index];
               switch (current) {
                  case '<':
                     output.OI("&lt;");
                     break;
                  case '>':
                     output.OI("&gt;");
                     break;
                  case '\'':
                     output.OI("&apos;");
                     break;
                  case '"':
                     output.OI("&quot;");
                     break;
                  case '&':
                     output.OI("&amp;");
                     break;
                  default:
                     output.OI(current);
                     break;
               }
            }
            return output.F();
         }

         /// <summary>
         /// Writes a start tag with no attributes.
         /// </summary>
         internal static void kH(
               XUM output,
               string prefix,
               string element) {
            g(output, prefix, element, "");
         }

         /// <summary>
         /// Writes a start tag; attribute text not already beginning with a space gets one, so both
         /// forms end up with a single separating space.
         /// </summary>
         internal static void g(
               XUM output,
               string prefix,
               string element,
               string attributes) {
            output.F("<" + prefix + element);
            if (attributes.Length > 0) {
               if (attributes[0] != ' ') output.q(' ');
               output.F(attributes);
            }
            output.F(">\r\n");
         }

         internal static void ku(
               XUM output,
               string prefix,
               string element) {
            output.F("</" + prefix + element + ">\r\n");
         }

         /// <summary>
         /// Integer elements go through the same writer as text, and since the number text is never
         /// empty they are never self-closed.
         /// </summary>
         internal static void E(
             XUM output,
             string prefix,
             string element,
             int value) {
            V(output, prefix, element, value, "");
         }

         internal static void V(
             XUM output,
             string prefix,
             string element,
             int value,
             string attributes) {
            b(output, prefix, element, value.ToString() ?? "", attributes);
         }

         internal static void J(
             XUM output,
             string prefix,
             string element,
             string value) {
            b(output, prefix, element, value, "");
         }

         /// <summary>
         /// Writes an XML element, self-closing when the value is null or empty; the value is
         /// written as given, so callers escape it first where needed, as BuildMkCalendarBody does.
         /// </summary>
         internal static void b(
             XUM output,
             string prefix,
             string element,
             string value,
             string attributes) {
            output.F("<" + prefix + element);
            if (attributes.Length > 0) {
               if (attributes[0] != ' ') output.q(' ');
               output.F(attributes);
            }
            if (value == null || value.Length == 0) {
               output.F("/>\r\n");
               return;
            }
            output.F(">" + value + "</" + prefix + element + ">\r\n");
         }

         /// <summary>
         /// Integer iCalendar lines: the number text is never empty, so the line is written even
         /// for 0.
         /// </summary>
         internal static void kL(
             XUM output,
             string name,
             int value) {
            V(output, name, value, "");
         }

         internal static void kM(
               XUM output,
               string name,
               string value) {
            N(output, name, value, "");
         }

         internal static void V(
             XUM output,
             string name,
             int value,
             string attributes) {
            N(output, name, value.ToString() ?? "", attributes);
         }

         /// <summary>
         /// Writes one iCalendar content line as NAME;attributes:value followed by CRLF, such as
         /// DTSTART;TZID=Z:V. A null or empty value skips the line, which is how optional
         /// properties are left out.
         /// </summary>
         internal static void N(
             XUM output,
             string name,
             string value,
             string attributes) {
            if (value != null && value.Length > 0) {
               output.F(name);
               if (attributes.Length > 0) output.F(";" + attributes);
               output.F(":" + value + "\r\n");
            }
         }

       /// <summary>
       /// Handles named settings. For most of them setting.J() true means a read that returns the
       /// current value; otherwise the value from setting.g(), b() or l() is stored and an empty
       /// string returned. StartCalendar, BuildEvent and EndCalendar act only on reads and, used in
       /// that order, build a multi-event calendar: StartCalendar empties calendarBuilder and
       /// writes a header without METHOD, each BuildEvent appends the current fields as one
       /// component, and EndCalendar adds the footer and returns the text. Unknown names go to the
       /// base.
       /// </summary>
       protected internal override String Ys(XUL setting) {
         if (setting.N("FullRequest")) {
            // FullRequest joins the bytes of twp with those from Y.C(); FullResponse joins EF(),
            // Es() and the body with CRLF between them.
            return XUq.bk(twp) + XUq.bk(Y.C());
         }
         else if (setting.N("FullResponse")) {
            return EF() + "\r\n" + Es() + "\r\n" + XUq.bk(Ec());
         }
         else if (setting.N("Version")) {
            if (setting.J()) return version;
            version = setting.g();
         }
         else if (setting.N("ServerVersion")) {
            if (setting.J()) return serverVersion;
            serverVersion = setting.g();
         }
         else if (setting.N("ProductId")) {
            if (setting.J()) return productId;
            productId = setting.g();
         }
         else if (setting.N("ServerProductId")) {
            if (setting.J()) return serverProductId;
            serverProductId = setting.g();
         }
         else if (setting.N("DebugTrace")) {
            // DebugTrace also makes ParseCalendar report its XML and pass each component's own
            // text to callbacks.
            if (setting.J()) return tmi ? "True" : "False";
            tmi = setting.b();
         }
         else if (setting.N("AuthScheme")) {
            if (setting.J()) return Dr().ToString() ?? "";
            Az(setting.l());
         }
         else if (setting.N("ExpandRecurringEvents")) {
            if (setting.J()) return expandRecurringEvents ? "True" : "False";
            expandRecurringEvents = setting.b();
         }
         else if (setting.N("StartCalendar")) {
            if (setting.J()) {
               calendarBuilder.C();
               WriteCalendarHeader(calendarBuilder, false);
            }
         }
         else if (setting.N("BuildEvent")) {
            if (setting.J()) {
               WriteEvent(calendarBuilder);
            }
         }
         else if (setting.N("EndCalendar")) {
            if (setting.J()) {
               WriteCalendarFooter(calendarBuilder);
               return calendarBuilder.o();
            }
         }
         else if (setting.N("RecurrenceExceptionDatesAttrs")) {
            if (setting.J()) {
               return recurrence.r();
            }
            recurrence.N(setting.g());
         }
         else if (setting.N("ListCalendars")) {
            // ListCalendars runs bU with the URL from setting.y() whatever J() returns; the
            // results are then read through the ListCalendarsResult settings.
            string serverUrl = setting.y();
            bU(serverUrl);
         }
         else if (setting.N("ListCalendarsResultCount") && setting.J()) {
            return calendars.Count.ToString() ?? "";
         }
         else if (setting.N("ListCalendarsResultURL") && setting.J()) {
            // The index from setting.d() must be below the number of listed calendars, or XUZ 202
            // is thrown.
            int index = setting.d();
            if (index >=
                  calendars.Count) throw new XUZ(202, "Invalid index");
            return ((UYL) calendars[index]).l();
         }
         else if (setting.N("ListCalendarsResultDisplayName") && setting.J()) {
            int index = setting.d();
            if (index >=
                  calendars.Count) throw new XUZ(202, "Invalid index");
            return ((UYL) calendars[index]).o();
         }
         else if (setting.N("StatusLine") && setting.J()) {
            return EF();
         }
         else if (setting.N("Depth")) {
            if (setting.J()) return base.T().ToString() ?? "";
            // The depth set here is the value bU saves and restores around its depth-2 query.
            V(setting.l());
         }
         else if (setting.N("Created")) {
            if (setting.J()) return xF() ?? "";
            // Created is set through V(string), which also empties originalCalendar.
            V(setting.y());
         }
         else if (setting.N("AttendeeFormat")) {
            if (setting.J()) return attendeeFormat.ToString() ?? "";
            // AttendeeFormat 1 makes ReadEvent prefix each attendee with its parameters.
            attendeeFormat = setting.l();
         }
         else return base.Ys(setting);
         return "";
      }
   }
}
