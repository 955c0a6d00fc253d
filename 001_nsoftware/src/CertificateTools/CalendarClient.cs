/*
 * Implements a CalDAV client on top of DavClient. It holds the fields of one calendar component,
 * writes them out as iCalendar text for PUT, and builds the XML bodies for MKCALENDAR,
 * calendar-query and free-busy-query requests. In the other direction, ConvertIcsToXml rewrites
 * iCalendar text as XML, XmlParser reads it, and the values are copied back into the same fields,
 * with each parsed component reported to the ICalendarEvents owner. A snapshot made of rawCalendar
 * plus saved copies of the alarm, free/busy and custom-property lists, the time zone and the
 * recurrence lets PutEvent and ExportCalendar resend received text unchanged until a setter or a
 * list change invalidates it. Parsing must finish before the snapshot is saved, because the
 * setters that parsing calls clear rawCalendar.
 */
using System;
#pragma warning disable 1591

namespace CertificateTools {
/// <summary>
/// Every request method reads and overwrites the same instance fields, so the results of one call
/// stay readable only until the next call clears them.
/// </summary>
internal class CalendarClient : DavClient {
  public const string ProtocolVersion = "2.0";

  private const string DefaultProductId = "Sample CalDAV Component - www.calendar-vendor.example";
  /// <summary>
  /// Values for attendeeFormat; only the extended value changes how ATTENDEE entries are collected
  /// in ParseEventComponent.
  /// </summary>
  private const int AttendeeFormatNormal = 0;
  private const int AttendeeFormatExtended = 1;

  /// <summary>
  /// Component kinds. SetEventType rejects EventTypeAny and EventTypeOther; BuildCalendarQuery
  /// compares the report filter's own event type against EventTypeAny.
  /// </summary>
  public const int EventTypeVEvent = 0;
  public const int EventTypeVTodo = 1;
  public const int EventTypeVJournal = 2;
  public const int EventTypeVFreeBusy = 3;
  public const int EventTypeAny = 4;
  public const int EventTypeOther = 5;

  /// <summary>
  /// Codes passed to NativeException or OnError by the methods below.
  /// </summary>
  public const int InvalidValueError = 222;
  public const int UnrecognizedResponseError = 700;
  public const int EmptyCalendarError = 701;
  public const int MissingStartDateError = 702;
  public const int ReservedErrorCode = 703;
  public const int FilterRequiredError = 704;

  /// <summary>
  /// Default namespace prefixes. GetDavPrefix and GetCalDavPrefix replace them when a declaration
  /// for the same URI uses a different non-empty prefix.
  /// </summary>
  private const string DavPrefix = "D";
  private const string CalDavPrefix = "C";

  private const string CalDavNamespaceUri = "urn:ietf:params:xml:ns:caldav";

  /// <summary>
  /// Modes for ParseCalendar. Single reads the first matching component only; multiple walks every
  /// child of VCALENDAR and raises EventDetails for each component.
  /// </summary>
  private const int ParseSingleEvent = 0;
  private const int ParseMultipleEvents = 1;


  /// <summary>
  /// Stays null when the owner does not implement ICalendarEvents, and then every Raise, On and
  /// Fire wrapper below does nothing.
  /// </summary>
  private ICalendarEvents events;
  private string serverProductId;
  private string serverVersion;
  private string productId;
  private string language;
  /// <summary>
  /// Optional MKCALENDAR limits. BuildMkCalendarBody leaves out the empty strings and the zero
  /// integers.
  /// </summary>
  private string maxDateTime;
  private string minDateTime;
  private string supportedContentType;
  private string version;
  /// <summary>
  /// Holds the last calendar text received or set. Inside ParseMultiStatus it holds the
  /// calendar-data of the response element being processed.
  /// </summary>
  private string calendarData;
  private int maxInstances;
  private int maxAttendeesPerInstance;
  private int maxResourceSize;
  private bool expandRecurringEvents;
  private string attendees;
  private string categories;
  private string classification;
  private string completed;
  private string created;
  private string description;
  private string dtEnd;
  private string lastModified;
  private string location;
  private string organizer;
  private string statusText;
  private string url;
  private string etag;
  private string dtStart;
  private string status;
  private string summary;
  private string dtStamp;
  private string transparency;
  private string uid;
  private string duration;
  private string due;
  /// <summary>
  /// Changed only through the AttendeeFormat property in HandleProperty.
  /// </summary>
  private int attendeeFormat;
  private int eventType;
  private int sequence;
  private int priority;
  /// <summary>
  /// When set, ParseCalendar passes the converted XML to OnTransfer, and multi-event parsing
  /// reports each component's start text instead of the whole calendar data.
  /// </summary>
  internal bool debugTrace;

  private ComponentBinding binding = new ComponentBinding();
  /// <summary>
  /// The filter's fields are read under other names. GetUrl and GetStatus give the time-range start
  /// and end, GetLocation and GetOrganizer the recurrence bounds, GetSummary and GetDescription the
  /// alarm bounds, and GetRrule the text matched against UID.
  /// </summary>
  private CertificateTools.CalendarEventItem reportFilter = new CertificateTools.CalendarEventItem();
  private CertificateTools.TimeZoneComponent timeZone = new CertificateTools.TimeZoneComponent();
  /// <summary>
  /// The saved objects are the copies taken by SaveCalendarSnapshot; IsSnapshotCurrent compares the
  /// live objects against them.
  /// </summary>
  private CertificateTools.TimeZoneComponent savedTimeZone = new CertificateTools.TimeZoneComponent();

  private Asn1Support.ObjectList alarms = new Asn1Support.ObjectList();
  private Asn1Support.ObjectList freeBusy = new Asn1Support.ObjectList();
  private Asn1Support.ObjectList customProperties = new Asn1Support.ObjectList();
  private Asn1Support.ObjectList savedAlarms = new Asn1Support.ObjectList();
  private Asn1Support.ObjectList savedFreeBusy = new Asn1Support.ObjectList();
  private Asn1Support.ObjectList savedCustomProperties = new Asn1Support.ObjectList();
  private Asn1Support.ObjectList calendars = new Asn1Support.ObjectList();
  private string relatedTo = "";
  /// <summary>
  /// Calendar text that can be sent or exported unchanged. An empty string means the text must be
  /// rebuilt from the fields.
  /// </summary>
  private string rawCalendar = "";

  /// <summary>
  /// Accumulates text across the StartCalendar, BuildEvent and EndCalendar requests in
  /// HandleProperty.
  /// </summary>
  private TextBuffer calendarBuilder = new TextBuffer();
  /// <summary>
  /// Recurrence fields are stored in a ContactRecord: FullName holds RDATE, Email the EXDATE
  /// values, Note the EXDATE parameters, Phone EXRULE, Address RECURRENCE-ID and Organization
  /// RRULE.
  /// </summary>
  private CertificateTools.ContactRecord recurrence = new CertificateTools.ContactRecord();
  private CertificateTools.ContactRecord savedRecurrence = new CertificateTools.ContactRecord();

  //instantiate the class, set defaults
  public CalendarClient(object owner, object context) : base(owner, context) {
    
    // The owner becomes the event sink only when it implements ICalendarEvents.
    if(owner is ICalendarEvents) {
      events = (ICalendarEvents) owner;
    }

    Initialize();
  }

  /// <summary>
  /// Sets the same defaults as Reset, so a change to one must be copied to the other. ClearAll
  /// calls ClearEventState itself, so the extra call before it only repeats that work.
  /// </summary>
  private void Initialize() { 
  	//overriden - default values
    SetTrackRequest(true);
    _A1D(60);

    ClearEventState();
    ClearAll();

    reportFilter = new CertificateTools.CalendarEventItem();

    // Registers the DAV and CalDAV namespaces under the default prefixes that the request builders
    // start from.
    AddNamespacePrefix(DavPrefix, DavNamespaceUri);
    AddNamespacePrefix(CalDavPrefix , CalDavNamespaceUri);
    maxInstances = 0;
    maxAttendeesPerInstance = 0;
    maxResourceSize = 0;
    language = "";
    maxDateTime = "";
    minDateTime = "";
    // Announced in MKCALENDAR as the supported calendar data; an empty value would drop that
    // element.
    supportedContentType = "text/calendar";
    version = ProtocolVersion;
    productId = DefaultProductId;
    expandRecurringEvents = false;
    if(calendarBuilder == null) {
      calendarBuilder = new TextBuffer();
    }
    calendarBuilder._lk();
    SetTransferredDataLimit(0);
  }
  #region Event Firing Methods
  /// <summary>
  /// Forwards one free/busy period found while a VFREEBUSY component is parsed.
  /// </summary>
  public void RaiseFreeBusy(string freeBusyType, string freeBusyRange) {
      if(events != null) {
        events.FireFreeBusy(freeBusyType, freeBusyRange);
      }
    }


    /// <summary>
    /// Reports one parsed component or one response entry. The summary argument comes from the
    /// fields as they were just filled.
    /// </summary>
    public void RaiseEventDetails(string resourceUri, string responseStatus, string eTag, string data, string eventSummary) {
      if(events != null) {
        events.FireEventDetails(resourceUri, responseStatus, eTag, data, eventSummary);
      }
    }


    public override void OnError9(int errorCode, string errorDescription) {
      if(events != null) {
        events.FireError(errorCode, errorDescription);
      }
    }


    /// <summary>
    /// The owner is notified before base.OnTransfer runs.
    /// </summary>
    public override void OnTransfer(int direction, long bytesTransferred, byte[] text) {
      if(events != null) {
        events.FireTransfer(direction, bytesTransferred, _Aw[direction]._LJB(bytesTransferred), text);
      }
      base.OnTransfer(direction, bytesTransferred, text);
    }


    /// <summary>
    /// The extra argument is not forwarded to the owner.
    /// </summary>
    public override void OnConnectionStatus(string connectionEvent, int statusCode, string statusDescription, string extra) {
      if(events != null) {
        events.FireConnectionStatus(connectionEvent, statusCode, statusDescription);
      }
    }


    public override void OnConnected(int statusCode, string statusDescription) {
      if(events != null) {
        events.FireConnected(statusCode, statusDescription);
      }
    }


    public override void FireHeader(string field, string value) {
      // Headers, and below cookies, reach the owner only while _BvD is null.
      if(events != null && _BvD == null) {
        events.FireHeader(field, value);
      }
    }


