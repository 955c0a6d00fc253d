using System;
using System.Reflection;
using nsoftware.IPWorks;
using nsoftware.IPWorksInternal.System;
namespace zalveZo
{
  /// <summary>
  /// Only one calendar object is held at a time: ParseMultiStatus and multi-component parsing
  /// overwrite the fields for each item and report it through EventDetails before going on to the
  /// next, so callers must read per-item data inside that event.
  /// </summary>
  internal sealed class Jbz : JOQ
  {
    // event types
    private const int EventTypeEvent = 0;
    private const int EventTypeTodo = 1;
    private const int EventTypeJournal = 2;
    private const int EventTypeFreeBusy = 3;
    private const int EventTypeAll = 4;

    // fields
    private                string serverProductId;        // The server-supplied value of the Product-ID property.
    private                string serverVersion;          // The server-supplied calendar version.
    /// <summary>
    /// Written as the PRODID line of built calendars and of the MKCALENDAR timezone block; xS sets
    /// its default.
    /// </summary>
    private                string productId;              // Value for the Product-ID property (sent in body text)
    /// <summary>
    /// Becomes the xml:lang attribute of calendar-description in MKCALENDAR bodies; when empty,
    /// "en" is used.
    /// </summary>
    private                string descriptionLanguage;    // Language code to be included with calendar description
    private                string maxDateTime;            // This is the maximum date and time the server will allow an object to be scheduled for.
    private                string minDateTime;            // This is the minimum date and time the server will allow an object to be scheduled for.
    private                string supportedCalendarData;  // Supported calendar data as specified by the server.
    /// <summary>
    /// Written into VERSION lines and into the supported-calendar-data element; ParseCalendar
    /// replaces it with the server's VERSION value and falls back to "2.0" when that is missing.
    /// </summary>
    private                string version;                // Calendar version.
    /// <summary>
    /// Holds the calendar text of the current response or import; ParseMultiStatus sets it per
    /// response from calendar-data, and sr sets it when it builds text instead of reusing
    /// rawCalendar.
    /// </summary>
    private                string calendarData;           // The formatted calendar data.
    /// <summary>
    /// Chooses between the expand and limit-recurrence-set elements when BuildCalendarQuery filters
    /// by recurrence dates.
    /// </summary>
    private                bool expandRecurringEvents;    // Determines if calendar events recurrences will be expanded into calendar objects
    /// <summary>
    /// Comma-separated; WriteMultiValue writes one ATTENDEE line per item, and ParseEntity rebuilds
    /// it by appending each ATTENDEE child it finds.
    /// </summary>
    private                string attendees;              // A string that contains a comma-separated list of attendees for the event, todo, or journal
    private                string categories;             // For events, todo's, and journals - The Categories of this event.
    private                string classification;         // For events, todo's, and journals - The Class of this event.
    private                string completed;              // For todo's - The Completed date of this event.
    private                string created;                // For events, todo's, and journals - The Created date of this event.
    private                string description;            // For events, todo's, and journals - The Description of this event.
    private                string endDate;                // For events, todos and journals - Event end date.
    private                string lastModified;           // For events, todos and journals - The LAST-MODIFIED of this object.
    private                string location;               // For events, todos and journals - The Location of this event.
    private                string organizer;              // For events, todos and journals - Organizer of the event.
    /// <summary>
    /// Set per response by ParseMultiStatus from propstat/status, or from the response-level status
    /// when that is empty.
    /// </summary>
    private                string entityStatus;           // The HTTP status code that the server returned in response to this iCalendar object.
    private                string entityUrl;              // The URL of the entity that was added.
    /// <summary>
    /// Unlike the other setters, YX leaves rawCalendar alone, because WriteEvent never writes the
    /// etag into calendar text.
    /// </summary>
    private                string etag;                   // ETag property as returned by CalendarMultiGet.
    private                string startDate;              // For events, todos and journals - Start date-time of the event.
    private                string status;                 // For events, todo's, and journals - The Status of this event.
    private                string summary;                // For events, todo's, and journals - The Summary of this event.
    private                string timestamp;              // For events, todos and journals - Date/time stamp of the calendar object.
    private                string transparency;           // For events, todos and journals - Transparency.
    private                string uid;                    // For events, todos and journals - Unique ID.
    private                string duration;               // For events and todos - Duration of this event.
    private                string dueDate;                // For todos - Due date.
    // other
    private JmE control = null;
    // aggregates
    private                JYC firewall = new JYC();
    private                JYK reportFilter = new JYK();
    private                JYQ timezone = new JYQ();
    /// <summary>
    /// The saved* fields are set by StoreRawCalendar and compared by IsRawCalendarCurrent;
    /// ClearRawCalendar sets them to null, and the comparison treats a null list as empty.
    /// </summary>
    private                JYQ savedTimezone = new JYQ();
    private                KQl alarms = new KQl();
    private                KQl freeBusyRanges = new KQl();
    private                KQl customProperties = new KQl();
    private                KQl savedAlarms = new KQl();
    private                KQl savedFreeBusy = new KQl();
    private                KQl savedCustomProperties = new KQl();
    /// <summary>
    /// Filled with JbW entries by IQ, and read by D(string,int) and the ListCalendarsResult
    /// settings.
    /// </summary>
    private                KQl calendars = new KQl();
    // attributes and ints
    private                int maxInstances = 0;      // Maximum number of recurrence instances per calendar object.
    private                int maxAttendees = 0;      // Determines the maximum number of attendees that this event, todo, or journal can be scheduled for.
    private                int maxResourceSize = 0;   // This is the maximum resource size the server will allow to be stored per calendar object.
    /// <summary>
    /// Only the value 1 changes behavior: ParseEntity then puts the ATTENDEE parameters in front of
    /// each attendee value.
    /// </summary>
    private                int attendeeFormat = 0;    // Determines the format of the attendee string entered in the Attendees input parameter
    private                int eventType = 0;         // The type of the calendar object (event, todo, journal or free/busy).
    private                int sequence = 0;          // For events, todo's, and journals - The Sequence number of this event.
    private                int priority = 0;          // For events, todo's, and journals - The Priority of this event.
    private                string relatedTo = "";     // For events, todos and journals - Related-To.
    /// <summary>
    /// Emptied by every scalar setter and by ResetEntity; a non-empty value is reused verbatim by
    /// YP and sr only while IsRawCalendarCurrent finds the collections unchanged.
    /// </summary>
    private                string rawCalendar = "";   // The last calendar text received or exported.
    /// <summary>
    /// Collects the output of the StartCalendar, BuildEvent and EndCalendar settings, so several
    /// events can go into one calendar text.
    /// </summary>
    private                KKO calendarBuilder = new KKO();
    private                JYJ recurrence = new JYJ();
    private                JYJ savedRecurrence = new JYJ();
    /// <summary>
    /// When true, ParseCalendar sends the converted XML through qx as transfer data, and
    /// per-component EventDetails calls carry each component's QS() text.
    /// </summary>
    internal               bool tqv = false;    // This configuration value is for debugging purposes.
    
    // constructor
    public Jbz(object p0, object p1) : base(p0,p1)
    {
	
	// Any other kind of first argument leaves control null, so the object still works but raises
	// no events.
	if (p0 is JmE)
	  control = (JmE)p0;
	try
	  {
	    // xS sets every default; a KQQ thrown during that reset is swallowed so construction
	    // itself does not fail.
	    xS();
	  }
	catch (KQQ)
	  {
	  }
    }


    /// <summary>
    /// Raised once for each FREEBUSY child found by ParseEntity, with the FBTYPE value first and
    /// the period text second.
    /// </summary>
    public void s(string p0, string p1)
    {
      if (control != null)
	control.FireFreeBusy(p0, p1);
    }

    

    /// <summary>
    /// The arguments are passed through in order; callers in this class send entity URL, status or
    /// status line, etag, calendar data and summary.
    /// </summary>
    public void y(string p0, string p1, string p2, string p3, string p4)
    {
      if (control != null)
	control.FireEventDetails(p0, p1, p2, p3, p4);
    }

    public override void tI(int p0, string p1)
    {
      if(control != null)
	control.FireError(p0, p1);
    }
    /// <summary>
    /// The control's Transfer event gets an extra value from ufi[p0].R(p1), and the base handler
    /// runs afterwards in every case.
    /// </summary>
    public override void qx(int p0, long p1, byte[] p2)
    {
      if(control != null)
	control.FireTransfer(p0, p1, ufi[p0].R(p1), p2);
      base.qx(p0, p1, p2);
    }
    public override void kI(string p0, int p1, string p2, string p3)
    {
      if(control != null)
	control.FireConnectionStatus(p0, p1, p2);
    }
    public override void tk(int p0, string p1)
    {
      if(control != null)
	control.FireConnected(p0, p1);
    }
    /// <summary>
    /// The Header event is suppressed while wjw is non-null; mI applies the same rule to SetCookie.
    /// </summary>
    public override void tS(string p0, string p1)
    {
      if(control != null && wjw == null)
	control.FireHeader(p0, p1);
    }
    public override void tq(string p0, bool [] p1)
    {
      if(control != null)
	control.FireRedirect(p0, p1);
    }
    public override void qL(string p0, int p1, string p2)
    {
      if(control != null)
	control.FireStatus(p0, p1, p2);
    }
    public override void Lf(int p0)
    {
      if(control != null)
	control.FireStartTransfer(p0);
    }
    public override void Lt(int p0)
    {
      if(control != null)
	control.FireEndTransfer(p0);
    }
    public override void mI(string p0, string p1, string p2, string p3, string p4, bool p5)
    {
      if(control != null && wjw == null)
	control.FireSetCookie(p0, p1, p2, p3, p4, p5);
    }

    /// <summary>
    /// The base handler runs before the Disconnected event is raised, the reverse of the order in
    /// qx.
    /// </summary>
    public override void tv(int p0, string p1) {
      base.tv(p0, p1);
      if (control != null)
	{
	  control.FireDisconnected(p0,p1);
	}
    }