    public override void FireRedirect(string location, bool[] accept) {
      if(events != null) {
        events.FireRedirect(location, accept);
      }
    }


    public override void FireStatus(string httpVersion, int statusCode, string statusDescription) {
      if(events != null) {
        events.FireStatus(httpVersion, statusCode, statusDescription);
      }
    }


    public override void OnStartTransfer(int direction) {
      if(events != null) {
        events.FireStartTransfer(direction);
      }
    }


    public override void OnEndTransfer(int direction) {
      if(events != null) {
        events.FireEndTransfer(direction);
      }
    }


    public override void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
      if(events != null && _BvD == null) {
        events.FireSetCookie(name, value, expires, domain, path, secure);
      }
    }


    public override void OnDisconnected(int statusCode, string statusDescription) {
      // The base handler runs before the owner hears of the disconnect.
      base.OnDisconnected(statusCode, statusDescription);
      if(events != null) {
        events.FireDisconnected(statusCode, statusDescription);
      }
    }

    public override void OnLog(int logLevel, string message, string logType) {
      if (events != null) {
        events.FireLog(logLevel, message, logType);
      }
    }

    #endregion
    // Public Properties
    private void BindComponent() {
      // Recreates the binding if it was set to null and rebinds it if it points at another
      // component. Each request method calls this first.
      if(binding == null) {
        binding = new ComponentBinding();
      }
      if(binding.GetComponent() != this) {
        binding.Bind(this);
      }
    }
    public ComponentBinding GetHost2() { 
      return binding;
    }
    public CertificateTools.CalendarEventItem GetReportFilter() {
      return reportFilter;
    }
    public CertificateTools.ContactRecord GetRecurrence() {
      return recurrence;
    }
    public CertificateTools.TimeZoneComponent GetTimeZone() {
      return timeZone;
    }
    public Asn1Support.ObjectList GetAlarms() {
      return alarms;
    }
    public Asn1Support.ObjectList GetCustomProperties() {
      return customProperties;
    }
    public Asn1Support.ObjectList GetFreeBusy() { 
      return freeBusy;
    }
    public Asn1Support.ObjectList GetCalendars() {
      return calendars;
    }
    public void SetHost(ComponentBinding value) {
      binding = value;
    }
    public void SetReportFilter(CertificateTools.CalendarEventItem value) {
      reportFilter = value;
    }

    public void SetRecurrence(CertificateTools.ContactRecord value) {
      recurrence = value;
    }
    public void SetTimeZone(CertificateTools.TimeZoneComponent value) {
      timeZone = value;
    }
    public void SetAlarms(Asn1Support.ObjectList value) {
      alarms = value;
    }
    public void SetCustomProperties(Asn1Support.ObjectList value) {
      customProperties = value;
    }
    public string GetProductId() {
      return productId;
    }
    public void SetProductId(string value) {
      productId = value;
    }
    /// <summary>
    /// Only 0 to 3 are accepted, so EventTypeAny and EventTypeOther cannot become the current
    /// component kind.
    /// </summary>
    public void SetEventType(int value) {
      if (value < 0 || value >= 4) {
        throw new NativeException(InvalidValueError, "Invalid value for EventType.");
      }
      // Clearing rawCalendar makes the next IsSnapshotCurrent fail, so PutEvent and ExportCalendar
      // rebuild the text from the fields. Every setter below does the same, except SetEtag and
      // SetStatusText, whose values are not part of the calendar text.
      rawCalendar = "";
      eventType = value;
    }
    public void SetPriority(int value) {
      rawCalendar = "";
      priority = value;
    }
    public void SetSequence(int value) {
      rawCalendar = "";
      sequence = value;
    }
    public void SetAttendees(string value) {
      rawCalendar = "";
      attendees = value;
    }
    public void SetCategories(string value) {
      rawCalendar = "";
      categories = value;
    }
    public void SetClassification(string value) {
      rawCalendar = "";
      classification = value;
    }
    public void SetCompleted(string value) {
      rawCalendar = "";
      completed = value;
    }
    public void SetCreated(string value) {
      rawCalendar = "";
      created = value;
    }
    public void SetDescription(string value) {
      rawCalendar = "";
      description = value;
    }
    public void SetDuration(string value) {
      rawCalendar = "";
      duration = value;
    }
    public void SetDue(string value) {
      rawCalendar = "";
      due = value;
    }
    public void SetDtEnd(string value) {
      rawCalendar = "";
      dtEnd = value;
    }
    public void SetLastModified(string value) {
      rawCalendar = "";
      lastModified = value;
    }
    public void SetLocation(string value) {
      rawCalendar = "";
      location = value;
    }
    public void SetOrganizer(string value) {
      rawCalendar = "";
      organizer = value;
    }
    public void SetDtStart(string value) {
      rawCalendar = "";
      dtStart = value;
    }
    public void SetStatus(string value) {
      rawCalendar = "";
      status = value;
    }
    public void SetSummary(string value) {
      rawCalendar = "";
      summary = value;
    }
    public void SetDtStamp(string value) {
      rawCalendar = "";
      dtStamp = value;
    }
    public void SetTransparency(string value) {
      rawCalendar = "";
      transparency = value;
    }
    public void SetUid(string value) {
      rawCalendar = "";
      uid = value;
    }
    public void SetRelatedTo(string value) {
      rawCalendar = "";
      relatedTo = value;
    }
    /// <summary>
    /// Overrides the base setter to hold the component's URL property. Request methods call
    /// base.SetUrl to set the request target instead.
    /// </summary>
    public override void SetUrl(string value) {
      rawCalendar = "";
      url = value;
    }
    public void SetEtag(string value) {
      etag = value;
    }
    private void SetStatusText(string value) {
      statusText = value;
    }
    public int GetEventType() {
      return eventType;
    }
    public int GetPriority() {
      return priority;
    }
    public int GetSequence() {
      return sequence;
    }
    /// <summary>
    /// Returns the component's URL property; base.GetUrl returns the request target.
    /// </summary>
    public override string GetUrl() {
      return url;
    }
    public string GetStatusText() {
      return statusText;
    }
    public string GetAttendees() {
      return attendees;
    }
    public string GetCategories() {
      return categories;
    }
    public string GetClassification() {
      return classification;
    }
    public string GetCompleted() {
      return completed;
    }
    public string GetCreated() {
      return created;
    }
    public string GetDescription() {
      return description;
    }
    public string GetDuration() {
      return duration;
    }
    public string GetDue() {
      return due;
    }
    public string GetDtEnd() {
      return dtEnd;
    }
    public string GetLastModified() {
      return lastModified;
    }
    public string GetLocation() {
      return location;
    }
    public string GetOrganizer() {
      return organizer;
    }
    public string GetDtStart() {
      return dtStart;
    }
    public string GetStatus() {
      return status;
    }
    public string GetSummary() {
      return summary;
    }
    public string GetDtStamp() { 
      return dtStamp;
    }
    public string GetTransparency() {
      return transparency;
    }
    public string GetUid() {
      return uid;
    }
    public string GetEtagValue() {
      return etag;
    }
    public string GetRelatedTo() {
      return relatedTo;
    }

  // Public Methods
    public void CreateCalendar(string resourceUrl, string displayName, string calendarDescription) {
      // ClearEventState runs before the body is built so that the etag and status of an earlier
      // request are not left behind.
      BindComponent();
      ClearEventState();

      SendXmlRequest(resourceUrl, "MKCALENDAR", BuildMkCalendarBody(displayName, calendarDescription));
    }
    public void UpdateCalendar(string resourceUrl, int index) {
      BindComponent();
      ClearEventState();

      // The index refers to the list filled by ListCalendars.
      if (index < 0 || index >= calendars.Count) {
        throw new NativeException(202, "Invalid Calendar index");
      }

      CertificateTools.CalendarProperties calendar = (CertificateTools.CalendarProperties) calendars[index];
      ClearProperties();
      try {
        // Declares the namespace that the calendar-color property below is written in.
        AddNamespacePrefix("I", "http://apple.com/ns/ical/");
        // Only non-empty values are sent, so a blank display name or color is left unchanged on
        // the server.
        if(!CertificateTools.StringUtil._jEb(calendar.GetDisplayName())) {
          CertificateTools.DavProperty nameProperty = new CertificateTools.DavProperty("displayname");
          nameProperty.SetKind(1);
          nameProperty.SetCulture(calendar.GetDisplayName());

          AddProperty(nameProperty);
        }

        if(!CertificateTools.StringUtil._jEb(calendar.GetCalendarColor())) {
          CertificateTools.DavProperty colorProperty = new CertificateTools.DavProperty("http://apple.com/ns/ical/", "calendar-color");
          colorProperty.SetKind(1);
          colorProperty.SetCulture(calendar.GetCalendarColor());

          AddProperty(colorProperty);
        }
        PropPatch(resourceUrl);
      } finally {
        // The property list is shared with the other property requests, so it is emptied even when
        // PropPatch throws.
        ClearProperties();
      }
    }
    public void GetRaw(string resourceUrl) {
      // Hands the URL to DeleteResource after binding, without clearing any event state.
      BindComponent();
      DeleteResource(resourceUrl);
    }
    public void PutEvent(string resourceUrl) {
      // ClearEventState also replaces freeBusy with an empty list. A snapshot whose saved
      // free/busy list is not empty therefore fails the check below, and the body is rebuilt.
      BindComponent();
      ClearEventState();
      PreserveState();
      SetContentType("text/calendar");
      SetUrlDirect(CreateRequestBuffer().ToText());
      
      // While the snapshot matches, the fetched text is sent as it was received. Otherwise the
      // text is generated from the fields without a METHOD line.
      if(IsSnapshotCurrent()) {
        SetPostData(CertificateTools.StringUtil._sWE(rawCalendar));
      } else {
        SetPostData(CertificateTools.StringUtil._sWE(BuildEventCalendar()));
      }
      // The request target is set only after the body has been chosen.
      base.SetUrl(resourceUrl);
      ExecuteMethod(5); //HTTP Put
      // Stores the ETag header after the upload, or an empty string when there is none.
      UpdateEtagFromHeaders();
    }
    // Legacy method, use PutEvent.
    public void SendEvent(string resourceUrl) { 
      // Performs the same PUT as PutEvent.
      PutEvent(resourceUrl);
    }

    public void FetchEvent(string resourceUrl) {
      BindComponent();
      // ClearAll empties every field first, so values from the previous event cannot mix with the
      // fetched one.
      ClearAll();
      GetFile(resourceUrl);
      calendarData = CertificateTools.StringUtil._JMG(GetResponseBody());
      // Parses in multiple mode, so each component raises EventDetails. The fields end up holding
      // the last component.
      ParseCalendar(calendarData, 1);
      // The snapshot is saved after parsing because the setters called during parsing clear
      // rawCalendar.
      SaveCalendarSnapshot(CertificateTools.StringUtil._JMG(GetResponseBody()));
    }

    public void RequestOptions(string resourceUrl) {
      BindComponent();
      ClearAll();
      PreserveState();
      base.SetUrl(resourceUrl);

      // The method override is reset in the finally block so that it does not carry over into
      // later requests.
      SetRequestMethod("OPTIONS");
      SetUrlDirect(CreateRequestBuffer().ToText());
      try {
        ExecuteRequest(1);
      } finally {
        SetRequestMethod("");
      }
    }

    public void ReportCalendar(string resourceUrl) {
      BindComponent();
      // ClearAll runs before the REPORT, and ParseMultiStatus clears the fields again for each
      // response entry.
      ClearAll();
      SendXmlRequest(resourceUrl, "REPORT", BuildCalendarQuery());

      ParseMultiStatus();
    }

    public void FreeBusyReport(string resourceUrl) {
      BindComponent();
      ClearAll();

      // The filter's Url field holds the start of the range; without it no time-range could be
      // sent.
      if(reportFilter == null || reportFilter.GetUrl().Length == 0) {
        throw new NativeException(FilterRequiredError, "You must set a ReportFilter.StartDate before requesting a Free/Busy report.");
      }

      SendXmlRequest(resourceUrl, "REPORT", BuildFreeBusyQuery());
      calendarData = CertificateTools.StringUtil._JMG(GetResponseBody());
      // Single mode reads only the first VEVENT, VTODO, VJOURNAL or VFREEBUSY component, and
      // FREEBUSY entries inside it raise FreeBusy events as they are read.
      ParseSingleCalendar(calendarData);

      UpdateEtagFromHeaders();
      // One EventDetails event is raised for the whole report, using the request target and the
      // full response text.
      RaiseEventDetails(base.GetUrl(), GetStatusLine(), GetEtagValue(), calendarData, GetSummary());
    }

    public void SendRawRequest(string sourceUrl, string destinationUrl) {
      // Passes both URLs to CopyResource after binding.
      BindComponent();
      CopyResource(sourceUrl, destinationUrl);
    }

    public void SendRawBody(string sourceUrl, string destinationUrl) {
      // Passes both URLs to MoveResource after binding.
      BindComponent();
      MoveResource(sourceUrl, destinationUrl);
    }
    
    public void PostXml(string resourceUrl) {
      // The content type is set before BindComponent and Unlock run.
      SetContentType("text/xml; charset=\"utf-8\"");
      BindComponent();
      Unlock(resourceUrl);
    }
    public void PostXmlRequest(string resourceUrl) {
      // The content type is set before BindComponent and Lock run.
      SetContentType("text/xml; charset=\"utf-8\"");
      BindComponent();
      Lock(resourceUrl);
    }
    public void GetResource(string resourceUrl) {
      // Passes the URL to DeleteResource and then records the ETag header, or an empty string when
      // there is none.
      BindComponent();
      DeleteResource(resourceUrl);
      UpdateEtagFromHeaders();
    }

    public void ListCalendars(string resourceUrl) {
      // Discovers calendars in three PROPFINDs: the current user principal, the principal's
      // calendar-home-set, and then the home set itself queried with the caller's own property
      // list. Every response below a resource type of calendar becomes one CalendarProperties
      // entry in calendars.
      BindComponent();
      Asn1Support.ObjectList savedProperties = new Asn1Support.ObjectList(); // Save the custom props for after the fetch
      // This is the live list used by the property requests, so clearing it below changes what
      // PropFindAll sends, and the finally block must restore it.
      Asn1Support.ObjectList properties = GetProperties();

      CertificateTools.XmlQueryEvaluator evaluator = new CertificateTools.XmlQueryEvaluator();
      CertificateTools.XmlParser parser = new CertificateTools.XmlParser(events, new object());
      parser.SetBuildDom(true); //Fully qualified names

      // Saved because the third PROPFIND changes the depth, which the finally block restores.
      int savedDepth = GetDepth();

      //Save the current response
      for(int i = 0; i < properties.Count; i++) {
        savedProperties.Add(properties[i]);
      }
      try {
        //Find calendar-home-set
        properties.Clear();
        properties.Add(new CertificateTools.DavProperty("current-user-principal"));
        PropFindAll(resourceUrl);

        parser.Write(CertificateTools.StringUtil._JMG(GetResponseBody()));
        // Relative or absolute href of the principal; CombineUrl joins it onto the scheme and host
        // of resourceUrl.
        string principal = evaluator._QOJ(parser, "/multistatus/response/propstat/prop/current-user-principal/href");
        properties.Clear();
        CertificateTools.DavProperty homeSetProperty = new CertificateTools.DavProperty(CalDavNamespaceUri, "calendar-home-set");
        properties.Add(homeSetProperty);
        PropFindAll(CombineUrl(resourceUrl, principal));
        // The parser is cleared and DOM building turned on again before each new response is
        // written into it.
        parser.Clear();
        parser.SetBuildDom(true); //Fully qualified names
        parser.Write(CertificateTools.StringUtil._JMG(GetResponseBody()));

        string homeSet = evaluator._QOJ(parser, "/multistatus/response/propstat/prop/calendar-home-set/href");

        //Restore Request, but previous Depth.
        properties.Clear();
        for(int k = 0; k < savedProperties.Count; k++) {
          properties.Add(savedProperties[k]);
        }
        // The caller's depth applies to none of these three requests; the home set is queried with
        // depth 2.
        SetDepth(2);

        PropFindAll(CombineUrl(resourceUrl, homeSet));
        parser.Clear();
        parser.SetBuildDom(true); //Fully qualified names
        parser.Write(CertificateTools.StringUtil._JMG(GetResponseBody()));

        // Results from an earlier listing are discarded before the new entries are added, and only
        // after the three PROPFINDs have finished.
        calendars.Clear();
        if(!parser.HasXPathMatch("/multistatus")) {
          throw new CertificateTools.NativeException(202, "Invalid response received");
        }

        parser.ValidateXPath("/multistatus");
        // The node depth read at /multistatus serves as the response count, and the loop uses it
        // as a 1-based XPath index.
        int responseCount = parser.GetNodeDepth();
        for(int j = 1; j <= responseCount; j++) {
          if(parser.HasXPathMatch("/multistatus/response[" + j + "]/propstat/prop/resourcetype/calendar")) {
            CertificateTools.CalendarProperties calendar = new CertificateTools.CalendarProperties();
            // Hrefs that start with "/" are joined onto the scheme and host of resourceUrl; others
            // are kept as they are.
            calendar.Add("href", ResolveHref(resourceUrl, evaluator._QOJ(parser, "/multistatus/response[" + j + "]/href")));
            parser.ValidateXPath("/multistatus/response[" + j + "]/propstat/prop");
            Asn1Support.ObjectList children = parser.GetChildNodes();

            for(int z = 0; z < children.Count; z++) {
              CertificateTools.ElementNode child = (CertificateTools.ElementNode) children[z];
              // Only leaf elements are copied, keyed by the value from GetBaseUri. Nested
              // properties such as resourcetype are skipped.
              if(child.GetCount() <= 0) {
                calendar.Add(child.GetBaseUri(), child.GetText());
              }
            }
            calendars.Add(calendar);
          }
        }
      } finally {
        // Restores the caller's properties and depth on success and on failure alike.
        properties.Clear();
        for(int t = 0; t < savedProperties.Count; t++) {
          properties.Add(savedProperties[t]);
        }
        SetDepth(savedDepth);
      }
    }

    public override void SendRequest(string resourceUrl, string method, string body) {
      // ClearAll empties the event fields before the generic request is sent.
      BindComponent();
      ClearAll();
      base.SendRequest(resourceUrl, method, body);
    }

    public string ExportCalendar() {
      // A current snapshot is returned as received, with a METHOD line added only if none is
      // present.
      if(IsSnapshotCurrent()) {
        //SCC 16393 : Add the required METHOD for valid exported event.
        if(rawCalendar.IndexOf("METHOD:", StringComparison.Ordinal) == -1) {
          string beginTag = "BEGIN:VCALENDAR";
        	int beginIndex = rawCalendar.IndexOf(beginTag, StringComparison.Ordinal);
        	if(beginIndex == -1) {
        		throw new NativeException(FilterRequiredError, "Unable to export this calendar. Missing BEGIN:VCALENDAR.");
        	}

        	// The text is cut right after "BEGIN:VCALENDAR" and "\r\nMETHOD:REQUEST" is inserted
        	// there, so "BEGIN:VCALENDAR\r\nVERSION:2.0..." becomes
        	// "BEGIN:VCALENDAR\r\nMETHOD:REQUEST\r\nVERSION:2.0...".
        	string exported = CertificateTools.StringUtil._kUA(rawCalendar, 0, beginIndex + beginTag.Length);
        	exported = exported + "\r\nMETHOD:REQUEST";
        	exported = exported + CertificateTools.StringUtil._Oob(rawCalendar, beginIndex + beginTag.Length);

        	// Saving the new text also copies the current lists again, so the snapshot stays
        	// current and the return below gives the amended text.
        	SaveCalendarSnapshot(exported);
        }
        return rawCalendar;
      }
      // Without a current snapshot the text is rebuilt from the fields with METHOD:REQUEST and
      // stored in calendarData.
      calendarData = BuildCalendarText(true);
      return calendarData;
    }