    public override void qh(int p0, string p1, string p2) {
      if (control != null)
	{
	  control.FireLog(p0,p1,p2);
	}
    }
    
    
    /// <summary>
    /// Recreates firewall if it was nulled through Q(JYC) and calls s(this) only when firewall.F()
    /// is not this object, so repeated calls before each request do not rebind.
    /// </summary>
    private void BindFirewall()
    {
      if (firewall == null)
	firewall = new nsoftware.IPWorksInternal.System.JYC();
      if ((object)firewall.F() != (object)this)
	firewall.s(this);
    }

    public                 JYC B()
    {
      return firewall;
    }

    public                 JYK i()
    {
      return reportFilter;
    }

    public                 JYJ c()
    {
      return recurrence;
    }

    public                 JYQ g()
    {
      return timezone;
    }

    public                 KQl e()
    {
      return alarms;
    }

    public                 KQl u()
    {
      return customProperties;
    }
    public                 KQl F()
    {
      return freeBusyRanges;
    }
    public                 KQl Q()
    {
      return calendars;
    }

    /// <summary>
    /// These aggregate setters do not empty rawCalendar; a changed timezone or recurrence is still
    /// caught later, because IsRawCalendarCurrent compares them against the saved snapshots.
    /// </summary>
    public void Q(JYC p0)
    {
      firewall = p0;
    }

    public void F(JYK p0)
    {
      reportFilter = p0;
    }

    public void c(JYJ p0)
    {
      recurrence = p0;
    }

    public void B(JYQ p0)
    {
      timezone = p0;
    }

    
    // accessors
    
    public string V()
    {
      return productId;
    }
    
    
    // mutators
    public void X(int p0)
    {
      // Values 0 to 3 are accepted, so EventTypeAll (4) and negative values throw 222.
      if ((p0 < 0) || (p0 >= 4))
	throw new KQQ(222, "Invalid value for EventType.");
      // Emptying rawCalendar here and in every following setter forces YP and sr to rebuild text
      // from the fields after any edit.
      this.rawCalendar = "";
      this.eventType = p0;
    }
    public void K(int p0)
    {
      this.rawCalendar = "";
      this.priority = p0;
    }
    
    public void T(int p0)
    {
      this.rawCalendar = "";
      this.sequence = p0;
    }

    public void D(string p0)
    {
      this.rawCalendar = "";
      this.attendees = p0;
    }
    
    public void w(string p0)
    {
      this.rawCalendar = "";
      this.categories = p0;
    }

    public void g(string p0)
    {
      this.rawCalendar = "";
      this.classification = p0;
    }

    public void J(string p0)
    {
      this.rawCalendar = "";
      this.completed = p0;
    }

    public void YU(string p0)
    {
      this.rawCalendar = "";
      this.created = p0;
    }

    public void YY(string p0)
    {
      this.rawCalendar = "";
      this.description = p0;
    }

    public void YI(string p0)
    {
      this.rawCalendar = "";
      this.duration = p0;
    }

    public void YQ(string p0)
    {
      this.rawCalendar = "";
      this.dueDate = p0;
    }

    public void YF(string p0)
    {
      this.rawCalendar = "";
      this.endDate = p0;
    }

    public void Yc(string p0)
    {
      this.rawCalendar = "";
      this.lastModified = p0;
    }

    public void YA(string p0)
    {
      this.rawCalendar = "";
      this.location = p0;
    }

    public void YB(string p0)
    {
      this.rawCalendar = "";
      this.organizer = p0;
    }

    public void YL(string p0)
    {
      this.rawCalendar = "";
      this.startDate = p0;
    }

    public void YS(string p0)
    {
      this.rawCalendar = "";
      this.status = p0;
    }

    public void YE(string p0)
    {
      this.rawCalendar = "";
      this.summary = p0;
    }

    public void Yh(string p0)
    {
      this.rawCalendar = "";
      this.timestamp = p0;
    }
    public void YO(string p0)
    {
      this.rawCalendar = "";
      this.transparency = p0;
    }

    public void YN(string p0)
    {
      this.rawCalendar = "";
      this.uid = p0;
    }

    public void Yr(string p0)
    {
      this.rawCalendar = "";
      this.relatedTo = p0;
    }
    /// <summary>
    /// Overrides the base member so that setting the entity URL also invalidates rawCalendar, since
    /// WriteEvent writes it as the URL property.
    /// </summary>
    public override void Ld(string p0)
    {
      this.rawCalendar = "";
      this.entityUrl = p0;
    }

    public void YX(string p0)
    {
      this.etag = p0;
    }

    // accessors for properties
    public int J()
    {
      return eventType;
    }

    public int D()
    {
      return priority;
    }

    public int M()
    {
      return sequence;
    }

    public override string xk()
    {
      return entityUrl;
    }

    public string l()
    {
      return entityStatus;
    }

    public string p()
    {
      return attendees;
    }

    public string sW()
    {
      return categories;
    }

    public string ss()
    {
      return classification;
    }

    public string sB()
    {
      return completed;
    }

    public string si()
    {
      return created;
    }

    public string sc()
    {
      return description;
    }

    public string sg()
    {
      return duration;
    }

    public string se()
    {
      return dueDate;
    }

    public string su()
    {
      return endDate;
    }

    public string sO()
    {
      return lastModified;
    }

    public string sF()
    {
      return location;
    }

    public string st()
    {
      return organizer;
    }

    public string sQ()
    {
      return startDate;
    }

    public string sk()
    {
      return status;
    }

    public string sA()
    {
      return summary;
    }

    public string sV()
    {
      return timestamp;
    }

    public string sJ()
    {
      return transparency;
    }

    public string sD()
    {
      return uid;
    }

    public string sM()
    {
      return etag;
    }
    
    public string sh()
    {
      return relatedTo;
    }

    // methods
    public void H(string p0, string p1, string p2)
    {
      // Sends the MKCALENDAR body from BuildMkCalendarBody to p0 through vx, after clearing
      // earlier response values.
      BindFirewall();
      ResetResponse();

      vx(p0, "MKCALENDAR", this.BuildMkCalendarBody(p1, p2));
    }
    
    /// <summary>
    /// Updates the display name and color of the listed calendar at index p1 (valid range 0 to
    /// calendars.Count - 1); only non-empty values are added as properties before by is called with
    /// p0.
    /// </summary>
    public void D(string p0, int p1)
    {
      BindFirewall();
      ResetResponse();

      if (p1 < 0 || p1 >= calendars.Count)
      {
	throw new KQQ(202, "Invalid Calendar index");
      }
      
      JbW  oCalendar = (JbW)calendars[p1];

      // base.V() runs both before the property edits and in the finally block, so it runs even
      // when by throws.
      base.V();
      try {
	this.R("I", "http://apple.com/ns/ical/");
	
	if (!KQJ.Sl(oCalendar.M()))
	  {
	    JSl oProp = new JSl("displayname");
	    oProp.l(1);
	    oProp.w(oCalendar.M());
	    qK(oProp);
	  }
	if (!KQJ.Sl(oCalendar.V()))
	  {
	    JSl oProp = new JSl("http://apple.com/ns/ical/", "calendar-color");
	    oProp.l(1);
	    oProp.w(oCalendar.V());
	    qK(oProp);
	  }
	this.by(p0);
      }
      finally {
	base.V();
      }
    }

    /// <summary>
    /// Calls bb with p0 without resetting any fields, unlike Yz, which also refreshes the etag
    /// afterwards.
    /// </summary>
    public void YK(string p0)
    {
      BindFirewall();
      this.bb(p0);
    }

    /// <summary>
    /// Sends this object as text/calendar to p0: the stored raw text when IsRawCalendarCurrent
    /// allows it, otherwise text built from the fields without a METHOD line.
    /// </summary>
    public void YP(string p0)
    {
      BindFirewall();
      ResetResponse();
      base.sg();
      this.bR("text/calendar");
      this.y(base.ss().X());
      // IsRawCalendarCurrent empties rawCalendar as a side effect when it returns false, so once
      // any collection changes, later calls also rebuild.
      if (IsRawCalendarCurrent())
	this.bK(KQJ.eD(this.rawCalendar));
      else
	this.bK(KQJ.eD(this.BuildCalendarText()));
      base.Ld(p0);
      this.hj(5);
      // Reads the ETag header of this response, and clears etag when the header is absent.
      this.UpdateETag();
    }

    /// <summary>
    /// Calls YP with the same argument and adds no behavior of its own.
    /// </summary>
    public void Ym(string p0)
    {
      YP(p0);
    }

    /// <summary>
    /// Fetches p0 and loads the body into the fields, raising EventDetails for each component in
    /// it.
    /// </summary>
    public void YT(string p0)
    {
      BindFirewall();
      ResetEntity();
      this.qc(p0);
      calendarData = KQJ.eQ(this.fs());
      // Parsing goes through the setters, and each setter empties rawCalendar, so StoreRawCalendar
      // must run after ParseCalendar; in the other order the stored text and snapshots would be
      // lost straight away.
      this.ParseCalendar(calendarData, 1);
      this.StoreRawCalendar(KQJ.eQ(this.fs()));
    }

    /// <summary>
    /// Sends an OPTIONS request to p0 after clearing all entity fields.
    /// </summary>
    public void YD(string p0)
    {
      BindFirewall();
      ResetEntity();
      base.sg();
      base.Ld(p0);
      this.tc("OPTIONS");
      this.y(base.ss().X());

      // The finally block puts tc back to "" even when bP throws, so the OPTIONS value cannot leak
      // into later requests.
      try {
	bP(1);
      } finally {
	this.tc("");
      }
    }

    /// <summary>
    /// Sends the calendar-query REPORT to p0 and handles each returned response through
    /// ParseMultiStatus.
    /// </summary>
    public void Yw(string p0)
    {
      BindFirewall();
      ResetEntity();
      this.vx(p0, "REPORT", this.BuildCalendarQuery());
      this.ParseMultiStatus();
    }