    public void SetCalendarData(string value) {
      calendarData = value;

      // The fields are parsed before the snapshot is saved, because parsing calls setters that
      // clear rawCalendar.
      ParseCalendar(value, 1);
      SaveCalendarSnapshot(value);
    }
    public void AddCustomProperty(string name, string value) {
      // Adding a property invalidates the snapshot just as the setters do.
      rawCalendar = "";

      if (customProperties == null) {
        customProperties = new Asn1Support.ObjectList();
      }

      // The third value of the triplet is written as the property's parameters by
      // WriteEventComponent.
      customProperties.Add(new StringTriplet(name, value));
    }

    public override void Reset() {
      // Restores the same defaults as Initialize after the base reset.
      base.Reset();
      SetTrackRequest(true);
      _A1D(60);

      ClearEventState();
      ClearAll();

      reportFilter = new CertificateTools.CalendarEventItem();

      AddNamespacePrefix(DavPrefix, DavNamespaceUri);
      AddNamespacePrefix(CalDavPrefix , CalDavNamespaceUri);
      maxInstances = 0;
      maxAttendeesPerInstance = 0;
      maxResourceSize = 0;
      language = "";
      maxDateTime = "";
      minDateTime = "";
      supportedContentType = "text/calendar";
      version = ProtocolVersion;
      productId = DefaultProductId;
      expandRecurringEvents = false;
      if (calendarBuilder == null) {
        calendarBuilder = new TextBuffer();
      }
      calendarBuilder._lk();
      SetTransferredDataLimit(0);
    }
    // Clear ALL event properties
    private void ClearEventState() {
      // Clears the results of the last request but keeps the component's content fields. freeBusy
      // gets a new list, so earlier references to the old list are left unchanged.
      etag = "";
      calendarData = "";
      url = "";
      statusText = "";
      freeBusy = new Asn1Support.ObjectList();
      serverProductId = "";
      serverVersion = "";
    }
    // Clear all event AND calendar properties.
    private void ClearAll() {
      // Also resets the content fields, the alarms, the time zone and the recurrence.
      // customProperties and relatedTo are left untouched.
      serverProductId = "";
      serverVersion = "";
      rawCalendar = "";
      freeBusy = new Asn1Support.ObjectList();
      alarms = new Asn1Support.ObjectList();
      timeZone = new CertificateTools.TimeZoneComponent();
      // The version goes back to the default; ParseCalendar replaces it with the version read from
      // the received text.
      version = ProtocolVersion;

      serverProductId = "";
      attendees = "";
      categories = "";
      classification = "";
      completed = "";
      created = "";
      description = "";
      due = "";
      dtEnd = "";
      lastModified = "";
      location = "";
      organizer = "";
      recurrence = new CertificateTools.ContactRecord();
      dtStart = "";
      status = "";
      summary = "";
      dtStamp = "";
      transparency = "";
      uid = "";
      duration = "";
      eventType = 0;
      sequence = 0;
      priority = 0;
      ClearEventState();
    }
    private string BuildMkCalendarBody(string displayName, string calendarDescription) {
      // The body is a mkcalendar element wrapping one set/prop block. Each optional property is
      // written only when it has a value.
      TextBuffer body = new TextBuffer();
      string davPrefix = GetDavPrefix();
      string calDavPrefix = GetCalDavPrefix();

      body._zaI(XmlDeclaration);
      body._zaI("\r\n<" + calDavPrefix + "mkcalendar" + BuildNamespaceDeclarations() + ">\r\n");
      body._zaI("<" + davPrefix + "set>\r\n<" + davPrefix + "prop>\r\n");


      if(!CertificateTools.StringUtil._jEb(displayName)) {
        WriteElement(body, davPrefix, "displayname", EscapeXml(displayName));
      }

      if(!CertificateTools.StringUtil._jEb(calendarDescription)) {
        // The description carries xml:lang, taken from language or "en" when language is empty.
        string langAttribute = "xml:lang=\"" + (language.Length == 0?"en":language) + "\"";
        WriteElementFull(body, calDavPrefix, "calendar-description", EscapeXml(calendarDescription), langAttribute);
      }
      
      // The time zone is sent as a complete VCALENDAR wrapped in CDATA, so its line breaks and any
      // XML-special characters reach the server as they are.
      if(timeZone.HasData()) {
        body._zaI("<" + calDavPrefix + "calendar-timezone><![CDATA[");
        WriteProperty(body, "BEGIN", "VCALENDAR");
        WriteProperty(body, "PRODID", GetProductId());
        WriteProperty(body, "VERSION", version);
        body._zaI(timeZone.ToIcs());
        WriteProperty(body, "END", "VCALENDAR");
        body._zaI("]]></" + calDavPrefix + "calendar-timezone>\r\n");
      }

      if(supportedContentType.Length > 0) {
        // This becomes an empty calendar-data element with version and content-type attributes
        // inside supported-calendar-data.
        string dataAttributes = "version=\"" + version + "\" content-type=\"" + supportedContentType + "\"";
        body._zaI("<" + calDavPrefix + "supported-calendar-data>\r\n");
        WriteElementFull(body, calDavPrefix, "calendar-data", "", dataAttributes);
        body._zaI("</" + calDavPrefix + "supported-calendar-data>\r\n");
      }

      // Zero means no limit, so the element is omitted.
      if(maxInstances > 0) {
        WriteIntElement(body, calDavPrefix, "max-instances", maxInstances);
      }

      if(maxResourceSize > 0) {
        WriteIntElement(body, calDavPrefix, "max-resource-size", maxResourceSize);
      }

      if(maxAttendeesPerInstance > 0) {
        WriteIntElement(body, calDavPrefix, "max-attendees-per-instance", maxAttendeesPerInstance);
      }

      if(maxDateTime.Length > 0) {
        WriteElement(body, calDavPrefix, "max-date-time", maxDateTime);
      }

      if(minDateTime.Length > 0) {
        WriteElement(body, calDavPrefix, "min-date-time", minDateTime);
      }

      body._zaI("</" + davPrefix + "prop>\r\n</" + davPrefix + "set>\r\n</" + calDavPrefix + "mkcalendar>\r\n");
      return body._qsj();
    }
    private string BuildCalendarQuery() {
      // Builds a calendar-query with a prop section, then a filter of VCALENDAR containing an
      // optional component filter, and finally any extra text from the filter's GetTags.
      CertificateTools.TextBuffer query = new CertificateTools.TextBuffer();
      string davPrefix = GetDavPrefix();
      string calDavPrefix = GetCalDavPrefix();

      query._zaI("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<" + calDavPrefix + "calendar-query" + BuildNamespaceDeclarations() + ">\r\n");

      WriteOpenTag(query, davPrefix, "prop");

      // A null filter is replaced by an empty one, so a query always has a body.
      if(reportFilter == null) {
        reportFilter = new CertificateTools.CalendarEventItem();
      }

      string startDate = reportFilter.GetUrl();
      string endDate = reportFilter.GetStatus();
      string recurrenceStart = reportFilter.GetLocation();
      string recurrenceEnd = reportFilter.GetOrganizer();
      string alarmStart = reportFilter.GetSummary();
      string alarmEnd = reportFilter.GetDescription();

      // A free/busy filter that returns data and has a range asks for limit-freebusy-set.
      // Otherwise recurrence bounds ask for expand or limit-recurrence-set. With neither, getetag
      // is requested, plus calendar-data when IsEnabled is true.
      if(reportFilter.GetEventType() == EventTypeVFreeBusy && reportFilter.IsEnabled() && (startDate.Length > 0 || endDate.Length > 0)) {
        WriteOpenTag(query, calDavPrefix, "calendar-data");
        WriteTimeRange(query, calDavPrefix, "limit-freebusy-set", startDate, endDate);
        WriteCloseTag(query, calDavPrefix, "calendar-data");
      } else if (recurrenceStart.Length > 0 || recurrenceEnd.Length > 0) {
        // Recurrence limits sit inside calendar-data, so they need calendar data to be returned.
        if(! reportFilter.IsEnabled()) {
          throw new NativeException(FilterRequiredError, "The ReturnCalendarData field must be true when filtering by Recurrence dates.");
        }

        WriteOpenTag(query, calDavPrefix, "calendar-data");
        WriteTimeRange(query, calDavPrefix, expandRecurringEvents?"expand":"limit-recurrence-set", recurrenceStart, recurrenceEnd);
        WriteCloseTag(query, calDavPrefix, "calendar-data");
      } else {
        WriteElement(query, davPrefix, "getetag", "");
        if(reportFilter.IsEnabled()) {
          WriteElement(query, calDavPrefix, "calendar-data", "");
        }
      }

      WriteCloseTag(query, davPrefix, "prop");
      WriteOpenTag(query, calDavPrefix, "filter");
      WriteOpenTagWithAttrs(query, calDavPrefix, "comp-filter", "name=\"VCALENDAR\"");

      // For EventTypeOther none of the names below matches, and the component filter is written
      // with an empty name attribute.
      if(reportFilter.GetEventType() != EventTypeAny) {
        query._zaI("<" + calDavPrefix + "comp-filter name=\"");
        if(reportFilter.GetEventType() == EventTypeVEvent) {
          query._zaI("VEVENT");
        } else if(reportFilter.GetEventType() == EventTypeVTodo) {
          query._zaI("VTODO");
        } else if(reportFilter.GetEventType() == EventTypeVFreeBusy) {
          query._zaI("VFREEBUSY");
        } else if(reportFilter.GetEventType() == EventTypeVJournal) {
          query._zaI("VJOURNAL");
        }
        query._zaI("\">\r\n");
      }

      // The component time-range is written only when a start or an end date is set.
      WriteTimeRange(query, calDavPrefix, "time-range", startDate, endDate);

      // An alarm range adds a VALARM comp-filter with its own time-range inside the component
      // filter.
      if(alarmStart.Length > 0 || alarmEnd.Length > 0) {
        //include just the VALARMS
        WriteOpenTagWithAttrs(query, calDavPrefix, "comp-filter", "name=\"VALARM\"");
        WriteTimeRange(query, calDavPrefix, "time-range", alarmStart, alarmEnd);
        WriteCloseTag(query, calDavPrefix, "comp-filter");
      }

      // The text from GetRrule is matched against the UID property.
      if(reportFilter.GetRrule().Length > 0) {
        WriteOpenTagWithAttrs(query, calDavPrefix, "prop-filter", "name=\"UID\""); 
        WriteElement(query, calDavPrefix, "text-match", reportFilter.GetRrule());
        WriteCloseTag(query, calDavPrefix, "prop-filter");
      }

      if(reportFilter.GetParameterText().Length > 0) {
        // Each parsed parameter adds a prop-filter. A non-empty value becomes a text-match, and an
        // empty value gives a bare prop-filter that asks only for the property to be present.
        reportFilter.ParseParameters();
  
        for(int z = 0; z < reportFilter.ParameterNames.Count; z++) {
          string nameAttribute = "name=\"" + (string) reportFilter.ParameterNames[z] + "\"";
          string matchValue = (string) reportFilter.ParameterValues[z];

          if(matchValue.Length > 0) {
            WriteOpenTagWithAttrs(query, calDavPrefix, "prop-filter", nameAttribute); 
            WriteElement(query, calDavPrefix, "text-match", matchValue);
            WriteCloseTag(query, calDavPrefix, "prop-filter");
          } else {
            WriteElementFull(query, calDavPrefix, "prop-filter", "", nameAttribute);
          }
        }
      }

      // Closes the optional component filter opened above, before the VCALENDAR filter is closed.
      if(reportFilter.GetEventType() != EventTypeAny) {
        WriteCloseTag(query, calDavPrefix, "comp-filter");
      }

      WriteCloseTag(query, calDavPrefix, "comp-filter");
      WriteCloseTag(query, calDavPrefix, "filter");

      query._zaI(reportFilter.GetTags());

      WriteCloseTag(query, calDavPrefix, "calendar-query");

      return query._qsj();
    }
    private string GetCalDavPrefix() { 
      // The last declaration whose URI is the CalDAV namespace and whose prefix is non-empty and
      // not "C" supplies the prefix. With a declaration prefix "cal" the result is "cal:", and
      // with none it is "C:".
      string prefix = CalDavPrefix + ":";
      for(int i = 0; i < namespaces.Count; i++) {
        CertificateTools.NamespaceDeclaration declaration = (CertificateTools.NamespaceDeclaration) namespaces[i];
        if(declaration.GetNamespaceUri().Equals(CalDavNamespaceUri) &&  declaration.GetPrefix().Length > 0 && !declaration.GetPrefix().Equals(CalDavPrefix)) {
          prefix = ((CertificateTools.NamespaceDeclaration) namespaces[i]).GetPrefix() + ":";
        }
      }
      return prefix;
    }
    protected internal override string GetDavPrefix() {
      // Picks the DAV prefix the same way, defaulting to "D:".
      string prefix = DavPrefix + ":";
      for(int i = 0; i < namespaces.Count; i++) {
        CertificateTools.NamespaceDeclaration declaration = (CertificateTools.NamespaceDeclaration) namespaces[i];
        if(declaration.GetNamespaceUri().Equals(DavNamespaceUri) &&  declaration.GetPrefix().Length > 0 && !declaration.GetPrefix().Equals(DavPrefix)) {
          prefix = ((CertificateTools.NamespaceDeclaration) namespaces[i]).GetPrefix() + ":";
        }
      }
      return prefix;
    }
    private void WriteTimeRange(CertificateTools.TextBuffer buffer, string prefix, string tagName, string start, string end) {
      // Writes nothing when both bounds are empty. Start "S" alone gives start="S"; end "E" alone
      // gives " end=\"E\"", whose leading space stops WriteElementFull from adding another.
      if(start.Length == 0 && end.Length == 0) {
        return;
      }
      string attributes = "";
      if(start.Length > 0) {
        attributes = "start=\"" + start + "\"";
      }
      if(end.Length > 0) {
        attributes = attributes + " end=\"" + end + "\"";
      }
      WriteElementFull(buffer, prefix, tagName, "", attributes);
    }

    private string BuildFreeBusyQuery() {
      // The free/busy query holds only a time-range, taken from the filter's Url and Status
      // fields.
      CertificateTools.TextBuffer query = new CertificateTools.TextBuffer();
      string calDavPrefix = GetCalDavPrefix();

      query._zaI(XmlDeclaration);
      query._zaI("\r\n<" + calDavPrefix + "free-busy-query" + BuildNamespaceDeclarations() + ">\r\n");
      WriteTimeRange(query, calDavPrefix, "time-range", reportFilter.GetUrl(), reportFilter.GetStatus());
      WriteCloseTag(query, calDavPrefix, "free-busy-query");
      return query._qsj();
    }

    protected internal override void EnsureDavNamespace() {
      // Adds a DAV or CalDAV declaration with the default prefix only when no declaration for that
      // URI exists, whatever its prefix.
      bool hasDav = false, hasCalDav = false;
      for(int i = 0; i < namespaces.Count; i++) {
        CertificateTools.NamespaceDeclaration declaration = (CertificateTools.NamespaceDeclaration) namespaces[i];
        if(DavNamespaceUri.Equals(declaration.GetNamespaceUri())) {
          hasDav = true;
        }
        if(CalDavNamespaceUri.Equals(declaration.GetNamespaceUri())) {
          hasCalDav = true;
        }
      }
      if(!hasDav) {
        namespaces.Add(new CertificateTools.NamespaceDeclaration(DavNamespaceUri, DavPrefix));
      }
      if(!hasCalDav) {
        namespaces.Add(new CertificateTools.NamespaceDeclaration(CalDavNamespaceUri, CalDavPrefix));
      }
    }

    private string BuildEventCalendar() {
      // PUT bodies carry no METHOD line; ExportCalendar is the caller that asks for one.
      return BuildCalendarText(false);
    }

    private string BuildCalendarText(bool includeMethod) {
      // Writes the header, one component and the footer into a new buffer, so this text never
      // includes the calendarBuilder contents.
      CertificateTools.TextBuffer buffer = new CertificateTools.TextBuffer();
      WriteCalendarHeader(buffer, includeMethod);
      WriteEventComponent(buffer);
      WriteCalendarFooter(buffer);
      return buffer._qsj();
    }
    private void WriteCalendarHeader(CertificateTools.TextBuffer buffer, bool includeMethod) {
      if(recurrence == null) {
        recurrence = new CertificateTools.ContactRecord();
      }

      // Writing the header also sets the request content type to text/calendar.
      SetContentType("text/calendar");

      WriteProperty(buffer, "BEGIN", "VCALENDAR");
      WriteProperty(buffer, "PRODID", GetProductId());
      WriteProperty(buffer, "VERSION", version);

      if(includeMethod) {
        WriteProperty(buffer, "METHOD", "REQUEST"); 
      }
      // The time zone block goes between the VCALENDAR header and the component.
      if(timeZone != null) {
        buffer._zaI(timeZone.ToIcs());
      }
    }
    private void WriteEventComponent(CertificateTools.TextBuffer buffer) {
      string componentName = "VEVENT";
      int type = GetEventType();
      // Any type without a case, such as one the switch does not list, keeps the VEVENT default.
      // VFREEBUSY throws because free/busy data cannot be stored this way.
      switch(type) {
        case EventTypeVEvent: componentName = "VEVENT"; break;
        case EventTypeVJournal: componentName = "VJOURNAL"; break;
        case EventTypeVTodo: componentName = "VTODO"; break;
        case EventTypeVFreeBusy: throw new NativeException(InvalidValueError, "You cannot Put VFREEBUSY events.");
      }

      WriteProperty(buffer, "BEGIN", componentName);
      WriteProperty(buffer, "UID", GetUid());
      // When no DTSTAMP is set, the current UTC time is written in the basic iCalendar form.
      if(CertificateTools.StringUtil._jEb(GetDtStamp())) {
        WriteProperty(buffer, "DTSTAMP", Asn1DateTime.NowUtc()._JbJ("yyyyMMddTHHmmssZ"));
      }else {
        WriteProperty(buffer, "DTSTAMP", GetDtStamp());
      }

      WriteProperty(buffer, "DTSTART", GetDtStart());
      WriteAttendees(buffer, "ATTENDEE", GetAttendees());
      WriteProperty(buffer, "CATEGORIES", GetCategories());
      WriteProperty(buffer, "CLASS", GetClassification());
      WriteProperty(buffer, "COMPLETED", GetCompleted());
      WriteProperty(buffer, "CREATED", GetCreated());
      WriteProperty(buffer, "DESCRIPTION", GetDescription());
      WriteProperty(buffer, "DURATION", GetDuration());
      WriteProperty(buffer, "DUE", GetDue());
      WriteProperty(buffer, "DTEND", GetDtEnd());
      WriteProperty(buffer, "LAST-MODIFIED", GetLastModified());
      WriteProperty(buffer, "LOCATION", GetLocation());
      WriteProperty(buffer, "ORGANIZER", GetOrganizer());

      // Integer properties are always written, so PRIORITY:0 and SEQUENCE:0 appear even when these
      // fields were never set.
      WriteIntProperty(buffer, "PRIORITY", GetPriority());

      WriteProperty(buffer, "RDATE", recurrence.GetFullName());
      // EXDATE values and their parameters are paired by position, one EXDATE line per
      // comma-separated value.
      WriteMultiValue(buffer, "EXDATE", recurrence.GetEmail(), recurrence.GetNote());
      WriteProperty(buffer, "EXRULE", recurrence.GetPhone());
      WriteProperty(buffer, "RECURRENCE-ID", recurrence.GetAddress());
      WriteProperty(buffer, "RRULE", recurrence.GetOrganization());

      WriteIntProperty(buffer, "SEQUENCE", GetSequence());
      WriteProperty(buffer, "STATUS", GetStatus());
      WriteProperty(buffer, "SUMMARY", GetSummary());
      WriteProperty(buffer, "TRANSP", GetTransparency());
      WriteProperty(buffer, "URL", url);
      WriteProperty(buffer, "RELATED-TO", relatedTo);

      if(alarms == null) {
        alarms = new Asn1Support.ObjectList();
      }

      if(customProperties == null) {
        customProperties = new Asn1Support.ObjectList();
      }

      // Each alarm writes its own VALARM block, nested before the component's END line.
      for(int i = 0; i < alarms.Count; i++) {
        CalendarAlarm alarm = (CalendarAlarm) alarms[i];
        buffer._zaI(alarm.BuildVAlarm());
      }

      //write out custom props
      for(int a = 0; a < customProperties.Count; a++) {
        StringTriplet property = (StringTriplet) customProperties[a];
        // The name, value and parameters come straight from the stored triplet.
        WritePropertyParams(buffer, property.GetFirst(), property.GetSecond(), property.GetThird());
      }

      WriteProperty(buffer, "END", componentName);

    }
    private void WriteCalendarFooter(CertificateTools.TextBuffer buffer) {
      WriteProperty(buffer, "END", "VCALENDAR");
    }
    //write both the ATTENDEE sets
    private void WriteAttendees(CertificateTools.TextBuffer buffer, string name, string values) {
      // Attendees are split on commas and each one gets its own line without parameters.
      WriteMultiValue(buffer, name, values, "");
    }
    //Write a Ical field with multiple values.
    private void WriteMultiValue(CertificateTools.TextBuffer buffer, string name, string values, string parameters) {
      // Values "a,b,c" with parameters "P1,P2" give NAME;P1:a, NAME;P2:b and NAME:c, since the
      // third parameter is empty. A comma at position 0 stops the splitting, so the rest is
      // written as one value.
      if(values == null || values.Length <= 0) {
        return;
      }
      string value = "";
      string parameter = "";
      int valueIndex = 0;
      int parameterIndex = 0;

      do {
        valueIndex = values.IndexOf(",", StringComparison.Ordinal);

        if(valueIndex > 0) {
          value = CertificateTools.StringUtil._kUA(values, 0, valueIndex);

          values = CertificateTools.StringUtil._Oob(values, valueIndex + 1);
          parameterIndex = parameters.IndexOf(",", StringComparison.Ordinal);
          if(parameterIndex >= 0) {
            parameter = CertificateTools.StringUtil._kUA(parameters, 0, parameterIndex);

            parameters = CertificateTools.StringUtil._Oob(parameters, parameterIndex + 1);
          } else {
             parameter = parameters;
            parameters = "";
          }
        } else {
          value = values;
          values = "";
          parameter = parameters;
          parameters = "";
        }
        WritePropertyParams(buffer, name, value, parameter);
      } while(valueIndex > 0);
    }