    /// <summary>
    /// Sends a free-busy REPORT to p0 and loads the single returned calendar; the response's ranges
    /// end up in freeBusyRanges and fire FreeBusy events.
    /// </summary>
    public void Yg(string p0)
    {
      BindFirewall();
      ResetEntity();  

      // A free-busy query is only sent with a start value, because BuildFreeBusyQuery writes no
      // time-range when both bounds are empty.
      if (reportFilter == null || reportFilter.n().Length == 0) {
	throw new KQQ(704, "You must set a ReportFilter.StartDate before requesting a Free/Busy report.");      
      }

      this.vx(p0, "REPORT", this.BuildFreeBusyQuery());
      calendarData = KQJ.eQ(this.fs());
      this.ParseSingleCalendar(calendarData);
      this.UpdateETag();
      // Raised once, with fH() as the second argument and the summary of the parsed component.
      this.y(base.xk(), this.fH(), this.sM(), calendarData, this.sA());
    }

    public void X(string p0, string p1)
    {
      BindFirewall();
      base.s(p0, p1);
    }

    public void V(string p0, string p1)
    {
      BindFirewall();
      this.K(p0, p1);
    }

    /// <summary>
    /// The XML content type is set before the request; YJ does the same before qe.
    /// </summary>
    public void Yv(string p0)
    {
      this.bR("text/xml; charset=\"utf-8\"");
      BindFirewall();
      this.qa(p0);
    }

    public void YJ(string p0)
    {
      this.bR("text/xml; charset=\"utf-8\"");
      BindFirewall();
      this.qe(p0);
    }

    public void Yz(string p0)
    {
      BindFirewall();
      this.bb(p0);
      this.UpdateETag();
    }

    /// <summary>
    /// Finds the user's calendars in three requests: the current-user-principal of p0, that
    /// principal's calendar-home-set, and a depth-2 listing of the home set whose calendar
    /// resources fill calendars.
    /// </summary>
    public void IQ(string p0)
    {
      BindFirewall();
      KQl            nsAddedNS = new KQl();
      // The list from base.J() is emptied and refilled in place for each request, so the caller's
      // entries are first copied into nsAddedNS and always put back in the finally block.
      KQl            nsSaveProps = base.J();     
      Jrh    xmlParser = new nsoftware.IPWorksInternal.System.Jrh();

      JOW myDocument = new nsoftware.IPWorksInternal.System.JOW(control, new Object());
      myDocument.se(true);
      int CurDepth = base.s();
      
      for (int i = 0; i < nsSaveProps.Count; i++)
	nsAddedNS.Add(nsSaveProps[i]);
      
      try
      {
	// Request the current-user-principal for principal-URL
	nsSaveProps.Clear();

	// Step one requests only current-user-principal.
	nsSaveProps.Add(new JSl("current-user-principal"));

	// Issue request
	this.bP(p0);

	// Now parse the response
	myDocument.sn(KQJ.eQ(this.fs()));
	string XPath = "/multistatus/response/propstat/prop/current-user-principal/href";
	string sCurUserPrinc = xmlParser.H(myDocument, XPath);

	// Request the calendar home set of the principal
	nsSaveProps.Clear();
	// Step two requests calendar-home-set at the principal href, which CombineUrl joins to the
	// scheme and host of p0.
	JSl        ePath = new nsoftware.IPWorksInternal.System.JSl("urn:ietf:params:xml:ns:caldav", 
									     "calendar-home-set");
	nsSaveProps.Add(ePath);
	
	this.bP(this.CombineUrl(p0, sCurUserPrinc));

	myDocument.Qp();
	myDocument.se(true);
	myDocument.sn(KQJ.eQ(this.fs()));

	XPath = "/multistatus/response/propstat/prop/calendar-home-set/href";
	string sCalHome = xmlParser.H(myDocument, XPath);

	// Before step three the caller's own properties come back, so the home-set listing returns
	// whatever properties the caller asked for.
	nsSaveProps.Clear();
	for (int i = 0; i < nsAddedNS.Count; i++)
	  nsSaveProps.Add(nsAddedNS[i]);
	
	// M is the same setter that the Depth setting uses; CurDepth, read from base.s() beforehand,
	// is restored in the finally block.
	this.M(2);
	this.bP(this.CombineUrl(p0, sCalHome));
	
	myDocument.Qp();
	myDocument.se(true);
	myDocument.sn(KQJ.eQ(this.fs()));
	// The previous list is cleared only after the third response has loaded, so a failure in an
	// earlier step leaves the old results in place.
	this.calendars.Clear();
	
	if (!myDocument.sz("/multistatus"))
	  throw new KQQ(202, "Invalid response received");
	
	myDocument.kD("/multistatus");
	int nResponses = myDocument.QZ();
	// Response indexes in these paths start at 1, unlike the 0-based [%i] template used by
	// ParseMultiStatus.
	for (int z = 1; z <= nResponses; z++)
	{

	  // Only responses whose resourcetype holds a calendar element become entries; other
	  // collections in the home set are skipped.
	  if (myDocument.sz("/multistatus/response[" +z.ToString() +"]/propstat/prop/resourcetype/calendar") )
	    {
	      JbW   oCalendar = new nsoftware.IPWorksInternal.System.JbW();
	      
	      // HREF OF CALENDAR
	      oCalendar.o("href", this.ResolveHref(p0, xmlParser.H(myDocument, "/multistatus/response[" +z.ToString() +"]/href")));
	      
	      myDocument.kD("/multistatus/response[" +z.ToString() +"]/propstat/prop");
	      KQl nsRespProps = myDocument.QD();
	      
	      for (int x = 0; x < nsRespProps.Count; x++)
		{
		  JOu property = (JOu)nsRespProps[x];
		  // Properties with PI() above zero are skipped; each remaining property is stored on the
		  // entry under its NW() name with its Pq() value.
		  if (property.PI() > 0)
		    {
		      continue;
		    }
		  oCalendar.o(property.NW(), property.Pq());
		}
	      this.calendars.Add( oCalendar );
	    }
	}
      
      }      
      finally {
	nsSaveProps.Clear();
	for (int i = 0; i < nsAddedNS.Count; i++)
	  nsSaveProps.Add(nsAddedNS[i]);
	
	this.M(CurDepth);
      }

    }

    /// <summary>
    /// Clears all entity fields before the base qN runs, so no values from an earlier object
    /// remain.
    /// </summary>
    public override void qN(string p0, string p1, string p2)
    {
      BindFirewall();
      ResetEntity();
      base.qN(p0, p1, p2);
    }

    /// <summary>
    /// Exports the object as calendar text with a METHOD line: either the unchanged raw text, with
    /// METHOD:REQUEST added when it has none, or text freshly built with METHOD.
    /// </summary>
    public string sr()
    {
      if (IsRawCalendarCurrent())
      {
	if (this.rawCalendar.IndexOf("METHOD:", System.StringComparison.Ordinal) == -1)
	  {
	    // Need to put in the method stuff
	    string mem = "BEGIN:VCALENDAR";
	    // iStart + mem.Length is the offset just past the first BEGIN:VCALENDAR;
	    // "\r\nMETHOD:REQUEST" is placed at that offset, so the next line follows on its own line.
	    int iStart = this.rawCalendar.IndexOf(mem, System.StringComparison.Ordinal);
	    if (iStart == -1)
	      throw new KQQ(704, "Unable to export this calendar. Missing BEGIN:VCALENDAR.");

	    string s = KQJ.s(this.rawCalendar, 0, iStart + mem.Length);
	    s += "\r\nMETHOD:REQUEST";
	    s += KQJ.oI(this.rawCalendar, iStart + mem.Length);
	    // Storing the edited text again takes new snapshots, so a second export finds METHOD: and
	    // returns the text unchanged.
	    this.StoreRawCalendar(s);
	  }
	return this.rawCalendar;   
      }
      else
      {
	// Built text is kept in calendarData but not stored as raw, so a later export builds it again.
	calendarData = this.BuildCalendarText(true);
	return calendarData;
      }
    }
    
    /// <summary>
    /// Imports calendar text p0; as in YT, parsing comes before StoreRawCalendar because the
    /// setters used during parsing empty rawCalendar.
    /// </summary>
    public void IF(string p0)
    {
      calendarData = p0;
      this.ParseCalendar(p0, 1);
      this.StoreRawCalendar(p0);
    }

    /// <summary>
    /// Each call appends a new entry, even for a name already present; WriteEvent then writes every
    /// entry in the order it was added.
    /// </summary>
    public void Q(string p0, string p1)
    {
      rawCalendar = "";
      if (customProperties == null)
	customProperties = new nsoftware.IPWorksInternal.System.KQl();
      
      customProperties.Add(new nsoftware.IPWorksInternal.System.Jbn(p0, p1));
    }

    
    // reset
    public override void xS()
    {
      // Base reset first, then response and entity fields, a new reportFilter, the default
      // namespace prefixes and the builder defaults.
      base.xS();
      this.bo(true);
      base.LI(60);

      ResetResponse();
      ResetEntity();
      reportFilter = new nsoftware.IPWorksInternal.System.JYK();
      // Prefixes D and C are the ones that xq and CalDavPrefix fall back to when no other prefix
      // is registered for these namespaces.
      this.R("D", "DAV:");
      this.R("C", "urn:ietf:params:xml:ns:caldav");

      // Zero and empty values keep the matching MKCALENDAR limit elements out of the request body.
      maxInstances = 0;
      maxAttendees = 0;
      maxResourceSize = 0;
      descriptionLanguage = "";
      maxDateTime = "";
      minDateTime = "";
      supportedCalendarData = "text/calendar";
      version = "2.0";
      productId = "/n software IPWorks CalDAV Component - www.nsoftware.com";
      expandRecurringEvents = false;
      if (calendarBuilder == null)
	calendarBuilder = new nsoftware.IPWorksInternal.System.KKO();
      calendarBuilder.c();
      this.tD(0);
    }
    