    //Parse the results when there are mutliple events to parse
    private void ParseMultiStatus() {
      // An empty body is reported through OnError as EmptyCalendarError and no event is raised.
      if(GetResponseBody().Length == 0) {
        OnError(EmptyCalendarError, "Calendar is empty.");
        return;
      }

      CertificateTools.XmlQueryEvaluator evaluator = new CertificateTools.XmlQueryEvaluator();
      CertificateTools.XmlParser parser = new CertificateTools.XmlParser(events, new object());
      parser.SetBuildDom(true); //Fully qualified names
      parser.SetCacheContent(true);
      parser.Write(CertificateTools.StringUtil._JMG(GetResponseBody()));
      parser.ValidateXPath("/");
      // The root's text must contain "multistatus"; any other body throws
      // UnrecognizedResponseError.
      if(parser.GetNodeFullText().IndexOf("multistatus", StringComparison.Ordinal) == -1) {
        throw new CertificateTools.NativeException(UnrecognizedResponseError, "Unrecognized response.");
      }

      for(int count = parser.GetNodeDepth(), i = 0; i < count; ++i) {
        // The fields are cleared for each response element, so values never carry over from one
        // entry to the next.
        ClearAll();
        // Hrefs that start with "/" are joined onto the scheme and host of the request target.
        url = ResolveHref(base.GetUrl(), evaluator._YQf(parser, "/multistatus/[%i]/href", i));
        statusText = evaluator._YQf(parser, "/multistatus/[%i]/propstat/status", i);
        SetEtag(evaluator._YQf(parser, "/multistatus/[%i]/propstat/prop/getetag", i));
        calendarData = evaluator._YQf(parser, "/multistatus/[%i]/propstat/prop/calendar-data", i);

        // When propstat has no status, the response-level status is used.
        if(statusText.Length == 0) {
          statusText = evaluator._YQf(parser, "/multistatus/[%i]/status", i);
        }

        // Entries with calendar data raise one EventDetails per component through ParseCalendar.
        // Entries without it raise a single EventDetails with empty data.
        if(calendarData.Length > 0) {
          ParseCalendar(calendarData, 1);
        } else { 
          RaiseEventDetails(GetUrl(), GetStatusText(), GetEtagValue(), calendarData, "");
        }
        // Poll runs after each entry is handled.
        Poll();
      }
    }

    private void ParseEventComponent(CertificateTools.XmlParser parser, string path) {
      CertificateTools.XmlQueryEvaluator evaluator = new CertificateTools.XmlQueryEvaluator();
      // The recurrence and alarm data are reset for this component, while freeBusy keeps what
      // earlier components added to it.
      recurrence = new CertificateTools.ContactRecord();
      alarms = new Asn1Support.ObjectList();

      // Attendees are collected by appending below, so they must start empty.
      SetAttendees("");

      if(freeBusy == null) {
        freeBusy = new Asn1Support.ObjectList();
      }

      // The type defaults to VEVENT until the component name at the path is checked.
      SetEventType(EventTypeVEvent);

      parser.ValidateXPath(path);
      string componentName = parser.GetNodeFullText();
      if(CertificateTools.StringUtil._8pC(componentName, "VEVENT")) {
        SetEventType(EventTypeVEvent);
      } else if(CertificateTools.StringUtil._8pC(componentName, "VTODO")) {
        SetEventType(EventTypeVTodo);
      } else if(CertificateTools.StringUtil._8pC(componentName, "VJOURNAL")) {
        SetEventType(EventTypeVJournal);
      } else if(CertificateTools.StringUtil._8pC(componentName, "VFREEBUSY")) {
        SetEventType(EventTypeVFreeBusy);
      } else {
        // Any other component name leaves the fields as they were and reads nothing more.
        return;
      }

      // PRIORITY and SEQUENCE are read as text and converted with _Izc before being stored.
      SetPriority(evaluator._Izc(evaluator._cO(parser, path, "/PRIORITY")));
      SetSequence(evaluator._Izc(evaluator._cO(parser, path, "/SEQUENCE")));
      SetCategories(evaluator._cO(parser, path, "/CATEGORIES"));
      SetClassification(evaluator._cO(parser, path, "/CLASS"));
      SetCompleted(evaluator._cO(parser, path, "/COMPLETED"));
      SetCreated(evaluator._cO(parser, path, "/CREATED"));
      SetDescription(evaluator._cO(parser, path, "/DESCRIPTION"));
      SetDuration(evaluator._cO(parser, path, "/DURATION"));
      SetDue(evaluator._cO(parser, path, "/DUE"));
      SetDtEnd(evaluator._cO(parser, path, "/DTEND"));
      SetLastModified(evaluator._cO(parser, path, "/LAST-MODIFIED"));
      SetLocation(evaluator._cO(parser, path, "/LOCATION"));
      SetOrganizer(evaluator._cO(parser, path, "/ORGANIZER"));
      recurrence.SetFullName(evaluator._cO(parser, path, "/RDATE"));

      recurrence.SetPhone(evaluator._cO(parser, path, "/EXRULE"));
      recurrence.SetAddress(evaluator._cO(parser, path, "/RECURRENCE-ID"));

      recurrence.SetOrganization(evaluator._cO(parser, path, "/RRULE"));
      SetDtStart(evaluator._cO(parser, path, "/DTSTART"));
      SetStatus(evaluator._cO(parser, path, "/STATUS"));
      SetSummary(evaluator._cO(parser, path, "/SUMMARY"));
      SetDtStamp(evaluator._cO(parser, path, "/DTSTAMP"));
      SetTransparency(evaluator._cO(parser, path, "/TRANSP"));
      SetUid(evaluator._cO(parser, path, "/UID"));
      // The URL is assigned directly, bypassing the SetUrl override.
      url = evaluator._cO(parser, path, "/URL");
      SetRelatedTo(evaluator._cO(parser, path, "/RELATED-TO"));

      parser.ValidateXPath(path);
      // Children are visited by 1-based index, so VALARM, FREEBUSY, ATTENDEE and EXDATE entries
      // can repeat.
      for(int count = parser.GetNodeDepth(), a = 1; a <= count; ++a) {
        parser.ValidateXPath(path + "/[" + a + "]");

        if(parser.GetNodeFullText().Equals("VALARM")) {
          CalendarAlarm alarm = new CalendarAlarm();
          alarm.ParseFrom(parser, path + "/[" + a + "]");
          alarms.Add(alarm);
        } else if(parser.GetNodeFullText().Equals("FREEBUSY")) {
          // The FREEBUSY period comes from GetNodeName and its FBTYPE attribute gives the type;
          // each pair is stored and raised as an event.
          string range = parser.GetNodeName();
          string freeBusyType = parser.GetAttributeValueByName("FBTYPE");

          freeBusy.Add(new StringPair(freeBusyType, range));
          RaiseFreeBusy(freeBusyType, range);
        } else if(parser.GetNodeFullText().Equals("ATTENDEE") && parser.GetNodeName().Length > 0) {
          if(attendees.Length > 0) {
            attendees = attendees + ",";
          }

          // In extended mode the attributes go before the address: attributes CN and ROLE with
          // values A and B and address X give "CN=A;ROLE=B:X". Without attributes only the address
          // is appended.
          if(attendeeFormat == AttendeeFormatExtended) { //ExtendedAttribute Mode
            for(int j = 0; j < parser.GetAttributeCount(); j++) {						
              attendees = attendees + parser.GetAttributeName(j) + "=" + parser.GetAttributeValueAt(j);
              attendees = (j == parser.GetAttributeCount()-1)?attendees = attendees + ":":attendees = attendees + ";";
              }
            }
          attendees = attendees + parser.GetNodeName();
        } else if(parser.GetNodeFullText().Equals("EXDATE") && parser.GetNodeName().Length > 0) {
          string exceptionDates = recurrence.GetEmail();
          if(exceptionDates != null && exceptionDates.Length > 0) {
            exceptionDates = exceptionDates + ",";
          }
          exceptionDates = exceptionDates + parser.GetNodeName();
          recurrence.SetEmail(exceptionDates);
        }
      }
    }
    private void ParseSingleCalendar(string data) {
      ParseCalendar(data, 0);
    }