    // private methods
    private void ResetResponse()
    {
      // Clears the values that come from a server response; freeBusyRanges is replaced with a new
      // list rather than emptied.
      entityUrl = "";
      this.calendarData = "";
      etag = "";
      this.entityStatus = "";
      this.freeBusyRanges = new nsoftware.IPWorksInternal.System.KQl();
      serverProductId = "";
      serverVersion = "";
    }
    
    private void ResetEntity()
    {
      // Clears the fields of the calendar object and then also calls ResetResponse;
      // customProperties, attendeeFormat, reportFilter and calendars are left untouched.
      serverProductId = "";
      this.serverVersion = "";
      this.rawCalendar = "";  
      this.freeBusyRanges = new nsoftware.IPWorksInternal.System.KQl();
      this.alarms = new nsoftware.IPWorksInternal.System.KQl();
      timezone = new nsoftware.IPWorksInternal.System.JYQ();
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
      this.organizer = "";
      recurrence = new nsoftware.IPWorksInternal.System.JYJ();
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
      this.ResetResponse();
    }
    
    
    /// <summary>
    /// Produces an MKCALENDAR body: a set/prop block with optional displayname,
    /// calendar-description, calendar-timezone, supported-calendar-data and server limits, with
    /// text values passed through EscapeXml.
    /// </summary>
    private String BuildMkCalendarBody(String vCalName, String vCalDesc)
    {
      KKO           oVStr = new nsoftware.IPWorksInternal.System.KKO();
      string  s = this.xq();
      string  c = this.CalDavPrefix();      
      
      oVStr.M("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
      // base.Q() is appended inside the root start tag.
      oVStr.M("\r\n<" +c +"mkcalendar" +base.Q() +">\r\n");
      oVStr.M("<" +s +"set>\r\n<" +s +"prop>\r\n");
      
      if (!KQJ.Sl(vCalName))
	l(oVStr, s, "displayname", EscapeXml(vCalName));
      
      if (!KQJ.Sl(vCalDesc))
	{
	  // With an empty descriptionLanguage the attribute becomes xml:lang="en".
	  string attribs = "xml:lang=\"" +(this.descriptionLanguage.Length == 0 ? "en" : this.descriptionLanguage) + "\"";
	  R(oVStr, c, "calendar-description", EscapeXml(vCalDesc), attribs);
	}
      
      // When timezone.J() is true, the timezone text goes into CDATA wrapped in its own BEGIN/END
      // VCALENDAR with PRODID and VERSION lines.
      if (timezone.J())
	{
	  oVStr.M("<" +c +"calendar-timezone><![CDATA[");
	  u(oVStr, "BEGIN", "VCALENDAR");
	  u(oVStr, "PRODID", this.V());
	  u(oVStr, "VERSION", version);
	  oVStr.M(timezone.K());
	  u(oVStr, "END", "VCALENDAR");
	  oVStr.M("]]></" +c +"calendar-timezone>\r\n"); // This cannot be enclosed in a begin / end block tag
	}
      
      if (supportedCalendarData.Length > 0)
	{
	  // With the defaults this gives calendar-data version="2.0" content-type="text/calendar" as a
	  // self-closing element, because R closes the tag when the value is empty.
	  string attribs = "version=\"" +version
	    +"\" content-type=\"" +supportedCalendarData +"\"";
	  oVStr.M("<" +c +"supported-calendar-data>\r\n");
	  R(oVStr, c, "calendar-data", "", attribs);
	  oVStr.M("</" + c +"supported-calendar-data>\r\n");
	}
      
      // Each limit is written only when set, so 100 for maxInstances yields a max-instances
      // element containing 100 and 0 yields nothing.
      if (maxInstances > 0)
	u(oVStr, c, "max-instances", this.maxInstances);
      
      if (maxResourceSize > 0)
	u(oVStr, c, "max-resource-size", this.maxResourceSize);
      
      if (maxAttendees > 0)
	u(oVStr, c, "max-attendees-per-instance", this.maxAttendees);
      
      if (maxDateTime.Length > 0)
	l(oVStr, c, "max-date-time", this.maxDateTime);

      if (minDateTime.Length > 0)
	l(oVStr, c, "min-date-time", this.minDateTime);

      
      oVStr.M("</" +s + "prop>\r\n</" +s +"set>\r\n</" +c +"mkcalendar>\r\n");
      return oVStr.Q();
    }
  
  
    /// <summary>
    /// Builds a calendar-query REPORT body: a prop section chosen from the filter, then a filter
    /// tree of VCALENDAR, the optional component type, time range, alarm range, UID match, custom
    /// property filters and any extra text from reportFilter.B().
    /// </summary>
    private String BuildCalendarQuery()
    {
      
      KKO          oStr = new nsoftware.IPWorksInternal.System.KKO();
      string d = this.xq();
      string c = this.CalDavPrefix();
  
      oStr.M("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<" +c +"calendar-query" +base.Q() +">\r\n");
  
      s(oStr, d, "prop");
      // A filter nulled through F(JYK) is replaced with a new one, so a query without filter
      // settings returns etags only.
      if (this.reportFilter == null)
	reportFilter = new nsoftware.IPWorksInternal.System.JYK();
      string start = reportFilter.n();
      string end = reportFilter.M();
      string recstart = reportFilter.u();
      string recend = reportFilter.p();
      string alarmstart = reportFilter.D();
      string alarmend = reportFilter.Q();
      
      // The first case that matches decides the prop section: free/busy limits when the type is
      // free/busy with data requested and a range given, then recurrence limits, otherwise getetag
      // plus an optional empty calendar-data request.
      if (reportFilter.R() == EventTypeFreeBusy && reportFilter.F() && (start.Length > 0 || end.Length > 0))
	{
     	  s(oStr, c, "calendar-data");
	  this.AddTimeRange(oStr, c, "limit-freebusy-set", start, end);        
	  K(oStr, c, "calendar-data");
	} 
      else if ((recstart.Length > 0) || (recend.Length > 0))
	{
	  // Recurrence limits live inside calendar-data, so asking for them without calendar data
	  // throws 704 before anything is sent.
	  if (reportFilter.F() == false)
	    throw new KQQ(704, "The ReturnCalendarData field must be true when filtering by Recurrence dates.");

	  s(oStr, c, "calendar-data");
	  this.AddTimeRange(oStr, c, expandRecurringEvents ? "expand" : "limit-recurrence-set", recstart, recend);
	  K(oStr, c, "calendar-data");
	} else
	{
     	  l(oStr, d, "getetag", "");
	  if (reportFilter.F() == true)
	    {
	      l(oStr, c, "calendar-data", "");
	    }
	}
	
      K(oStr, d, "prop");
      s(oStr, c, "filter");     
      R(oStr, c, "comp-filter", "name=\"VCALENDAR\"");
      
      // The inner comp-filter stays open, so the time range and property filters that follow apply
      // to that component type rather than to VCALENDAR.
      if (reportFilter.R() != EventTypeAll)
	{
	  oStr.M("<" + c + "comp-filter name=\"");
	  
	  switch (reportFilter.R())
	    {
	    case EventTypeEvent:
	      oStr.M("VEVENT");
	      break;
	    case EventTypeTodo:
	      oStr.M("VTODO");
	      break;
	    case EventTypeFreeBusy:
	      oStr.M("VFREEBUSY");
	      break;
	    case EventTypeJournal:
	      oStr.M("VJOURNAL");
	      break;
	    }
	  
	  oStr.M("\">\r\n");
	}
      
      // Writes nothing when both bounds are empty, so an unfiltered query matches every component
      // of the chosen type.
      this.AddTimeRange(oStr, c, "time-range", start, end);

      // A range on either alarm bound adds a nested VALARM comp-filter with its own time-range.
      if (alarmstart.Length > 0 || alarmend.Length > 0)
	{
	  R(oStr, c, "comp-filter", "name=\"VALARM\"");
	  this.AddTimeRange(oStr, c, "time-range", alarmstart, alarmend);
	  K(oStr, c, "comp-filter");
	}

      if (reportFilter.s().Length > 0)
	{
	  R(oStr, c, "prop-filter", "name=\"UID\"");
	  l(oStr, c, "text-match", reportFilter.s());
	  K(oStr, c, "prop-filter");
	}

      if (reportFilter.l().Length > 0)
	{
	  int i;
	  // reportFilter.J() runs before trc and q are read; they are used as parallel lists of names
	  // and match values.
	  reportFilter.J();
	  for (i = 0; i < reportFilter.trc.Count; i++) {
	    string extra = "name=\"" +((string)reportFilter.trc[i]) +"\"";
	    string val = (string)reportFilter.q[i];

	    // A name with an empty value becomes a self-closing prop-filter with no text-match.
	    if (val.Length > 0)
	      {
		R(oStr, c, "prop-filter", extra);
		l(oStr, c, "text-match", val);
		K(oStr, c, "prop-filter");
	      } else
	      {
		R(oStr, c, "prop-filter", "", extra);
	      }
	  }
	}

      // Closing tags are written in reverse order of opening: the inner comp-filter only when it
      // was opened, then the VCALENDAR comp-filter and the filter.
      if (reportFilter.R() != EventTypeAll)
	{
	  K(oStr, c, "comp-filter");
	}
      
      K(oStr, c, "comp-filter");
      K(oStr, c, "filter");
      oStr.M(reportFilter.B());
      K(oStr, c, "calendar-query");
      return oStr.Q();
    }
    
  
    /// <summary>
    /// Returns the prefix registered for the CalDAV namespace, with a colon added; if several
    /// entries qualify, the last one wins, and "C:" is the default.
    /// </summary>
    private string CalDavPrefix()
    {
      String     aCmd = "C:";
  
      for (int i = 0; i < this.vqd.Count; i++)
	{
	  JOr tmpVal = (nsoftware.IPWorksInternal.System.JOr)this.vqd[i];
	  if ((tmpVal.X().Equals("urn:ietf:params:xml:ns:caldav")) && (tmpVal.J().Length > 0) && (!tmpVal.J().Equals("C")))
	    {
	      aCmd = ((nsoftware.IPWorksInternal.System.JOr)this.vqd[i]).J() + ":";
	    }
	}
      
      return aCmd;
    }

    /// <summary>
    /// Same scan as CalDavPrefix, but for the DAV: namespace and with "D:" as the default.
    /// </summary>
    protected internal override string xq()
    {
      String     aCmd = "D:";
  
      for (int i = 0; i < this.vqd.Count; i++)
	{
	  JOr tmpVal = (nsoftware.IPWorksInternal.System.JOr)this.vqd[i];
	  if ((tmpVal.X().Equals("DAV:")) && (tmpVal.J().Length  > 0) && (!tmpVal.J().Equals("D")))
	    {
	      aCmd = ((nsoftware.IPWorksInternal.System.JOr)this.vqd[i]).J() + ":";
	    }
	}
    
      return aCmd;
    }

    
    /// <summary>
    /// Writes a self-closing element with start and/or end attributes, and nothing when both are
    /// empty; with only an end bound, s starts with a space, so R adds no second one.
    /// </summary>
    private void AddTimeRange(KKO p0, string p1, string p2, string p3, string p4)
    {
      if (p3.Length == 0 && p4.Length == 0)
	return;
      string s = "";
      if (p3.Length > 0)
	s = "start=\"" + p3 + "\"";
      
      if (p4.Length > 0)
	s = s + " end=\"" + p4 + "\"";
      
      R(p0, p1, p2, "", s);
    }
    
    /// <summary>
    /// The body holds only the time range, taken from the filter's n() and M() values; Yg has
    /// already checked that the filter exists and n() is not empty.
    /// </summary>
    private String BuildFreeBusyQuery()
    {
      KKO           oStr = new nsoftware.IPWorksInternal.System.KKO();
      string  c = this.CalDavPrefix();
      
      oStr.M("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
      oStr.M("\r\n<" +c +"free-busy-query" +base.Q() +">\r\n");
      
      this.AddTimeRange(oStr, c, "time-range", reportFilter.n(), reportFilter.M());
      K(oStr, c, "free-busy-query");
      return oStr.Q();
    }
    
    protected internal override void xv()
    {
      //  This function is used to ensure that the namespaces required by the control are
      //  declared. If the application already declared one of more namespaces, no need to
      //  declare them again. The application's prefix will be used.
      bool  bDAVFound = false;
      bool  bCALFound = false;
      
      for(int i = 0; i < this.vqd.Count; i++)
	{
	  nsoftware.IPWorksInternal.System.JOr zx = (nsoftware.IPWorksInternal.System.JOr)vqd[i];
	  
	  if ("DAV:".Equals(zx.X()))
	    bDAVFound = true;
	  if ("urn:ietf:params:xml:ns:caldav".Equals(zx.X()))
	    bCALFound = true;
	}
      
      // Missing namespaces are added with prefixes D and C, which match the defaults of xq and
      // CalDavPrefix.
      if(!bDAVFound)
	this.vqd.Add(new JOr("DAV:", "D"));
      if(!bCALFound)
	this.vqd.Add(new JOr("urn:ietf:params:xml:ns:caldav", "C"));
    }
    
    private string BuildCalendarText()
    {
      return BuildCalendarText(false);
    }

    /// <summary>
    /// Builds a full VCALENDAR around the single current component; calhasmethod adds
    /// METHOD:REQUEST and is true only on the sr path.
    /// </summary>
    private string BuildCalendarText(bool calhasmethod)
    {
      KKO buf = new nsoftware.IPWorksInternal.System.KKO();
      this.WriteCalendarHeader(buf, calhasmethod);
      this.WriteEvent(buf);
      this.WriteCalendarFooter(buf);
      return buf.Q();
    }

    private void WriteCalendarHeader(KKO b, bool calhasmethod)
    {
      if (recurrence == null)
	recurrence = new nsoftware.IPWorksInternal.System.JYJ();
      
      // Sets the text/calendar content type as a side effect, even when called through the
      // StartCalendar setting.
      this.bR("text/calendar");
      u(b, "BEGIN", "VCALENDAR");
      u(b, "PRODID", this.V());
      u(b, "VERSION", version);
      if (calhasmethod)
	{
	  u(b, "METHOD", "REQUEST");  // we will always request 
	}

      // The timezone text is copied in verbatim, right after the header lines.
      if (timezone != null)
	{
	  b.M(timezone.K());
	}
    }

    /// <summary>
    /// Writes the current component as iCalendar property lines; empty string fields produce no
    /// line because w skips empty values.
    /// </summary>
    private void WriteEvent(KKO buf)
    {
      string eventtype = "VEVENT";
      // Free/busy objects throw 222 because they cannot be uploaded, and any other unexpected type
      // keeps the VEVENT default.
      switch (this.J())
	{
	case EventTypeEvent:
	  eventtype = "VEVENT";
	  break;
	case EventTypeJournal:
	  eventtype = "VJOURNAL";
	  break;
	case EventTypeTodo:
	  eventtype = "VTODO";
	  break;
	case EventTypeFreeBusy:
	  throw new KQQ(222, "You cannot Put VFREEBUSY events.");
	}
      u(buf, "BEGIN", eventtype);
      u(buf, "UID", this.sD());
      
      // With no timestamp set, DTSTAMP is generated from Jbp.p().l("") at build time, so every
      // rebuild can produce a different value.
      if (KQJ.Sl(this.sV()))
	{
	  u(buf, "DTSTAMP", nsoftware.IPWorksInternal.System.Jbp.p().l(""));
	} else {

	  u(buf, "DTSTAMP", this.sV());          // DTSTAMP is a date
	}
      u(buf, "DTSTART", this.sQ());
      this.WriteMultiValue(buf, "ATTENDEE", this.p());
      u(buf, "CATEGORIES", this.sW());            // CATEGORIES is a string  
      u(buf, "CLASS", this.ss());
      u(buf, "COMPLETED", this.sB());
      u(buf, "CREATED", this.si());
      u(buf, "DESCRIPTION", this.sc());           // DESCRIPTION is a string
      u(buf, "DURATION", this.sg());
      u(buf, "DUE", this.se());      
      u(buf, "DTEND", this.su());
      u(buf, "LAST-MODIFIED", this.sO());
      u(buf, "LOCATION", this.sF());
      u(buf, "ORGANIZER", this.st());
      // Integers are converted with ToString and are therefore never empty, so PRIORITY and
      // SEQUENCE lines are always written, even with 0.
      e(buf, "PRIORITY", D());   // PRIORITY is an integer
      u(buf, "RDATE", recurrence.R());
      // recurrence.n() supplies comma-separated parameter sets that WriteMultiValue pairs with the
      // exception dates in order.
      this.WriteMultiValue(buf, "EXDATE", recurrence.s(), recurrence.n());
      u(buf, "EXRULE", recurrence.K());
      u(buf, "RECURRENCE-ID", recurrence.e());
      u(buf, "RRULE", recurrence.u());
      e(buf, "SEQUENCE", this.M());   // SEQUENCE is an integer
      
      u(buf, "STATUS", sk());
      u(buf, "SUMMARY", sA());
      u(buf, "TRANSP", sJ());             // TRANSP is an enum
      u(buf, "URL", entityUrl);
      u(buf, "RELATED-TO", this.relatedTo);
      if (this.alarms == null)
	this.alarms = new nsoftware.IPWorksInternal.System.KQl();
      if (this.customProperties == null)
	this.customProperties = new nsoftware.IPWorksInternal.System.KQl();
      
      // Alarm text from each Jbr's xh() is added unchanged, followed by the custom properties in
      // the order they were added.
      for (int i = 0; i < this.alarms.Count; i++)
	{
	  Jbr tmpAlarm = (nsoftware.IPWorksInternal.System.Jbr)this.alarms[i];
	  buf.M(tmpAlarm.xh());
	}
      for (int i = 0; i < this.customProperties.Count; i++)
	{
	  Jbn tmpCust = (nsoftware.IPWorksInternal.System.Jbn)this.customProperties[i];
	  w(buf, tmpCust.w(), tmpCust.Q(), tmpCust.y());
	}
      
      u(buf, "END", eventtype);
    }

    private void WriteCalendarFooter(KKO buffer)
    {
      u(buffer, "END", "VCALENDAR");
    }

    private void WriteMultiValue(KKO p0, string p1, string p2)
    {
      this.WriteMultiValue(p0, p1, p2, "");
    }
    /// <summary>
    /// Splits val at commas and writes one line per item, each with the attribs item at the same
    /// position; "a,b" with attribs "X=1" gives "P;X=1:a" and then "P:b".
    /// </summary>
    private void WriteMultiValue(KKO b, string eh, string val, string attribs)
    {
      if (val == null || val.Length <= 0)
	return;
      
      string tmpVal = "";
      string tmpAttrib = "";

      int pos = 0;
      int attpos = 0;

      do {
	pos = val.IndexOf(",", System.StringComparison.Ordinal);
	// A comma at index 0 gives pos 0, which ends the loop, so the whole remaining text, comma
	// included, is written as one value.
	if (pos > 0)
	  {
	    tmpVal = KQJ.s(val, 0, pos);
	    val = KQJ.oI(val, pos + 1);
	    attpos = attribs.IndexOf(",", System.StringComparison.Ordinal);
	    if (attpos >= 0)
	      {
		tmpAttrib = KQJ.s(attribs, 0, attpos);
		attribs = KQJ.oI(attribs, attpos + 1);
	      } else
	      {
		tmpAttrib = attribs;
		attribs = "";
	      }
	  } else
	    {
	      tmpVal = val;
	      val = "";
	      tmpAttrib = attribs;
	      attribs = "";
	      
	    }
	  w(b, eh, tmpVal, tmpAttrib);
      } while (pos > 0);
    }
    
    /// <summary>
    /// Handles a multistatus REPORT body: for each response it resets the object, reads URL,
    /// status, etag and calendar data, and raises EventDetails per component or once with empty
    /// data.
    /// </summary>
    private void ParseMultiStatus()
    {
      // An empty body raises the Error event with 701 instead of throwing, and the method then
      // returns without changing any field.
      if (this.fs().Length == 0)
	{
	  this.tI(701, "Calendar is empty.");
	} else
	  {
	    Jrh entityReader = new nsoftware.IPWorksInternal.System.Jrh();
	    JOW respDocument = new nsoftware.IPWorksInternal.System.JOW(control, new System.Object());
	    respDocument.se(true);
	    respDocument.sU(true);
	    respDocument.sn(KQJ.eQ(this.fs()));
	    respDocument.kD("/");
	    
	    // The root name only has to contain "multistatus", so a prefixed name such as
	    // D:multistatus passes.
	    if (respDocument.QA().IndexOf("multistatus", System.StringComparison.Ordinal) == -1)
	      throw new KQQ(700, "Unrecognized response.");

	    int nResponses = respDocument.QZ();
	    for (int z = 0; z < nResponses; z++)
	      {
		// Resetting at the top of each pass keeps values from the previous response out of the
		// next one.
		this.ResetEntity();
		// Hrefs starting with "/" are joined to the scheme and host of base.xk(); any other href
		// is kept as it is.
		this.entityUrl = this.ResolveHref(base.xk(), entityReader.X(respDocument, "/multistatus/[%i]/href", z));
		this.entityStatus = entityReader.X(respDocument, "/multistatus/[%i]/propstat/status", z);
		this.YX(entityReader.X(respDocument, "/multistatus/[%i]/propstat/prop/getetag", z));
		this.calendarData = entityReader.X(respDocument, "/multistatus/[%i]/propstat/prop/calendar-data", z);
		if (this.entityStatus.Length == 0)
		  {
		    this.entityStatus = entityReader.X(respDocument, "/multistatus/[%i]/status", z); // This is a shared multi-get
		  }
		// With calendar data, ParseCalendar mode 1 raises one EventDetails per component; without
		// it, one event carries only URL, status and etag.
		if (this.calendarData.Length > 0)
		  this.ParseCalendar(this.calendarData, 1);
		else
		  this.y(this.xk(), this.l(), this.sM(), "", "");
		this.xI();
	      }
	  }
    }
  
    /// <summary>
    /// Fills the fields from the component at path p1 through the setters, then walks its children
    /// for alarms, free/busy periods, attendees and exception dates.
    /// </summary>
    private void ParseEntity(JOW myDocument, string p1)
    {
      Jrh entityReader = new nsoftware.IPWorksInternal.System.Jrh();
      recurrence = new nsoftware.IPWorksInternal.System.JYJ();
      this.alarms = new nsoftware.IPWorksInternal.System.KQl();
      // Attendees are rebuilt from the child elements, so the old list is cleared first; alarms
      // and recurrence are replaced for the same reason.
      D(""); // Clear out old attendee values

      if (this.freeBusyRanges == null)
	{
	  this.freeBusyRanges = new nsoftware.IPWorksInternal.System.KQl();
	}
      
      // When the element is not a known component, the method returns here with the type set to
      // event and all other fields left as they were.
      this.X(EventTypeEvent);
      myDocument.kD(p1);

      string elementtype = myDocument.QA();
      if (KQJ.ox(elementtype, "VEVENT"))
	this.X(EventTypeEvent);
      else if (KQJ.ox(elementtype, "VTODO"))
	this.X(EventTypeTodo);
      else if (KQJ.ox(elementtype, "VJOURNAL"))
	this.X(EventTypeJournal);
      else if (KQJ.ox(elementtype, "VFREEBUSY"))
	this.X(EventTypeFreeBusy); else return;

      this.K(entityReader.s(entityReader.J(myDocument, p1, "/PRIORITY")));
      this.T(entityReader.s(entityReader.J(myDocument, p1, "/SEQUENCE")));
      
      this.w(entityReader.J(myDocument, p1, "/CATEGORIES"));
      this.g(entityReader.J(myDocument, p1, "/CLASS"));
      this.J(entityReader.J(myDocument, p1, "/COMPLETED"));
      this.YU(entityReader.J(myDocument, p1, "/CREATED"));
      this.YY(entityReader.J(myDocument, p1, "/DESCRIPTION"));
      this.YI(entityReader.J(myDocument, p1, "/DURATION"));
      this.YQ(entityReader.J(myDocument, p1, "/DUE"));
      this.YF(entityReader.J(myDocument, p1, "/DTEND"));
      this.Yc(entityReader.J(myDocument, p1, "/LAST-MODIFIED"));
      this.YA(entityReader.J(myDocument, p1, "/LOCATION"));
      this.YB(entityReader.J(myDocument, p1, "/ORGANIZER"));
      recurrence.F(entityReader.J(myDocument, p1, "/RDATE"));
      recurrence.n(entityReader.J(myDocument, p1, "/EXRULE"));
      recurrence.c(entityReader.J(myDocument, p1, "/RECURRENCE-ID"));
      recurrence.p(entityReader.J(myDocument, p1, "/RRULE"));
      this.YL(entityReader.J(myDocument, p1, "/DTSTART"));
      this.YS(entityReader.J(myDocument, p1, "/STATUS"));
      this.YE(entityReader.J(myDocument, p1, "/SUMMARY"));
      this.Yh(entityReader.J(myDocument, p1, "/DTSTAMP"));
      this.YO(entityReader.J(myDocument, p1, "/TRANSP"));
      this.YN(entityReader.J(myDocument, p1, "/UID"));
      // entityUrl is assigned directly, without the setter, and becomes empty when the component
      // has no URL; ParseCalendar keeps the earlier value for that case.
      this.entityUrl = entityReader.J(myDocument, p1, "/URL");
      this.Yr(entityReader.J(myDocument, p1, "/RELATED-TO"));

      myDocument.kD(p1);
      int nItems = myDocument.QZ();
      for (int i = 1; i <= nItems; i++)
	{
	  // Child indexes start at 1 and are built into paths under p1.
	  myDocument.kD(p1 + "/[" +i.ToString() +"]" );
	  if (myDocument.QA().Equals("VALARM"))
	    {
	      nsoftware.IPWorksInternal.System.Jbr tmpAlarm = new nsoftware.IPWorksInternal.System.Jbr();
	      tmpAlarm.l(myDocument, p1 + "/[" +i.ToString() + "]");
	      this.alarms.Add( tmpAlarm );
	    }  else if (myDocument.QA().Equals("FREEBUSY"))
	      {
		string fbrPeriods = myDocument.hQ();
		string fbrType = myDocument.sV("FBTYPE");
		// Each period is stored in freeBusyRanges and also raised at once through the FreeBusy
		// event.
		freeBusyRanges.Add(new JYX(fbrType, fbrPeriods));
		s(fbrType, fbrPeriods);
	      } else if (myDocument.QA().Equals("ATTENDEE") && myDocument.hQ().Length > 0)
		{
		  if (this.attendees.Length > 0)
		    this.attendees += ",";
		  // With format 1, the Qw() parameter pairs are written as name=value joined by ";", with
		  // ":" after the last, so two parameters give "A=1;B=2:value"; with no parameters only
		  // the value is added.
		  if (attendeeFormat == 1)
		    {
		      for (int y = 0; y < myDocument.Qw(); y++) {
			this.attendees = this.attendees + myDocument.sD(y) + "=" + myDocument.sX(y);
			this.attendees += y == (myDocument.Qw()-1) ? ":" : ";"; 
		      }
		    }
		  this.attendees += myDocument.hQ();

		} else if (myDocument.QA().Equals("EXDATE") && myDocument.hQ().Length > 0)
		  {
		    // Several EXDATE lines are merged into one comma-separated value, read from
		    // recurrence.s() and written back through recurrence.s(string).
		    string exdates = recurrence.s();
		    if (exdates != null && exdates.Length > 0)
		      exdates += ",";
		    exdates += myDocument.hQ();
		    recurrence.s(exdates);
		  }
	}
    }
    
    private void ParseSingleCalendar(string p0)
    {
      this.ParseCalendar(p0, 0);
    }
    /// <summary>
    /// p1 chooses the mode: 0 loads only the first VEVENT, VTODO, VJOURNAL or VFREEBUSY found, in
    /// that order; 1 loads every component child of VCALENDAR and raises EventDetails for each.
    /// </summary>
    private void ParseCalendar(string p0, int p1)
    {
      string icaldata = this.ConvertToXml(p0);

      if (tqv)
	{
	  qx(0, 0, KQJ.eD(icaldata));
	}
  
      JOW myDocument = new nsoftware.IPWorksInternal.System.JOW(control, new System.Object());
      myDocument.sU(true);
      myDocument.se(true);
      myDocument.sn(icaldata);
      // The timezone is read from the whole document before any component, so every component
      // parsed below shares it.
      this.timezone.n(myDocument);

      Jrh entityReader = new nsoftware.IPWorksInternal.System.Jrh();
      this.serverProductId = entityReader.H(myDocument, "/VCALENDAR/PRODID");
      this.version = entityReader.H(myDocument, "/VCALENDAR/VERSION");
      // A calendar without a VERSION keeps the "2.0" default, so later built text still carries a
      // version.
      if (this.version.Length == 0)
	this.version = "2.0";
      if (p1 == 0)
	{ // type is blank, this is single event
	  this.X(EventTypeEvent);
	  string elemeId = "";
	  if (myDocument.sz("/VCALENDAR/VEVENT"))
	    elemeId = "/VCALENDAR/VEVENT";
	  else if (myDocument.sz("/VCALENDAR/VTODO"))
	    elemeId = "/VCALENDAR/VTODO";
	  else if (myDocument.sz("/VCALENDAR/VJOURNAL"))
	    elemeId = "/VCALENDAR/VJOURNAL";
	  else if (myDocument.sz("/VCALENDAR/VFREEBUSY"))
	    elemeId = "/VCALENDAR/VFREEBUSY";
	  else
	    {
	      return;
	    }
	  this.ParseEntity(myDocument, elemeId); 
	} else if (p1 == 1) {

	  // multiget, this is multi-status

	  string href = sM();
	  UpdateETag();
	  // The second EventDetails argument is entityStatus, or fH() when that is empty.
	  string calhref = l().Length > 0 ? l() : this.fH();
	  string etagValue = sM().Length > 0 ? sM() : href;
	  string data = this.calendarData;
	  string entityurl = this.entityUrl.Length > 0 ? this.entityUrl : base.xk();
  
	  myDocument.kD("/VCALENDAR");
	  for (int i =  myDocument.QZ(), nIndex = 1; nIndex <= i; nIndex++)
	    {
	      string path = "/VCALENDAR/[" +nIndex.ToString() +"]";
	      myDocument.kD(path);
	      string qname = myDocument.QA();
	      // Children that are not components, such as VTIMEZONE, are skipped without raising any
	      // event.
	      if (!KQJ.ox(qname, "VEVENT") && !KQJ.ox(qname, "VTODO") && 
		  !KQJ.ox(qname, "VJOURNAL") && !KQJ.ox(qname, "VFREEBUSY"))
		continue;
  
	      if (this.tqv)
		data = myDocument.QS();
  
	      this.ParseEntity(myDocument, path); 
	      // ParseEntity may have set entityUrl from the component's URL property; when it is
	      // empty, the URL captured before the loop is used.
	      this.y(entityUrl.Length > 0 ? entityUrl : entityurl, calhref, etagValue, data, sA());
	    }
	}

    }


    /// <summary>
    /// Rewrites iCalendar text as XML: BEGIN and END lines become start and end tags, and every
    /// other line becomes an element whose parameters are attributes and whose value is its text,
    /// both escaped and unfolded.
    /// </summary>
    private string ConvertToXml(string p0)
    {
      KKO            oStr = new nsoftware.IPWorksInternal.System.KKO();
      KQl            lstItems = new KQl();
      
      // Need to make sure lines start with CRLF (sometimes dodgy calendars
      // only have LF)
      KdJ            tmpBuf = new nsoftware.IPWorksInternal.System.KdJ();
      int loc;
      
      // Line endings become CRLF before splitting: "A\nB" and "A\rB" both become "A\r\nB", and
      // "A\r\nB" is left as it is.
      for (loc = 0; loc < p0.Length; loc++)
	{
	  if (loc > 0 && p0[loc] == '\n' && p0[loc-1] != '\r')
	    tmpBuf.GO('\r');
	  tmpBuf.GO(p0[loc]);
	  if (p0[loc] == '\r' && ((loc == (p0.Length-1)) || (p0[loc +1] != '\n')))
	    tmpBuf.GO( '\n');
	}
      
      nsoftware.IPWorksInternal.System.JlA.s(lstItems, tmpBuf.X());
      for (int i =0; i < lstItems.Count; i++)
	{
	  JAE tmpZ = (JAE)lstItems[i];
	  if (tmpZ.M("BEGIN"))
	    {
	      oStr.M("<" + tmpZ.D() +">\r\n");
	    }
	  else if (tmpZ.M("END"))
	    {
	      oStr.M("</" +tmpZ.D() + ">\r\n");
	    }
	  else
	    {
	      // Convert the property parameters into XML attributes
	      nsoftware.IPWorksInternal.System.KQO tmpPara = new nsoftware.IPWorksInternal.System.KQO(tmpZ.F(), ";");
	      
	      // The first ";"-separated token is used as the element name, and the remaining tokens
	      // become attributes.
	      string n = tmpPara.X();
	      string a = "";
	      while (tmpPara.D())
		{
		  string tmp = tmpPara.X();
		  string[] parts = nsoftware.IPWorksInternal.System.KQJ.J(tmp, "=", false, false);
		  // A token that splits on "=" into two parts becomes NAME="escaped value"; one that gives
		  // a single part but holds "=" becomes NAME=""; any other token is appended as it is.
		  if (parts.Length == 2)
		    {
		      tmp = parts[0] +"=\"" +EscapeXml(parts[1].Replace("\r\n ", "")) + "\"";
		    }
		  else if (parts.Length == 1 && tmp.Contains("="))
		    {
		      tmp = parts[0] +"=\"\"";
		    }
		  a = a + " " + tmp;
		}
	      
	      oStr.M("<" +n + a + ">");
	      // Removing "\r\n " joins folded continuation lines back into a single value before
	      // escaping.
	      oStr.M(EscapeXml(tmpZ.D().Replace("\r\n ", "")));
	      oStr.M("</" + n +">\r\n");
	    }
	  
	  
	}
      return oStr.Q();
    }

    private void UpdateETag()
    {
      // Reads the ETag header from uas; a missing header clears etag rather than keeping the
      // previous value.
      JAE i = JlA.X(this.uas, "ETag");
      if (i == null)
	this.YX("");
      else YX(i.D());
    }

    /// <summary>
    /// Stores p0 as raw text and records the current alarms, free/busy ranges, custom properties,
    /// timezone and recurrence in the saved fields; empty or null text clears all of them instead.
    /// </summary>
    private void StoreRawCalendar(string p0)
    {
      if (p0 == null || p0.Length == 0) {
	ClearRawCalendar();
	return;
      }

      rawCalendar = p0;

      savedAlarms = new nsoftware.IPWorksInternal.System.KQl();
      savedFreeBusy = new nsoftware.IPWorksInternal.System.KQl();
      savedCustomProperties = new nsoftware.IPWorksInternal.System.KQl();
      
      for (int i = 0; (this.alarms != null) && (i < this.alarms.Count); i++)
	savedAlarms.Add( nsoftware.IPWorksInternal.System.Jbr.s(this.alarms[i]) );
      for (int i = 0; (this.freeBusyRanges != null) && (i < this.freeBusyRanges.Count); i++)
	savedFreeBusy.Add( nsoftware.IPWorksInternal.System.JYX.H(this.freeBusyRanges[i]) );
      for (int i = 0; (this.customProperties != null) && (i < this.customProperties.Count); i++)
	savedCustomProperties.Add( nsoftware.IPWorksInternal.System.Jbn.Q(this.customProperties[i]) );
      this.savedTimezone = nsoftware.IPWorksInternal.System.JYQ.bh(this.timezone);
      this.savedRecurrence = nsoftware.IPWorksInternal.System.JYJ.K(this.recurrence);
    }

    private void ClearRawCalendar()
    {
      rawCalendar = "";
      savedAlarms = null;
      savedFreeBusy = null;
      savedCustomProperties = null;
      savedTimezone = null;
      savedRecurrence = null;
    }
    
    /// <summary>
    /// Returns true only when raw text exists and alarms, free/busy ranges, custom properties,
    /// timezone and recurrence all compare equal to the saved values; any mismatch also clears the
    /// raw text and saved values.
    /// </summary>
    private bool IsRawCalendarCurrent()
    {
      if (rawCalendar != null && rawCalendar.Length > 0)
	{
	  nsoftware.IPWorksInternal.System.KQl l1 = this.alarms;
	  nsoftware.IPWorksInternal.System.KQl l2 = this.savedAlarms;
	  if (l1 == null)
	    l1 = new nsoftware.IPWorksInternal.System.KQl();
	  if (l2 == null)
	    l2 = new nsoftware.IPWorksInternal.System.KQl();

	  // Counts are compared first, so one added alarm fails without any item comparison; items are
	  // then compared in order, so reordered lists also count as changed.
	  if (l1.Count != l2.Count )
	    {
	      ClearRawCalendar();
	      return false;
	    }
	  for (int i = 0; i < l1.Count; i++)
	    {
	      if (! nsoftware.IPWorksInternal.System.Jbr.i(l1[i], l2[i]))
		{
		  ClearRawCalendar();
		  return false;
		}
	    }
	  
	  l1 = this.freeBusyRanges;
	  l2 = this.savedFreeBusy;
	  if (l1 == null)
	    l1 = new nsoftware.IPWorksInternal.System.KQl();
	  if (l2 == null)
	    l2 = new nsoftware.IPWorksInternal.System.KQl();

	  if (l1.Count != l2.Count )
	    {
	      ClearRawCalendar();
	      return false;
	    }
	  for (int i = 0; i < l1.Count; i++)
	    {
	      if (! nsoftware.IPWorksInternal.System.JYX.e(l1[i], l2[i]))
		{
		  ClearRawCalendar();
		  return false;
		}
	    }
	  l1 = this.customProperties;
	  l2 = this.savedCustomProperties;
	  if (l1 == null)
	    l1 = new nsoftware.IPWorksInternal.System.KQl();
	  if (l2 == null)
	    l2 = new nsoftware.IPWorksInternal.System.KQl();

	  if (l1.Count != l2.Count )
	    {
	      ClearRawCalendar();
	      return false;
	    }
	  for (int i = 0; i < l1.Count; i++)
	    {
	      if (! nsoftware.IPWorksInternal.System.Jbn.l(l1[i], l2[i]))
		{
		  ClearRawCalendar();
		  return false;
		}
	    }
	  if (! nsoftware.IPWorksInternal.System.JYQ.V(this.timezone, this.savedTimezone))
	    {
	      ClearRawCalendar();
	      return false;
	    }
	  if (! nsoftware.IPWorksInternal.System.JYJ.H(this.recurrence, this.savedRecurrence))
	    {
	      ClearRawCalendar();
	      return false;
	    }
	    
	  return true;
	} else {
	  ClearRawCalendar();
	  return false;
	}
    }

    private string ResolveHref(string p0, string p1)
    {
      if (!p1.StartsWith("/", System.StringComparison.Ordinal))
	return p1;
      else return this.CombineUrl(p0, p1);
    }

    /// <summary>
    /// Keeps the scheme and host of p0 and appends p1 as a path: with "://" at index 5, the search
    /// for "/" starts at 8, and a "/" found at 12 keeps the first 12 characters; a base without a
    /// path keeps all of p0, and a base with neither a scheme nor a "/" throws 202.
    /// </summary>
    private string CombineUrl(string p0, string p1)
    {
      int schemeIndex = p0.IndexOf("://", System.StringComparison.Ordinal);
      int startIndex = p0.IndexOf("/", schemeIndex < 0 ? 0 : schemeIndex + 3, System.StringComparison.Ordinal);
      if (startIndex < 0 && schemeIndex >= 0 && p0.Length > schemeIndex + 3)
	startIndex = p0.Length;
      if (startIndex < 0)
	throw new KQQ(202, "Invalid URL: " + p0);
      string s = nsoftware.IPWorksInternal.System.KQJ.s(p0, 0, startIndex);
      
      p1 = KQJ.D(p1);
      // A path without a leading "/" gets one, so host and path are never joined without a
      // separator.
      if (!p1.StartsWith("/", System.StringComparison.Ordinal))
	{
	  p1 = "/" + p1;
	}
      
      return s + p1;
    }

    /// <summary>
    /// Replaces the five XML special characters with entities and copies every other character as
    /// it is, so "a&lt;b" becomes "a&amp;lt;b".
    /// </summary>
    private string EscapeXml(string p0)
    {
      nsoftware.IPWorksInternal.System.KdJ tmpBuf = new nsoftware.IPWorksInternal.System.KdJ();
      char oneChar;
      for (int i = 0; i < p0.Length; i++)
	{
	  oneChar = p0[i];
	  switch (oneChar)
	    {
	    case '<':
	      tmpBuf.GO("&lt;");
	      break;
	    case '>':
	      tmpBuf.GO("&gt;");
	      break;
	    case '\'':
	      tmpBuf.GO("&apos;");
	      break;
	    case '"':
	      tmpBuf.GO("&quot;");
	      break;
	    case '&':
	      tmpBuf.GO("&amp;");
	      break;
	    default:
	      tmpBuf.GO(oneChar);
	      break;
	    }
	}
      return tmpBuf.X();
    }
    
    internal static void s(KKO p0, string p1, string p2)
    {
      R(p0, p1, p2, "");
    }
    
    /// <summary>
    /// Writes an opening tag with optional attributes; a space is added only when attribs does not
    /// already start with one.
    /// </summary>
    internal static void R(KKO b, string elementns, string elementid, string attribs)
    {
      b.M("<" + elementns + elementid);
      if (attribs.Length > 0)
	{
	  if (attribs[0] != ' ')
	    b.F(' ');
	  b.M(attribs);
	}
      b.M(">\r\n");
    }


    internal static void K(KKO b, string elementns, string elementid)
    {
      b.M("</" + elementns + elementid + ">\r\n");
    }

    internal static void u(KKO b, string p1, string p2, int p3)
    {
      K(b, p1, p2, p3, "");
    }
    
    /// <summary>
    /// The integer is written as the element text, so even 0 gives a full element rather than a
    /// self-closing one.
    /// </summary>
    internal static void K(KKO b, string elementns, string elementid, int eh, string attribs)
    {
      R(b, elementns, elementid, eh.ToString() ?? "", attribs);
    }

    internal static void l(KKO b, string elementns, string elementid, string eh)
    {
      R(b, elementns, elementid, eh, "");
    }
    
    /// <summary>
    /// An empty or null value gives a self-closing tag, so l with "getetag" and "" writes an empty
    /// getetag element.
    /// </summary>
    internal static void R(KKO b, string elementns, string elementid, string val, string attribs)
    {
      b.M("<" + elementns + elementid);
      if (attribs.Length > 0)
	{
	  if (attribs[0] != ' ')
	    b.F(' ');
	  b.M(attribs);
	}
      if (val == null || val.Length == 0)
	{
	  b.M("/>\r\n");
	  return;
	}
      b.M(">" + val + "</" + elementns + elementid + ">\r\n");
    }
    
    internal static void e(KKO p0, string p1, int p2)
    {
      B(p0, p1, p2, "");
    }

    internal static void u(KKO p0, string p1, string p2)
    {
      w(p0, p1, p2, "");
    }
    
    internal static void B(KKO b, string p1, int p2, string p3)
    {
      w(b, p1, p2.ToString() ?? "", p3);
    }
    /// <summary>
    /// Writes "NAME;PARAMS:VALUE" with CRLF, or nothing when value is empty; eh is the property
    /// name and eg the parameter text.
    /// </summary>
    internal static void w(KKO target, string eh, string value, string eg)
    {
      if (value != null && value.Length > 0)
	{
	  target.M(eh);
	  if (eg.Length > 0)
	    target.M(";" + eg);
	  target.M(":" + value + "\r\n");
	}
    }
    
    /// <summary>
    /// Handles settings by name: when p0.Cq() is true the current value is returned, otherwise the
    /// field is assigned from p0 and "" is returned; unknown names go to the base.
    /// </summary>
    protected internal override string Lm(KQX p0)
    {
      if (p0.s("FullRequest"))
      {
	return nsoftware.IPWorksInternal.System.KQJ.eQ(this.uai) + nsoftware.IPWorksInternal.System.KQJ.eQ(this.uaj.X());
      }
      else if (p0.s("FullResponse"))
      {
	// Status line, then the fo() value and the body text, separated by CRLF.
	return this.fH() + "\r\n" + this.fo() + "\r\n" + nsoftware.IPWorksInternal.System.KQJ.eQ(this.fs());
      }
      else if (p0.s("Version"))
      {
	if (p0.Cq())
	  return this.version;
	else
	  {
	    this.version = p0.Cf();
	    return "";
	  }
      }
      else if (p0.s("ServerVersion"))
      {
	if (p0.Cq())
	  return this.serverVersion;
	else
	  {
	    this.serverVersion = p0.Cf();
	    return "";
	  }
      }
      else if (p0.s("ProductId"))
      {
	if (p0.Cq())
	  return this.productId;
	else
	  {
	    this.productId = p0.Cf();
	    return "";
	  }
      }
      else if (p0.s("ServerProductId"))
      {
	if (p0.Cq())
	  return this.serverProductId;
	else
	  {
	    this.serverProductId = p0.Cf();
	    return "";
	  }
      }
      else if (p0.s("DebugTrace"))
      {
	if (p0.Cq())
	  return this.tqv ? "True" : "False";
	else
	  {
	    this.tqv = p0.Cd();
	    return "";
	  }
      }
      else if (p0.s("AuthScheme"))
      {
	if (p0.Cq())
	  return this.aC().ToString() ?? "";
	else
	  {
	    this.bI(p0.CU());
	    return "";
	  }
      }
      else if (p0.s("ExpandRecurringEvents"))
      {
	if (p0.Cq())
	  return this.expandRecurringEvents ? "True" : "False";
	else
	  {
	    this.expandRecurringEvents = p0.Cd();
	    return "";
	  }
      }
      else if (p0.s("StartCalendar"))
      {
	if (p0.Cq())
	  {
	    // StartCalendar clears the builder and writes a header without METHOD; BuildEvent then
	    // appends the current fields as one component, and EndCalendar appends the footer and
	    // returns the text, so they must be used in that order.
	    this.calendarBuilder.c();
	    this.WriteCalendarHeader(this.calendarBuilder, false);
	  }
	return "";
      }
      else if (p0.s("BuildEvent"))
      {
	if (p0.Cq())
	  {
	    this.WriteEvent(this.calendarBuilder);
	  }
	return "";
      }
      else if (p0.s("EndCalendar"))
      {
	if (p0.Cq())
	  {
	    this.WriteCalendarFooter(this.calendarBuilder);
	    return this.calendarBuilder.Q();
	  }
	else
	  {
	    return "";
	  }
      }
      else if (p0.s("RecurrenceExceptionDatesAttrs"))
      {
	if (p0.Cq())
	  {
	    return this.recurrence.n();
	  }
	else
	  {
	    this.recurrence.a(p0.Cf());
	    return "";
	  }
      }
      else if (p0.s("ListCalendars"))
      {
	// Runs the full discovery in IQ with the given URL, and the results are then read through the
	// ListCalendarsResult settings.
	string sUrl = p0.Ct();
	this.IQ(sUrl);
	return "";
      }
      else if (p0.s("ListCalendarsResultCount") && p0.Cq())
      {
	return calendars.Count.ToString() ?? "";
      }
      else if (p0.s("ListCalendarsResultURL") && p0.Cq())
      {
	int idx = p0.Ck();
	// Only the upper bound is checked here, against the count of the last discovery.
	if (idx >= calendars.Count)
	  throw new KQQ(202, "Invalid index");
	return ((JbW)calendars[idx]).o();
      }
      else if (p0.s("ListCalendarsResultDisplayName") && p0.Cq())
      {
	int idx = p0.Ck();
	if (idx >= calendars.Count)
	  throw new KQQ(202, "Invalid index");
	return ((JbW)calendars[idx]).M();
      }
      else if (p0.s("StatusLine") && p0.Cq())
      {
	return this.fH();
      }
      else if (p0.s("Depth"))
      {
	if(p0.Cq())
	  return base.s().ToString() ?? "";
	else
	  {
	    // Sets the same depth value that IQ saves and restores around its depth-2 request.
	    this.M(p0.CU());
	    return "";
	  }
      }
      else if (p0.s("Created"))
      {
	if (p0.Cq())
	  return this.si() ?? "";
	else
	  {
	    this.YU(p0.Ct());
	    return "";
	  }
      }
      else if (p0.s("AttendeeFormat"))
      {
	if (p0.Cq())
	  return this.attendeeFormat.ToString() ?? "";
	else
	  {
	    // Takes effect on the next parse; only 1 changes how ATTENDEE values are collected.
	    this.attendeeFormat = p0.CU();
	    return "";
	  }
      }
      else return base.Lm(p0);
    }
  }
}