    private void ParseCalendar(string data, int mode) {
      string xml = ConvertIcsToXml(data);
      // When tracing, the converted XML is passed to OnTransfer so it can be inspected.
      if(debugTrace) {
        OnTransfer(ParseSingleEvent, 0, CertificateTools.StringUtil._sWE(xml));
      }

      CertificateTools.XmlParser parser = new CertificateTools.XmlParser(events, new object());
      parser.SetCacheContent(true);
      parser.SetBuildDom(true);
      parser.Write(xml);

      // The time zone is read from the same parsed document before the component is read.
      timeZone.Read(parser);

      CertificateTools.XmlQueryEvaluator evaluator = new CertificateTools.XmlQueryEvaluator();

      serverProductId = evaluator._QOJ(parser, "/VCALENDAR/PRODID");
      version = evaluator._QOJ(parser, "/VCALENDAR/VERSION");

      // A missing VERSION falls back to the default instead of staying empty.
      if (version.Length == 0) {
        version = ProtocolVersion;
      }

      if(mode == ParseSingleEvent) {
        SetEventType(EventTypeVEvent);
        string componentPath = "";

        // The first kind found in this order is the one parsed; later components are ignored.
        if (parser.HasXPathMatch("/VCALENDAR/VEVENT")) {
          componentPath = "/VCALENDAR/VEVENT";
        } else if (parser.HasXPathMatch("/VCALENDAR/VTODO")) {
          componentPath = "/VCALENDAR/VTODO";
        } else if (parser.HasXPathMatch("/VCALENDAR/VJOURNAL")) {
          componentPath = "/VCALENDAR/VJOURNAL";
        } else if (parser.HasXPathMatch("/VCALENDAR/VFREEBUSY")) {
          componentPath = "/VCALENDAR/VFREEBUSY";
        } else {
          return;
        }
        ParseEventComponent(parser, componentPath);
      } else if(mode == ParseMultipleEvents) {
        // The current etag is kept because UpdateEtagFromHeaders may overwrite it with an empty
        // value. If it does, the earlier one is reported instead.
        string previousEtag = GetEtagValue();
        UpdateEtagFromHeaders();
        string responseStatus = GetStatusText().Length > 0?GetStatusText():GetStatusLine();
        string eventEtag = GetEtagValue().Length > 0?GetEtagValue():previousEtag;
        string eventData = calendarData;
        // The target is fixed before the loop. Parsing may change url, and a non-empty component
        // URL is then reported in place of it.
        string resourceUrl = url.Length > 0?url:base.GetUrl();

        parser.ValidateXPath("/VCALENDAR");
        // Children of VCALENDAR other than the four component kinds, such as VTIMEZONE, are
        // skipped.
        for(int count = parser.GetNodeDepth(), x = 1; x <= count; ++x) {
          string componentPath = "/VCALENDAR/[" + x + "]";
          parser.ValidateXPath(componentPath);
          string componentName = parser.GetNodeFullText();
          if(CertificateTools.StringUtil._8pC(componentName, "VEVENT") || 
              CertificateTools.StringUtil._8pC(componentName, "VTODO") || 
              CertificateTools.StringUtil._8pC(componentName, "VJOURNAL") || 
              CertificateTools.StringUtil._8pC(componentName, "VFREEBUSY")) {
            
            if(debugTrace) {
              // With tracing on, each event reports the start text of its own component instead of
              // the whole calendar data.
              eventData = parser.GetNodeStartText();
            }
            ParseEventComponent(parser, componentPath);
            RaiseEventDetails(url.Length > 0?url:resourceUrl, responseStatus, eventEtag, eventData, GetSummary());
          }
        }
      }
    }
    //Convert iCalendar text into XML.
    private string ConvertIcsToXml(string data) {
      TextBuffer xml = new TextBuffer();
      Asn1Support.ObjectList headers = new Asn1Support.ObjectList();
      Asn1Support.TextBuffer normalized = new Asn1Support.TextBuffer();

      // Line endings are normalized to CRLF before the header parser runs: "A\nB" and "A\rB" both
      // become "A\r\nB", and existing CRLF pairs are kept.
      for (int i = 0; i < data.Length; i++) {
        if (i > 0 && data[i] == '\n' && data[i-1] != '\r') {
          normalized.AppendChar('\r');
        }

        normalized.AppendChar(data[i]);

        if (data[i] == '\r') {
          if (i == data.Length -1 || data[i+1] != '\n') {
            normalized.AppendChar('\n');
          }
        }
      }

      CertificateTools.HeaderParser.ParseInto(headers, normalized.ToText());

      for(int n = 0; n < headers.Count; n++) {
        CertificateTools.Header2 header = (CertificateTools.Header2) headers[n];
        // BEGIN and END lines become opening and closing elements named by their value, so
        // components nest the way the text does.
        if(header.IsNamed("BEGIN")) {
          xml._zaI("<" + header.GetHeaderValue() + ">\r\n");
        }else if(header.IsNamed("END")) {
          xml._zaI("</" + header.GetHeaderValue() + ">\r\n");
        } else {
          // The header name is split on ";". The first token is the element name and each
          // remaining "key=value" token becomes an attribute, so "ATTENDEE;CN=A" gives <ATTENDEE
          // CN="A">.
          Asn1Support.StringTokenizer tokenizer = new Asn1Support.StringTokenizer(header.GetHeaderName(), ";");
          string tagName = tokenizer._M3c();
          string attributes = "";

          while(tokenizer._s2c()) {
            string attribute = tokenizer._M3c();
            string[] parts = CertificateTools.StringUtil._Eee(attribute, "=", false, false);

            // A token that splits into two parts gets a quoted, escaped value. A token with "="
            // that splits into one part gets an empty value, and any other token is left as it is.
            if(parts.Length == 2) {
              attribute = parts[0] + "=\"" + EscapeXml(parts[1].Replace("\r\n ", "")) + "\"";
            }else if(parts.Length == 1 && attribute.Contains("=")) {
              attribute = parts[0] + "=\"\"";
            }
            attributes = attributes + " " + attribute;
          }

          xml._zaI("<" + tagName + attributes + ">");
          // "\r\n " sequences are removed from values, which undoes iCalendar line folding, and
          // the value is escaped for XML.
          xml._zaI(EscapeXml(header.GetHeaderValue().Replace("\r\n ", "")));
          xml._zaI("</" + tagName + ">\r\n");
        }
      }

      return xml._qsj();
    }

    private void UpdateEtagFromHeaders() {
      // The ETag is looked up in requestHeaders. A missing header clears the stored etag rather
      // than keeping an old one.
      CertificateTools.Header2 header = HeaderParser.FindHeader(requestHeaders, "ETag");
      if(header == null) {
        SetEtag("");
        return;
      }
      SetEtag(header.GetHeaderValue());
    }

    private void SaveCalendarSnapshot(string data) {
      // An empty or null text clears the snapshot instead of saving it.
      if(data == null || data.Length == 0) {
        ClearCalendarSnapshot();
        return;
      }
      rawCalendar = data;

      // The lists are copied item by item, so later changes to the live lists show up as
      // differences in IsSnapshotCurrent.
      savedAlarms = new Asn1Support.ObjectList();
      savedFreeBusy = new Asn1Support.ObjectList();
      savedCustomProperties = new Asn1Support.ObjectList();

      for(int i = 0; alarms != null && i < alarms.Count; i++) {
        savedAlarms.Add(CalendarAlarm.CopyOf(alarms[i]));
      }

      for(int j = 0; freeBusy != null && j < freeBusy.Count; j++) {
        savedFreeBusy.Add(StringPair.FromObject(freeBusy[j]));
      }

      for(int k = 0; customProperties != null && k < customProperties.Count; k++) {
        savedCustomProperties.Add(StringTriplet.CopyOf(customProperties[k]));
      }

      savedTimeZone = CertificateTools.TimeZoneComponent.FromObject(timeZone);
      savedRecurrence = CertificateTools.ContactRecord.FromObject(recurrence);
    }

    private void ClearCalendarSnapshot() {
      // The saved lists are set to null; IsSnapshotCurrent treats null as empty.
      rawCalendar = "";
      savedAlarms = null;
      savedFreeBusy = null;
      savedCustomProperties = null;
      savedTimeZone = null;
      savedRecurrence = null;
    }

    private bool IsSnapshotCurrent() {
      // Every comparison that fails clears the snapshot, so a single mismatch forces a rebuild
      // until text is saved again.
      if(rawCalendar != null && rawCalendar.Length > 0) {
        Asn1Support.ObjectList current = alarms,
              saved = savedAlarms;

        if(current == null) {
          current = new Asn1Support.ObjectList();
        }
        if(saved == null) {
          saved = new Asn1Support.ObjectList();
        }
        // Alarms, free/busy entries and custom properties are compared by count and then item by
        // item in order, so reordering counts as a change.
        if(current.Count != saved.Count) {
          ClearCalendarSnapshot();
          return false;
        }
        for(int i = 0; i < current.Count; i++) {
          if(!CalendarAlarm.AreEqual(current[i], saved[i])) {
            ClearCalendarSnapshot();
            return false;
          }
        }

        current = freeBusy;
        saved = savedFreeBusy;
        if(current == null) {
          current = new Asn1Support.ObjectList();
        }
        if(saved == null) {
          saved = new Asn1Support.ObjectList();
        }
 
        if(current.Count != saved.Count) {
          ClearCalendarSnapshot();
          return false;
        }
        for(int j = 0; j < current.Count; j++) {
          if(!StringPair.AreEqual(current[j], saved[j])) {
            ClearCalendarSnapshot();
            return false;
          }
        }

        current = customProperties;
        saved = savedCustomProperties;
        if(current == null) {
          current = new Asn1Support.ObjectList();
        }
        if(saved == null) {
          saved = new Asn1Support.ObjectList();
        }
        if(current.Count != saved.Count) {
          ClearCalendarSnapshot();
          return false;
        }
        for(int k = 0; k < current.Count; k++) {
          if(!StringTriplet.AreEqual(current[k], saved[k])) {
            ClearCalendarSnapshot();
            return false;
          }
        }

        // The time zone and the recurrence record are compared last, through their own AreEqual
        // methods.
        if(!CertificateTools.TimeZoneComponent.AreEqual(timeZone, savedTimeZone)) {
          ClearCalendarSnapshot();
          return false;
        }

        if(!CertificateTools.ContactRecord.AreEqual(recurrence, savedRecurrence)) {
          ClearCalendarSnapshot();
          return false;
        }

        return true;
      }
      ClearCalendarSnapshot();
      return false;
    }
    //If the value begins with /, add the relative path to the root
    private string ResolveHref(string baseUrl, string href) {
      // Only hrefs that start with "/" are joined onto the base; anything else is returned
      // unchanged.
      if(!href.StartsWith("/", StringComparison.Ordinal)) {
        return href;
      }
      return CombineUrl(baseUrl, href);
    }
    //Add a relative path to the root URL.
    private string CombineUrl(string baseUrl, string path) {
      int schemeIndex = baseUrl.IndexOf("://", StringComparison.Ordinal);
      int index = baseUrl.IndexOf("/", schemeIndex < 0 ? 0 : schemeIndex + 3, StringComparison.Ordinal);
      if (index < 0 && schemeIndex >= 0 && baseUrl.Length > schemeIndex + 3) {
        index = baseUrl.Length;
      }

      if (index < 0) {
        throw new NativeException(202, "Invalid URL: " + baseUrl);
      }

      string root = CertificateTools.StringUtil._kUA(baseUrl, 0, index);

      // After _vqe, a missing leading slash is added so that the root and the path never run
      // together.
      path = CertificateTools.StringUtil._vqe(path);
      if (!path.StartsWith("/", StringComparison.Ordinal)) {
        path = "/" + path;
      }

      return root + path;
    }
    //replace unsafe characters
    private string EscapeXml(string value) {
      // Replaces the five XML special characters with entities, so "a<b & c" becomes "a&lt;b &amp;
      // c".
      Asn1Support.TextBuffer escaped = new Asn1Support.TextBuffer();

      for (int i = 0; i < value.Length; i++) {
        char c = value[i];
        switch (c) {
          case '<':
            escaped.AppendString("&lt;");
            break;
          case '>':
            escaped.AppendString("&gt;");
            break;
          case '\'':
            escaped.AppendString("&apos;");
            break;
          case '\"':
            escaped.AppendString("&quot;");
            break;
          case '&':
            escaped.AppendString("&amp;");
            break;
          default:
            escaped.AppendChar(c);
            break;
        }
      }

      return escaped.ToText();
    }

    internal static void WriteOpenTag(CertificateTools.TextBuffer buffer, string prefix, string tagName) {
      WriteOpenTagWithAttrs(buffer, prefix, tagName, "");
    }
    internal static void WriteOpenTagWithAttrs(CertificateTools.TextBuffer buffer, string prefix, string tagName, string attributes) {
      // A space is added before the attributes only when they do not already start with one.
      buffer._zaI("<" + prefix + tagName);
      if(attributes.Length > 0) {
        if(attributes[0] != ' ') {
          buffer._Vgb(' ');
        }
        buffer._zaI(attributes);
      }
      buffer._zaI(">\r\n");
    }
    internal static void WriteCloseTag(CertificateTools.TextBuffer buffer, string prefix, string tagName) {
      buffer._zaI("</" + prefix + tagName + ">\r\n");
    }
    internal static void WriteIntElement(CertificateTools.TextBuffer buffer, string prefix, string tagName, int value) {
      WriteIntElementAttrs(buffer, prefix, tagName, value, "");
    }
    internal static void WriteIntElementAttrs(CertificateTools.TextBuffer buffer, string prefix, string tagName, int value, string attributes) {
      WriteElementFull(buffer, prefix, tagName, value.ToString() ?? "", attributes);
    }
    internal static void WriteElement(CertificateTools.TextBuffer buffer, string prefix, string tagName, string value) {
      WriteElementFull(buffer, prefix, tagName, value, "");
    }
    internal static void WriteElementFull(CertificateTools.TextBuffer buffer, string prefix, string tagName, string value, string attributes) {
      // The element is written self-closing when it has no value, and as open tag, value and close
      // tag otherwise; the value is written as given, without escaping.
      buffer._zaI("<" + prefix + tagName);

      if(attributes.Length > 0) {
        if(attributes[0] != ' ') {
          buffer._Vgb(' ');
        }
        buffer._zaI(attributes);
      }

      //empty tag
      if(value == null || value.Length == 0) {
        buffer._zaI("/>\r\n");
        return;
      }
      buffer._zaI(">" + value + "</" + prefix + tagName + ">\r\n");
    }
    internal static void WriteIntProperty(CertificateTools.TextBuffer buffer, string name, int value) {
      WriteIntPropertyParams(buffer, name, value, "");
    }
    internal static void WriteProperty(CertificateTools.TextBuffer buffer, string name, string value) {
      WritePropertyParams(buffer, name, value, "");
    }
    internal static void WriteIntPropertyParams(CertificateTools.TextBuffer buffer, string name, int value, string parameters) {
      // An int's ToString is never empty, so integer properties are always written.
      WritePropertyParams(buffer, name, value.ToString() ?? "", parameters);
    }
    internal static void WritePropertyParams(CertificateTools.TextBuffer buffer, string name, string value, string parameters) {
      // A null or empty value writes nothing, which is how unset iCalendar properties are left
      // out. Parameters follow the name after ";".
      if(value != null && value.Length > 0) {
        buffer._zaI(name);
        if(parameters.Length > 0) {
  	      buffer._zaI(";" + parameters);
        }
        buffer._zaI(":" + value + _rxG);
      }
    }

    protected internal override string HandleProperty(CertificateTools.PropertyRequest request) {
    	// Handles named settings and actions by string. In each branch, when _5We is true the
    	// current value is returned; otherwise the value from the request is stored and an empty
    	// string returned. Unknown names go to the base class.
    	if(request._iZd("FullRequest")) {
        // FullRequest joins the sent bytes with the text from HttpRequestInfo._abG.
        return StringUtil._JMG(sentBytes) + StringUtil._JMG(HttpRequestInfo._abG());
      } else if(request._iZd("FullResponse")) {
        // FullResponse joins the status line, the received headers and the body, separated by
        // _rxG.
        return GetStatusLine() + _rxG + GetTransferredHeaders() + _rxG + StringUtil._JMG(GetResponseBody());

      } else if(request._iZd("Version")) {
        if(request._5We()) {
          return version;
        }
        version = request._ZKc();
        return "";
      }else if(request._iZd("ServerVersion")) {
        if(request._5We()) {
          return serverVersion;
        }
        serverVersion = request._ZKc();
        return "";
      }else if(request._iZd("ProductId")) {
        if(request._5We()) {
          return productId;
        }
        productId = request._ZKc();
        return "";
      }else if(request._iZd("ServerProductId")) {
        if(request._5We()) {
          return serverProductId;
        }
        serverProductId = request._ZKc();
        return "";
      }else if(request._iZd("DebugTrace")) {
        if(request._5We()) {
          // Boolean settings are reported as "True" or "False".
          if(!debugTrace) {
            return "False";
          }
          return "True";
        }
        debugTrace = request._lqH();
        return "";
      }else if(request._iZd("AuthScheme")) {
        if(request._5We()) {
          return GetAuthScheme().ToString() ?? "";
        }
        SetAuthScheme(request._oSg());
        return "";

      }else if(request._iZd("ExpandRecurringEvents")) {
        if(request._5We()) {
          if(!expandRecurringEvents) {
            return "False";
          }
          return "True";
        }
        expandRecurringEvents = request._lqH();
        return "";
      }else if(request._iZd("StartCalendar")) {
        // The three builder settings are used in order: StartCalendar resets the builder and
        // writes the header, each BuildEvent appends a component from the current fields, and
        // EndCalendar appends the footer and returns the text. Changing the fields between
        // BuildEvent calls puts several components into one calendar.
        if(request._5We()) {
          calendarBuilder._lk();
          WriteCalendarHeader(calendarBuilder, false);
        }
        return "";
      }else if(request._iZd("BuildEvent")) {
        if(request._5We()) {
          WriteEventComponent(calendarBuilder);
        }
        return "";
      }else if(request._iZd("EndCalendar")) {
        if(request._5We()) {
          WriteCalendarFooter(calendarBuilder);

          return calendarBuilder._qsj();
        }
        return "";
      } else if(request._iZd("RecurrenceExceptionDatesAttrs")) {
        if(request._5We()) {
          return recurrence.GetNote();
        }
        recurrence.SetNote(request._ZKc());
        return "";
      } else if(request._iZd("ListCalendars")) {
        // ListCalendars runs the full three-step discovery here; ListCalendarsResultCount and the
        // indexed entries below read its results.
        string resourceUrl = request._wic();
        ListCalendars(resourceUrl);
        return "";
      } else if(request._iZd("ListCalendarsResultCount") && request._5We()) {
        return calendars.Count.ToString() ?? "";
      } else if(request._iZd("ListCalendarsResultURL") && request._5We()) {
        int index = request._73g();

        // Indexes outside the list filled by ListCalendars throw error 202.
        if (index < 0 || index >= calendars.Count) {
          throw new NativeException(202, "Invalid index");
        }

        return ((CertificateTools.CalendarProperties) calendars[index]).GetHref();
      } else if(request._iZd("ListCalendarsResultDisplayName") && request._5We()) {
        int index = request._73g();

        if (index < 0 || index >= calendars.Count) {
          throw new NativeException(202, "Invalid index");
        }

        return ((CertificateTools.CalendarProperties) calendars[index]).GetDisplayName();
      } else if(request._iZd("StatusLine") && request._5We()) {
        return GetStatusLine();
      } else if(request._iZd("Depth")) {
        if(request._5We()) {
          return GetDepth().ToString() ?? "";
        }
        SetDepth(request._oSg());
        return "";
      } else if(request._iZd("Created")) {
        if(request._5We()) {
          return GetCreated() ?? "";
        }
        // Setting Created goes through SetCreated, so it also invalidates the snapshot.
        SetCreated(request._wic());
        return "";
      } else if(request._iZd("AttendeeFormat")) {
        if(request._5We()) {
          return attendeeFormat.ToString() ?? "";
        }
        // The value is stored without a range check; any value other than AttendeeFormatExtended
        // collects attendees in normal mode.
        attendeeFormat = request._oSg();
        return "";
      }

      return base.HandleProperty(request);
    }
}
}
#pragma warning restore 1591
