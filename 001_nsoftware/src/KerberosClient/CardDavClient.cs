/*
 * Keeps one contact's vCard fields in memory and moves them to and from a CardDAV server over
 * HTTP, with addressbook discovery, querying and creation built on the base HTTP/WebDAV component.
 * Incoming vCard text is turned into XML by VcardToXml, read back into the fields by
 * ReadVcardFields, and remembered verbatim in cachedVcard so UploadContact can resend it
 * unchanged. The field setters and most configuration writes empty that cache, and BuildVcard then
 * regenerates the text from the fields. REPORT and MKCOL bodies are written as XML using prefixes
 * resolved from the shared Namespaces list. Results reach the caller through the IHttpEvents sink
 * given to the constructor, mainly as one ContactDetails event per contact.
 */
namespace KerberosClient {
using System;
using IPWorks.KeyChecks;
using System.Text;

/// <summary>
/// Holds a single contact at a time; query results overwrite these fields item by item, so after
/// QueryAddressbook they describe the last item reported.
/// </summary>
internal class CardDavClient : ComponentBase
{

  /// <summary>
  /// Serves as the default vCard VERSION, both after ResetContact and when a parsed card carries no
  /// VERSION line.
  /// </summary>
  public const string ComponentVersion = "4.0";
  /// <summary>
  /// Thrown by ParseQueryResponse when the root element name does not contain "multistatus".
  /// </summary>
  public const int ErrorUnrecognizedResponse = 700;
  /// <summary>
  /// Reported through RaiseError rather than thrown, when a query response body has no bytes.
  /// </summary>
  public const int ErrorAddressbookEmpty = 701;
  /// <summary>
  /// Thrown by ExportVcard when the cached text lacks the BEGIN:VCARD marker.
  /// </summary>
  public const int ErrorInvalidVcard = 704;

  /// <summary>
  /// Written as PRODID for cards built from scratch; ResetContact restores it and ReadVcardFields
  /// replaces it with the PRODID read from a parsed card.
  /// </summary>
  private const string DefaultProductId = "/n software IPWorks CardDAV Component - www.nsoftware.com";

  // Carddav namespace prefixes
  private const string DavPrefix = (string)"D"; // DAV
  /// <summary>
  /// Prefixes are stored without a colon; GetDavPrefix and GetCardDavPrefix compare against them,
  /// while EnsureNamespaces gives them to matching entries that have an empty prefix.
  /// </summary>
  private const string CardDavPrefix = (string)"C"; // CardDAV
  /// <summary>
  /// Assigned by EnsureNamespaces to the calendar server namespace entry when it has no prefix;
  /// Initialize also registers it.
  /// </summary>
  private const string CalendarServerPrefix = (string)"CS"; // CardDAV server extensions

  // XML namespaces
  private const string CardDavNamespace = (string)"urn:ietf:params:xml:ns:carddav";
  /// <summary>
  /// Namespace of the getctag property that DiscoverAddressbooks requests by default.
  /// </summary>
  private const string CalendarServerNamespace = (string)"http://calendarserver.org/ns/";

  /// <summary>
  /// Toggled through the DebugTrace setting; when true, ProcessVcard sends the intermediate XML out
  /// through OnTransfer.
  /// </summary>
  internal bool debugTrace;
  /// <summary>
  /// Stays null when the constructor's events object is not an IHttpEvents, and then every event
  /// forwarder in this class fires nothing.
  /// </summary>
  IHttpEvents eventSink;

  /// <summary>
  /// Set by DiscoverAddressbooks to an absolute URL, or written directly through the
  /// AddressbookHomeSet setting.
  /// </summary>
  private string addressbookHomeSet;
  /// <summary>
  /// This and serverVersion come from the PRODID and VERSION of the last parsed card and are
  /// emptied by ResetResponse.
  /// </summary>
  private string serverProductId;
  private string serverVersion;
  private string language;
  /// <summary>
  /// Per-item status text from a query response, passed along in ContactDetails events.
  /// </summary>
  private string itemStatus;
  /// <summary>
  /// This and impps, members and related hold one raw property per line joined by '\n'; BuildVcard
  /// splits them back into one property per line.
  /// </summary>
  private string addressLabels;
  private string agent;
  /// <summary>
  /// Anniversary, birthday and photo keep value and parameters together so they survive a round
  /// trip; null means the property is left out of a built card.
  /// </summary>
  private VcardProperty anniversary = null;
  private VcardProperty birthday = null;
  private string categories;
  private string classification;
  /// <summary>
  /// Raw vCard text of the current item as received, or as last built by ExportVcard; ProcessVcard
  /// caches this field rather than its argument, so callers set it first.
  /// </summary>
  private string vcardData;
  private string etag;
  private string fullName;
  private string gender;
  private string geoLocation;
  private string impps;
  private string kind;
  private string logo;
  private string mailer;
  private string members;
  private string nameParts;
  private string nickname;
  private string note;
  private string organization;
  private string productId;
  private string publicKey;
  private string related;
  private string revisionTime;
  private string role;
  private string sortString;
  private string sound;
  private string timezone;
  private string title;
  private string uid;
  private string contactUrl;
  private string vcardVersion;
  /// <summary>
  /// Value of the XML vCard property, read from a card or written through the XML setting.
  /// </summary>
  private string xmlData;
  /// <summary>
  /// Shapes the REPORT body in BuildQueryRequest: its enabled flag, section name, raw text and
  /// section label each add parts to the query.
  /// </summary>
  private KeyValueSettings queryFilter = new KeyValueSettings();
  /// <summary>
  /// AddressbookInfo entries built by DiscoverAddressbooks; UpdateAddressbookProperties looks
  /// entries up here by index.
  /// </summary>
  private ObjectList addressbooks = new ObjectList();
  /// <summary>
  /// Lists of VcardProperty; ResetContact swaps in new lists, so a reference a caller obtained
  /// earlier stops tracking the client's state.
  /// </summary>
  private ObjectList addresses = new ObjectList();
  private ObjectList emails = new ObjectList();
  private ObjectList languages = new ObjectList();
  private ObjectList phones = new ObjectList();
  private VcardProperty photo;

  // local cache of the current addressbook item
  private string cachedVcard = "";
  /// <summary>
  /// X- properties read from a card plus any added by AddExtraProperty; BuildVcard writes them
  /// after every other body property.
  /// </summary>
  private ObjectList extraProperties = new ObjectList();
  /// <summary>
  /// Clone snapshot of extraProperties taken whenever cachedVcard is stored; IsCacheValid compares
  /// the live list with it.
  /// </summary>
  private ObjectList cachedExtraProperties = new ObjectList();

  /// <summary>
  /// A MailException from Initialize is caught and dropped, so construction always completes with
  /// whatever state Initialize had reached.
  /// </summary>
  public CardDavClient(Object events, Object owner) : base(events, owner)
  {
    if (events is IHttpEvents) {
      eventSink = (IHttpEvents)events;
    }
    try {
      Initialize();
    }
    catch (MailException ex) {
    }
  }

  /// <summary>
  /// Fired by ProcessVcard for each parsed card, or directly by ParseQueryResponse for query items
  /// that carry no address data.
  /// </summary>
  public void RaiseContactDetails(string url, string status, string itemEtag, string data) {
    if (eventSink != null)
      eventSink.FireContactDetails(url, status, itemEtag, data);
  }

  public override void OnError(int code, string description) {
    if (eventSink != null)
      eventSink.FireError(code, description);
  }

  /// <summary>
  /// Percent done is computed by the TransferStats entry indexed by direction; the base handler
  /// runs after the sink has been told.
  /// </summary>
  public override void OnTransfer(int direction, long bytesTransferred, byte[] text)
  {

    if (eventSink != null)
      eventSink.FireTransfer(direction, bytesTransferred, TransferStats[direction].GetPercentDone(bytesTransferred), text);

    base.OnTransfer(direction, bytesTransferred, text);
  }

  public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra) {
    if (eventSink != null)
      eventSink.FireConnectionStatus(connectionEvent, statusCode, description);
  }

  public override void OnConnected(int statusCode, string description) {
    if (eventSink != null)
      eventSink.FireConnected(statusCode, description);
  }

  /// <summary>
  /// Header and cookie events reach the sink only while parentClient is null.
  /// </summary>
  public override void OnHeader(string field, string value) {
    if (eventSink != null)
      if (parentClient == null) {
        eventSink.FireHeader(field, value);
      }
  }

  public override void OnRedirect(string location, bool[] accept) {
    if (eventSink != null)
      eventSink.FireRedirect(location, accept);
  }

  public override void OnStatus(string httpVersion, int statusCode, string description) {
    if (eventSink != null)
      eventSink.FireStatus(httpVersion, statusCode, description);
  }

  public override void OnStartTransfer(int direction) {
    if (eventSink != null)
      eventSink.FireStartTransfer(direction);
  }

  public override void OnEndTransfer(int direction) {
    if (eventSink != null)
      eventSink.FireEndTransfer(direction);
  }

  public override void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
     
    if (eventSink != null)
      if (parentClient == null) {
        eventSink.FireSetCookie(name, value, expires, domain, path, secure);
      }
  }

  /// <summary>
  /// The base handler runs first, before the sink learns of the disconnect.
  /// </summary>
  public override void OnDisconnected(int statusCode, string description) {
    base.OnDisconnected(statusCode, description);


    if (eventSink != null) {
      eventSink.FireDisconnected(statusCode, description);
    }
  }

  public override void OnLog(int logLevel, string message, string logType) {
    if (eventSink != null)
      eventSink.FireLog(logLevel, message, logType);
  }

  /// <summary>
  /// Returns the live object, so changes made through it take effect on the next QueryAddressbook.
  /// </summary>
  public KeyValueSettings GetQueryFilter() {
    return queryFilter;
  }

  public void SetQueryFilter(KeyValueSettings value) {
    queryFilter = value;
  }

  /// <summary>
  /// Hands out the live list; edits made through it bypass the setters, which is why IsCacheValid
  /// compares this list against a snapshot.
  /// </summary>
  public ObjectList GetExtraProperties() {
    return extraProperties;
  }

  public ObjectList GetAddressbooks() {
    return addressbooks;
  }

  public VcardProperty GetAnniversary() {
    return anniversary;
  }

  /// <summary>
  /// Like every contact field setter, empties cachedVcard so the next upload or export rebuilds the
  /// text from the fields.
  /// </summary>
  public void SetAnniversary(VcardProperty value) {
    cachedVcard = "";
    anniversary = value;
  }

  public VcardProperty GetBirthday() {
    return birthday;
  }

  public void SetBirthday(VcardProperty value) {
    cachedVcard = "";
    birthday = value;
  }

  public string GetEtag() {
     
    return etag;
  }

  /// <summary>
  /// Leaves the cache alone, since the ETag is not part of the vCard text.
  /// </summary>
  public void SetEtag(string value) {
     
    etag = value;
  }

  public string GetFullName() {
     
    return fullName;
  }

  public void SetFullName(string value) {
    cachedVcard = "";
    fullName = value;
  }

  public string GetGender() {
     
    return gender;
  }

  public void SetGender(string value) {
    cachedVcard = "";
    gender = value;
  }

  public string GetKind() {
     
    return kind;
  }

  public void SetKind(string value) {
    cachedVcard = "";
    kind = value;
  }

  public string GetNameParts() {
     
    return nameParts;
  }

  public void SetNameParts(string value) {
    cachedVcard = "";
    nameParts = value;
  }

  public string GetNickname() {
     
    return nickname;
  }

  public void SetNickname(string value) {
    cachedVcard = "";
    nickname = value;
  }

  public string GetNote() {
     
    return note;
  }

  public void SetNote(string value) {
    cachedVcard = "";
    note = value;
  }

  public string GetOrganization() {
     
    return organization;
  }

  public void SetOrganization(string value) {
    cachedVcard = "";
    organization = value;
  }


  public string GetRole() {
     
    return role;
  }

  public void SetRole(string value) {
    cachedVcard = "";
    role = value;
  }

  public string GetTitle() {
     
    return title;
  }

  public void SetTitle(string value) {
    cachedVcard = "";
    title = value;
  }

  public string GetUid() {
     
    return uid;
  }

  public void SetUid(string value) {
    cachedVcard = "";
    uid = value;
  }

  public string GetVcardVersion() {
     
    return vcardVersion;
  }

  public void SetVcardVersion(string value) {
    cachedVcard = "";
    vcardVersion = value;
  }

  public ObjectList GetAddresses() {
     
    return addresses;
  }

  /// <summary>
  /// Replaces the list object itself; ReadVcardFields instead appends to whatever list GetAddresses
  /// returns.
  /// </summary>
  public void SetAddresses(ObjectList value) {
    cachedVcard = "";
    addresses = value;
  }

  /// <summary>
  /// No setter exists; callers and ReadVcardFields add to the returned list directly.
  /// </summary>
  public ObjectList GetEmails() {
     
    return emails;
  }

  public ObjectList GetLanguages() {
     
    return languages;
  }

  public ObjectList GetPhones() {
     
    return phones;
  }

  public VcardProperty GetPhoto() {
    return photo;
  }

  public void SetPhoto(VcardProperty value) {
    cachedVcard = "";
    photo = value;
  }

  /// <summary>
  /// Appends with no duplicate check, so adding the same name twice writes it twice; the null check
  /// recreates the list before adding.
  /// </summary>
  public void AddExtraProperty(string name, string value) {
    cachedVcard = "";
    if (extraProperties == null) {
      extraProperties = new ObjectList();
    }
    extraProperties.Add(new VcardProperty(name, value));
  }

  public void AddCustomHeader(string name, string value) {
    AddHeader(name, value);
  }

  /// <summary>
  /// Sends an extended MKCOL whose body marks the new collection as an addressbook; ResetResponse
  /// first clears etag, status and URL left over from earlier calls.
  /// </summary>
  public void CreateAddressbook(string url, string displayName, string description) {
    ResetResponse();
    SendRequest(url, "MKCOL", BuildMkcolRequest(displayName, description));
  }

  /// <summary>
  /// Uploads the current contact as text/vcard, with the extra headers, to the given URL.
  /// </summary>
  public void UploadContact(string url) {
    ResetResponse();
    ResetRequest();
    SetContentType("text/vcard");
    SetOtherHeaders(GetExtraHeaders().GetText());
    // A valid cache means the fields still match the card as parsed, so the original text is
    // resent unchanged instead of a rebuilt one.
    if (IsCacheValid()) {
      SetPostData(TextUtil.StringToBytes(cachedVcard));
    }
    else {
      SetPostData(TextUtil.StringToBytes(BuildVcard()));
    }
    base.SetUrl(url);
    base.ExecuteMethod(5);
    // The stored item's ETag is taken from the response headers, or set to empty when the server
    // sent none.
    UpdateEtag();
  }

  public void DeleteItem(string url) {
    DeleteResource(url);
  }

  /// <summary>
  /// After the delete, etag reflects the ETag header of the delete response, or is empty when the
  /// server sent none.
  /// </summary>
  public void DeleteAndUpdateEtag(string url) {
    DeleteResource(url);
    UpdateEtag();
  }

  /// <summary>
  /// Returns the cached card when it is still valid, otherwise builds a fresh one from the fields.
  /// </summary>
  public string ExportVcard() {

    if (IsCacheValid()) {
      string marker = "BEGIN:VCARD";
      // Guards against cached text that is not a vCard, such as data passed to ParseVcard without
      // the marker.
      if (cachedVcard.IndexOf(marker, StringComparison.Ordinal) == -1) {
        throw new MailException(ErrorInvalidVcard, "Unable to export this item. Missing BEGIN:VCARD.");
      }
      // Re-snapshots the extra properties; the cached text itself stays as it was.
      CacheVcard(cachedVcard);
      return cachedVcard;
    }
    // Built text is stored in vcardData but not cached, so a later upload builds it again.
    vcardData = BuildVcard();
    return vcardData;
  }

  /// <summary>
  /// Sends OPTIONS to the URL; ResetContact wipes the current contact as a side effect.
  /// </summary>
  public void CheckOptions(string url) {
    ResetContact();
    ResetRequest();
    base.SetUrl(url);
    SetHttpMethod("OPTIONS");
    SetOtherHeaders(GetExtraHeaders().GetText());
    try {
      Execute(1);
    }
    finally {
      // The method override is cleared even when Execute throws, so later requests are not sent as
      // OPTIONS.
      SetHttpMethod("");
    }
  }

  public void QueryAddressbook(string url) {
    ResetContact();
    int depth = GetDepth();
    try {
      // Depth is raised to 2 for the REPORT only and restored in finally, before the response is
      // parsed.
      SetDepth(2);
      SendRequest(url, "REPORT", BuildQueryRequest());
    }
    finally {
      SetDepth(depth);
    }
    // Parsing fires a ContactDetails event per returned item and leaves the last item in the
    // fields.
    ParseQueryResponse(url);
  }

  /// <summary>
  /// Downloads the resource and parses its body as a single vCard, firing one ContactDetails event.
  /// </summary>
  public void GetContact(string url) {
    ResetContact();
    GetResource(url);
    vcardData = TextUtil.BytesToString(GetResponseBody());
    ProcessVcard(vcardData);
  }

  /// <summary>
  /// Works without any network call; the ContactDetails event it fires carries the URL and etag
  /// that ResetContact has just emptied.
  /// </summary>
  public void ParseVcard(string data) {
    ResetContact();
    vcardData = data;
    ProcessVcard(data);
  }

  /// <summary>
  /// Discovers addressbooks in three requests: current-user-principal at url, addressbook-home-set
  /// at the principal, then the caller's property list (or five defaults) at the home set with
  /// depth 2. The caller's property list and depth are swapped out during the work and restored in
  /// finally, even on failure.
  /// </summary>
  public void DiscoverAddressbooks(string url) {
    ObjectList savedProperties = new ObjectList();
    ObjectList properties = GetPropertyList();

    XmlValueReader reader = new XmlValueReader();
    HtmlParser parser = new HtmlParser(eventSink, new Object());

    parser.SetBuildDom(true);

    int savedDepth = GetDepth();

    // Copies the caller's requested properties so the shared list can be reused for the discovery
    // requests.
    for (int i = 0; i < properties.Count; i++) {
      savedProperties.Add( properties[i]);
    }

    try {
      properties.Clear();
      properties.Add(new PropertyRequest("current-user-principal"));

      FindProperties(url);
      parser.Parse(TextUtil.BytesToString(GetResponseBody()));

      // The principal href may be relative; it is resolved only when the next request is built.
      string principal = reader.ReadValue(parser, "/multistatus/response/propstat/prop/current-user-principal/href");

      properties.Clear();

      PropertyRequest property;

      property = new PropertyRequest(CardDavNamespace, "addressbook-home-set");
      properties.Add(property);

      // An href containing "://" is used as is, otherwise it keeps the scheme and host of url and
      // takes the href as its path.
      FindProperties(principal.IndexOf("://", StringComparison.Ordinal) >= 0 ? principal : CombineUrl(url, principal));
      parser.Reset();

      parser.SetBuildDom(true);
      parser.Parse(TextUtil.BytesToString(GetResponseBody()));

      string homeSet = reader.ReadValue(parser, "/multistatus/response/propstat/prop/addressbook-home-set/href");
      // Stored as an absolute URL so it can be requested directly and read back through the
      // AddressbookHomeSet setting.
      addressbookHomeSet = homeSet.IndexOf("://", StringComparison.Ordinal) >= 0 ? homeSet : CombineUrl(url, homeSet);

      properties.Clear();
      int count;

      for (int i = 0; i < savedProperties.Count; i++) {
        properties.Add( savedProperties[i]);
      }
      SetDepth(2);
      // With no caller-chosen properties, it asks for resourcetype, displayname, getctag,
      // addressbook-description and max-resource-size.
      if (properties.Count == 0)
      {
        property = new PropertyRequest("", "resourcetype");
        properties.Add(property);

        property = new PropertyRequest("", "displayname");
        properties.Add(property);

        property = new PropertyRequest(CalendarServerNamespace, "getctag");
        properties.Add(property);

        property = new PropertyRequest(CardDavNamespace, "addressbook-description");
        properties.Add(property);

        property = new PropertyRequest(CardDavNamespace, "max-resource-size");
        properties.Add(property);
      }
      FindProperties(addressbookHomeSet);
      parser.Reset();

      parser.SetBuildDom(true);
      parser.Parse(TextUtil.BytesToString(GetResponseBody()));

      addressbooks.Clear();

      // Throws error 202 before addressbooks is refilled when the home set response has no
      // multistatus root; addressbooks has already been emptied by then.
      if (!parser.HasPath("/multistatus")) {
        throw new MailException(202, "Invalid response received");
      }
      parser.SetPath("/multistatus");
      count = parser.GetChildCount();

      // Response elements are addressed with 1-based indexes; children whose resourcetype lacks an
      // addressbook element are skipped.
      for (int i = 1; i <= count; i++) {
        if (parser.HasPath("/multistatus/response[" + i.ToString() + "]/propstat/prop/resourcetype/addressbook")) {
          AddressbookInfo info = new AddressbookInfo();
          // A leading-slash href is combined with url's scheme and host; other hrefs are stored as
          // given.
          info.SetProperty("href", ResolveHref(url, reader.ReadValue(parser, "/multistatus/response[" + i.ToString() + "]/href")));
          parser.SetPath("/multistatus/response[" + i.ToString() + "]/propstat/prop");

          ObjectList children = parser.GetChildren();

          for (int j = 0; j < children.Count; j++) {
            XmlErrorElement child = (XmlErrorElement)children[j];
            // Only leaf elements become properties, so nested values such as resourcetype itself
            // are not copied as text.
            if (child.GetChildCount() <= 0) {
              info.SetProperty(child.GetName(), child.GetText());
            }
          }
          addressbooks.Add(info);
        }
      }
    }
    finally {
      // Restores the caller's properties and depth whether discovery succeeded or threw.
      properties.Clear();
      for (int i = 0; i < savedProperties.Count; i++) {
        properties.Add( savedProperties[i]);
      }
      SetDepth(savedDepth);
    }
  }

  /// <summary>
  /// Posts the given text as is, without touching the contact fields or the cache.
  /// </summary>
  public void SendContact(string url, string data) {
    PostData(url, data);
  }

  /// <summary>
  /// Sets redirects on, a 60 second timeout, no transfer limit, an empty contact and an empty
  /// filter, and registers the three namespace prefixes.
  /// </summary>
  public override void Initialize()
  {
    base.Initialize();
    SetFollowRedirects(true);
    base.SetTimeout(60);
    addressbooks = new ObjectList();

    ResetContact();
    queryFilter = new KeyValueSettings();

    // Prefixes are registered here so the XML bodies can declare them; EnsureNamespaces fills in
    // any that go missing later.
    AddNamespace("D", DavNamespace);
    AddNamespace("C", CardDavNamespace);
    AddNamespace(CalendarServerPrefix, CalendarServerNamespace);
    language = "";
    SetTransferLimit(0L);
  }

  /// <summary>
  /// Pushes the display name and description of addressbooks[index] to url; empty values are left
  /// out of the update, so they cannot be used to clear a property.
  /// </summary>
  public void UpdateAddressbookProperties(string url, int index) {
    ResetResponse();
    // Throws error 202 for an index outside the list filled by DiscoverAddressbooks.
    if (index < 0 || index >= addressbooks.Count) {
      throw new MailException(202, "Invalid Addressbook index");
    }
    AddressbookInfo info = (AddressbookInfo)addressbooks[index];
    // The queued updates are cleared before and after, so none leak into later property patches.
    ClearPropertyUpdates();
    try {
      if (!TextUtil.IsNullOrEmpty(info.GetDisplayName())) {
        PropertyRequest displayName = new PropertyRequest("displayname");
        displayName.SetOperation(1);
        displayName.SetValue(info.GetDisplayName());
        AddPropertyUpdate(displayName);
      }
      if (!TextUtil.IsNullOrEmpty(info.GetDescription())) {
        PropertyRequest description = new PropertyRequest(CardDavNamespace, "addressbook-description");
        description.SetOperation(1);
        description.SetValue(info.GetDescription());
        AddPropertyUpdate(description);
      }
      PatchProperties(url);
    }
    finally {
      ClearPropertyUpdates();
    }
  }

  public void SaveContact(string url) {
    UploadContact(url);
  }

  /// <summary>
  /// Each named setting returns its current value when read bare and stores the given value
  /// (returning "") when assigned; unmatched names go to the base class.
  /// </summary>
  protected internal override string GetConfigValue(SettingEntry setting) {

    if (setting.NameMatches("AddressbookHomeSet")) {
      if (setting.IsBare()) {
        return addressbookHomeSet;
      }
      // Writing the home set does not touch the cache, since it is not part of the card.
      addressbookHomeSet = setting.GetValue();
      return "";
    }

    if (setting.NameMatches("AddressLabels")) {
      if (setting.IsBare()) {
        return addressLabels;
      }
      addressLabels = setting.GetValue();
      // Settings that feed into BuildVcard empty the cache so the next upload rebuilds the text.
      cachedVcard = "";
      return "";
    }

    if (setting.NameMatches("Agent")) {
      if (setting.IsBare()) {
        return agent;
      }
      agent = setting.GetValue();
      cachedVcard = "";
      return "";
    }

    if (setting.NameMatches("Categories")) {
      if (setting.IsBare()) {
        return categories;
      }
      categories = setting.GetValue();
      cachedVcard = "";
      return "";
    }

    if (setting.NameMatches("Classification")) {
      if (setting.IsBare()) {
        return classification;
      }
      classification = setting.GetValue();
      cachedVcard = "";
      return "";
    }

    if (setting.NameMatches("ContactURL")) {
      if (setting.IsBare()) {
        return contactUrl;
      }
      contactUrl = setting.GetValue();
      cachedVcard = "";
      return "";
    }

    if (setting.NameMatches("GeoLocation")) {
      if (setting.IsBare()) {
        return geoLocation;
      }
      geoLocation = setting.GetValue();
      cachedVcard = "";
      return "";
    }

    if (setting.NameMatches("IMPPs")) {
      if (setting.IsBare()) {
        return impps;
      }
      impps = setting.GetValue();
      cachedVcard = "";
      return "";
    }

    if (setting.NameMatches("Logo")) {
      if (setting.IsBare()) {
        return logo;
      }
      logo = setting.GetValue();
      cachedVcard = "";
      return "";
    }

    if (setting.NameMatches("Mailer")) {
      if (setting.IsBare()) {
        return mailer;
      }
      mailer = setting.GetValue();
      cachedVcard = "";
      return "";
    }

    if (setting.NameMatches("Member")) {
      if (setting.IsBare()) {
        return members;
      }
      members = setting.GetValue();
      cachedVcard = "";
      return "";
    }

    if (setting.NameMatches("Related")) {
      if (setting.IsBare()) {
        return related;
      }
      related = setting.GetValue();
      cachedVcard = "";
      return "";
    }

    if (setting.NameMatches("PublicKey")) {
      if (setting.IsBare()) {
        return publicKey;
      }
      publicKey = setting.GetValue();
      cachedVcard = "";
      return "";
    }

    if (setting.NameMatches("RevisionTime")) {
      if (setting.IsBare()) {
        return revisionTime;
      }
      revisionTime = setting.GetValue();
      cachedVcard = "";
      return "";
    }

    if (setting.NameMatches("SortString")) {
      if (setting.IsBare()) {
        return sortString;
      }
      sortString = setting.GetValue();
      cachedVcard = "";
      return "";
    }

    if (setting.NameMatches("Sound")) {
      if (setting.IsBare()) {
        return sound;
      }
      sound = setting.GetValue();
      cachedVcard = "";
      return "";
    }

    if (setting.NameMatches("Timezone")) {
      if (setting.IsBare()) {
        return timezone;
      }
      timezone = setting.GetValue();
      cachedVcard = "";
      return "";
    }

    if (setting.NameMatches("XML")) {
      if (setting.IsBare()) {
        return xmlData;
      }
      xmlData = setting.GetValue();
      cachedVcard = "";
      return "";
    }

    if (setting.NameMatches("FullRequest")) {
      // FullRequest and FullResponse are read-only; any assignment is ignored and still returns
      // the text.
      return (TextUtil.BytesToString(requestHeaderBytes) + TextUtil.BytesToString(RequestLog.GetBytes()));
    }

    if (setting.NameMatches("FullResponse")) {
      // Status line, headers and body are joined with CrLf into one string.
      return GetStatusLine() + CrLf + GetResponseHeaders() + CrLf + TextUtil.BytesToString(GetResponseBody());
    }

    // ServerVersion and ServerProductId describe the last parsed card and never affect the cache.
    if (setting.NameMatches("ServerVersion")) {
      if (setting.IsBare()) {
        return serverVersion;
      }
      serverVersion = setting.GetValue();
      return "";
    }

    if (setting.NameMatches("ProductId")) {
      if (setting.IsBare()) {
        return productId;
      }
      productId = setting.GetValue();
      cachedVcard = "";
      return "";
    }

    if (setting.NameMatches("ServerProductId")) {
      if (setting.IsBare()) {
        return serverProductId;
      }
      serverProductId = setting.GetValue();
      return "";
    }

    if (setting.NameMatches("DebugTrace")) {
      if (setting.IsBare()) {
        if (!debugTrace) {
          return "False";
        }
        else {
          return "True";
        }
      }
      // Any assignment is parsed by GetBool; reading returns "True" or "False".
      debugTrace = setting.GetBool();
      return "";
    }

    if (setting.NameMatches("AuthScheme")) {
      if (setting.IsBare()) {
        return GetAuthScheme().ToString()??"";
      }
      SetAuthScheme(setting.GetInt());
      return "";
    }

    // Only reading is handled; an assignment to StatusLine falls through the remaining checks to
    // the base class.
    if (setting.NameMatches("StatusLine")) {
      if (setting.IsBare()) {
        return GetStatusLine();
      }
    }

    if (setting.NameMatches("Depth")) {
      if (setting.IsBare()) {
        return GetDepth().ToString()??"";
      }
      SetDepth(setting.GetInt());
      return "";
    }

    // not found
    return base.GetConfigValue(setting);
  }

  /// <summary>
  /// Builds the card text in header, body and footer order from the current fields; empty fields
  /// produce no line.
  /// </summary>
  private string BuildVcard() {
    ParseLogger writer = new ParseLogger();
    WriteVcardHeader(writer);
    WriteVcardBody(writer);
    WriteVcardFooter(writer);
    return writer.GetContent();
  }

  private void WriteVcardHeader(ParseLogger writer) {
    // Building a card also sets the request content type as a side effect.
    base.SetContentType("text/vcard");
    WriteProperty(writer, "BEGIN", "VCARD");
    WriteProperty(writer, "PRODID", productId);
    WriteProperty(writer, "VERSION", vcardVersion);
  }

  private void WriteVcardBody(ParseLogger writer) {
    // Plain fields go through WriteProperty; AGENT, LOGO, KEY, SOUND and TZ go through
    // WriteTextProperty so the parameters stored with their text are kept.
    WriteProperty(writer, "UID", GetUid());
    if (GetAnniversary() != null) {
      WritePropertyParams(writer, "ANNIVERSARY", GetAnniversary().GetValue(), GetAnniversary().GetParameters());
    }
    if (GetBirthday() != null) {
      WritePropertyParams(writer, "BDAY", GetBirthday().GetValue(), GetBirthday().GetParameters());
    }
    WriteProperty(writer, "FN", GetFullName());
    WriteProperty(writer, "GENDER", GetGender());
    WriteProperty(writer, "KIND", GetKind());
    WriteProperty(writer, "N", GetNameParts());
    WriteProperty(writer, "NICKNAME", GetNickname());
    WriteProperty(writer, "NOTE", GetNote());
    WriteProperty(writer, "ORG", GetOrganization());
    WriteProperty(writer, "ROLE", GetRole());
    WriteProperty(writer, "TITLE", GetTitle());
    if (GetPhoto() != null) {
      WritePropertyParams(writer, "PHOTO", GetPhoto().GetValue(), GetPhoto().GetParameters());
    }
    WriteTextProperty(writer, "AGENT", agent);
    WriteProperty(writer, "CATEGORIES", categories);
    WriteProperty(writer, "CLASS", classification);
    WriteProperty(writer, "GEO", geoLocation);
    WriteTextProperty(writer, "LOGO", logo);
    WriteProperty(writer, "MAILER", mailer);
    WriteTextProperty(writer, "KEY", publicKey);
    WriteProperty(writer, "REV", revisionTime);
    WriteProperty(writer, "SORT-STRING", sortString);
    WriteTextProperty(writer, "SOUND", sound);
    WriteTextProperty(writer, "TZ", timezone);
    WriteProperty(writer, "URL", contactUrl);
    WriteProperty(writer, "XML", xmlData);

    ObjectList list;
    VcardProperty item;

    list = GetAddresses();
    for (int i=  0; i < list.Count; i++) {
      item = (VcardProperty)list[i];
      WritePropertyParams(writer, "ADR", item.GetValue(), item.GetParameters());
    }
    list = GetEmails();
    for (int i=  0; i < list.Count; i++) {
      item = (VcardProperty)list[i];
      WritePropertyParams(writer, "EMAIL", item.GetValue(), item.GetParameters());
    }
    list = GetLanguages();
    for (int i=  0; i < list.Count; i++) {
      item = (VcardProperty)list[i];
      WritePropertyParams(writer, "LANG", item.GetValue(), item.GetParameters());
    }
    list = GetPhones();
    for (int i=  0; i < list.Count; i++) {
      item = (VcardProperty)list[i];
      WritePropertyParams(writer, "TEL", item.GetValue(), item.GetParameters());
    }
    // Each '\n' separated entry becomes its own property; with "a\nb" two LABEL lines are written,
    // and an empty string yields one empty entry that WriteTextProperty skips.
    list = SplitLines(addressLabels);
    for (int i=  0; i < list.Count; i++) {
      WriteTextProperty(writer, "LABEL", (string)list[i]);
    }
    list = SplitLines(impps);
    for (int i=  0; i < list.Count; i++) {
      WriteTextProperty(writer, "IMPP", (string)list[i]);
    }
    list = SplitLines(members);
    for (int i=  0; i < list.Count; i++) {
      WriteTextProperty(writer, "MEMBER", (string)list[i]);
    }
    list = SplitLines(related);
    for (int i=  0; i < list.Count; i++) {
      WriteTextProperty(writer, "RELATED", (string)list[i]);
    }
  
    // Extra properties keep their own names and parameters, written after all standard ones.
    for (int i = 0; i < extraProperties.Count; i++) {
      VcardProperty extra = (VcardProperty)extraProperties[i];
      WritePropertyParams(writer, extra.GetName(), extra.GetValue(), extra.GetParameters());
    }
  }

  private void WriteVcardFooter (ParseLogger writer) {
    WriteProperty(writer, "END", "VCARD");
  }

  /// <summary>
  /// Clears the values that describe the last server reply, including the request URL.
  /// </summary>
  private void ResetResponse() {
    etag = "";
    vcardData = "";
    itemStatus = "";
    serverProductId = "";
    serverVersion = "";
    SetUrl("");
  }

  /// <summary>
  /// Returns every contact field to its default: version "4.0", the default product ID, empty
  /// strings, null dated properties, and new empty lists.
  /// </summary>
  private void ResetContact() {
    extraProperties = new ObjectList();
    cachedVcard = "";
    vcardVersion = ComponentVersion;
    productId = DefaultProductId;
    addressLabels = "";
    agent = "";

    anniversary = null;
    birthday = null;

    categories = "";
    classification = "";
    vcardData = "";
    etag = "";
    fullName = "";
    gender = "";
    geoLocation = "";
    impps = "";
    kind = "";
    logo = "";
    mailer = "";
    members = "";
    nameParts = "";
    nickname = "";
    note = "";
    organization = "";
    publicKey = "";
    related = "";
    revisionTime = "";
    role = "";
    sortString = "";
    sound = "";
    timezone = "";
    title = "";
    uid = "";
    contactUrl = "";
    xmlData = "";

    addresses = new ObjectList();
    emails = new ObjectList();
    languages = new ObjectList();
    phones = new ObjectList();

    photo = null;

    // Also clears the per-response state, so etag and URL are emptied along with the contact.
    ResetResponse();
  }

  /// <summary>
  /// Nulls the snapshot; IsCacheValid treats a null snapshot as an empty list.
  /// </summary>
  private void ClearCache() {
    cachedVcard = "";
    cachedExtraProperties = null;
  }

  /// <summary>
  /// Empty or null text clears the cache instead of storing it.
  /// </summary>
  private void CacheVcard(string data) {
      if (data == null || data.Length == 0)
      {
          ClearCache();
          return;
      }

      // Clones each extra property so later edits to the live list do not change the snapshot.
      cachedExtraProperties = new ObjectList();
      for (int i = 0; extraProperties != null && i < extraProperties.Count; i++) {
        cachedExtraProperties.Add((VcardProperty)(VcardProperty.Clone(extraProperties[i])));
      }
      cachedVcard = data;
  }

  /// <summary>
  /// The cache counts as valid only when cachedVcard is non-empty and extraProperties still matches
  /// the snapshot element by element; any other case clears the cache and returns false.
  /// </summary>
  private bool IsCacheValid()
  {

      if (cachedVcard != null && cachedVcard.Length > 0)
      {
          ObjectList current = extraProperties;
          ObjectList cached = cachedExtraProperties;
          // A null list on either side is treated as empty, so null and an empty list compare
          // equal.
          if (current == null)
              current = new ObjectList();
          if (cached == null)
              cached = new ObjectList();

          // A count difference alone invalidates the cache, for example one X- property added
          // through GetExtraProperties.
          if (current.Count != cached.Count)
          {
              ClearCache();
              return false;
          }
          for (int i = 0; i < current.Count; i++)
          {
              if (!VcardProperty.AreEqual(current[i], cached[i]))
              {
                  ClearCache();
                  return false;
              }
          }
          return true;
      }
      ClearCache();
      return false;
  }

  /// <summary>
  /// Writes an addressbook-query REPORT body that always asks for getetag and adds address-data
  /// only when the filter is enabled.
  /// </summary>
  private string BuildQueryRequest() {
    ParseLogger writer = new ParseLogger();
    string davPrefix, cardPrefix;

    davPrefix = GetDavPrefix();
    cardPrefix = GetCardDavPrefix();
    // Prefixes returned by GetDavPrefix and GetCardDavPrefix already end with a colon, so they are
    // joined directly to element names.
    writer.Write("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<" + cardPrefix + "addressbook-query" + GetNamespaceDeclarations() + ">\r\n");

    WriteOpenTag(writer, davPrefix, "prop");
    if (queryFilter == null) {
      queryFilter = new KeyValueSettings();
    }
    WriteElement(writer, davPrefix, "getetag", "");
    if (queryFilter.GetEnabled()) {
      WriteElement(writer, cardPrefix, "address-data", "");
    }
    WriteCloseElement(writer, davPrefix, "prop");
    WriteOpenTag(writer, cardPrefix, "filter");

    // A non-empty section name becomes a UID prop-filter with a text-match.
    if (queryFilter.GetSectionName().Length > 0) {
      WriteOpenElement(writer, cardPrefix, "prop-filter", "name=\"UID\"");
      WriteElement(writer, cardPrefix, "text-match", queryFilter.GetSectionName());
      WriteCloseElement(writer, cardPrefix, "prop-filter");
    }
    if (queryFilter.GetRawText().Length > 0) {
      // Raw text is parsed into Keys and Values; key "FN" with value "Smith" gives a prop-filter
      // name="FN" wrapping a text-match of Smith, while an empty value gives an empty, self-closed
      // prop-filter.
      queryFilter.ParseParameters();
      for (int i = 0; i < queryFilter.Keys.Count; i++) {
        string buffer =  "name=\"" + (string) queryFilter.Keys[i] + "\"";
        string value = (string)queryFilter.Values[i];
        if (value.Length > 0) {
          WriteOpenElement(writer, cardPrefix, "prop-filter", buffer);

          WriteElement(writer, cardPrefix, "text-match", value);

          WriteCloseElement(writer, cardPrefix, "prop-filter");
        } else {
          WriteValueElement(writer, cardPrefix, "prop-filter", "", buffer);
        }
      }
    }
    WriteCloseElement(writer, cardPrefix, "filter");

    // The section label is written unchanged between the closing filter and the closing root
    // element.
    writer.Write(queryFilter.GetSectionLabel());
    WriteCloseElement(writer, cardPrefix, "addressbook-query");

    return writer.GetContent();
  }

  /// <summary>
  /// Walks each child of multistatus, resets the contact, fills URL, status, etag and data for that
  /// item, then fires one ContactDetails event for it.
  /// </summary>
  private void ParseQueryResponse(string url) {
    if ((GetResponseBody()).Length == 0) {
      RaiseError(ErrorAddressbookEmpty, "Addressbook is empty.");
      return;
    }
    XmlValueReader reader = new XmlValueReader();
    HtmlParser parser = new HtmlParser(eventSink, new Object());

    parser.SetBuildDom(true);
    parser.SetCaseInsensitive(true);
    parser.Parse(TextUtil.BytesToString(GetResponseBody()));

    parser.SetPath("/");
    // Throws error 700 when the parsed root is not a multistatus element.
    if (parser.GetElementName().IndexOf("multistatus", StringComparison.Ordinal) == -1) {
      throw new MailException(ErrorUnrecognizedResponse, "Unrecognized response.");
    }
    int count = parser.GetChildCount();
    for (int i = 0; i < count; i++) {
      // Each item starts from a reset contact, so no field from the previous item carries over.
      ResetContact();
      SetUrl(ResolveHref(url, reader.ReadIndexedValue(parser, "/multistatus/[%i]/href", i)));
      itemStatus = reader.ReadIndexedValue(parser, "/multistatus/[%i]/propstat/status", i);
      SetEtag(reader.ReadIndexedValue(parser, "/multistatus/[%i]/propstat/prop/getetag", i));
      vcardData = reader.ReadIndexedValue(parser, "/multistatus/[%i]/propstat/prop/address-data", i);
      // Falls back to the response-level status when the propstat has none.
      if (itemStatus.Length == 0) {
        itemStatus = reader.ReadIndexedValue(parser, "/multistatus/[%i]/status", i);
      }
      // Items with card data are parsed and reported by ProcessVcard; items without it are
      // reported here with empty contact fields.
      if (vcardData.Length > 0) {
        ProcessVcard(vcardData);
      } else {
        RaiseContactDetails(GetUrl(), itemStatus, GetEtag(), vcardData);
      }
      // Lets queued events run between items.
      DoEvents();
    }
  }

  /// <summary>
  /// Converts the card to XML, reads the fields from it, caches vcardData and fires ContactDetails.
  /// </summary>
  private void ProcessVcard(string data) {
    string xml = VcardToXml(data);
    // Direction 0 and byte count 0 are passed together with the converted XML.
    if (debugTrace) {
      OnTransfer(0, 0, TextUtil.StringToBytes(xml));
    }
    HtmlParser parser = new HtmlParser(eventSink, new Object());

    parser.SetCaseInsensitive(true);
    parser.SetBuildDom(true);
    parser.Parse(xml);

    XmlValueReader reader = new XmlValueReader();
    serverProductId = reader.ReadValue(parser, "/VCARD/PRODID");
    serverVersion = reader.ReadValue(parser, "/VCARD/VERSION");
    // VERSION feeds both serverVersion and vcardVersion; a card without one falls back to
    // ComponentVersion.
    vcardVersion = reader.ReadValue(parser, "/VCARD/VERSION");
    if (vcardVersion.Length == 0) {
      vcardVersion = ComponentVersion;
    }
    ReadVcardFields(parser, "/VCARD");

    // Must come after ReadVcardFields, because each setter called there empties cachedVcard.
    CacheVcard(vcardData);

    RaiseContactDetails(GetUrl(), itemStatus, GetEtag(), vcardData);
  }

  /// <summary>
  /// Fills the contact fields from the XML form of a card under root; a missing element reads as an
  /// empty value.
  /// </summary>
  private void ReadVcardFields (HtmlParser parser, string root) {
    XmlValueReader reader = new XmlValueReader();

    parser.SetPath(root);
    SetUid(reader.ReadChildValue(parser, root, "/UID"));
    SetFullName(reader.ReadChildValue(parser, root, "/FN"));
    SetGender(reader.ReadChildValue(parser, root, "/GENDER"));
    SetKind(reader.ReadChildValue(parser, root, "/KIND"));
    SetNameParts(reader.ReadChildValue(parser, root, "/N"));
    SetNickname(reader.ReadChildValue(parser, root, "/NICKNAME"));
    SetNote(reader.ReadChildValue(parser, root, "/NOTE"));
    SetOrganization(reader.ReadChildValue(parser, root, "/ORG"));
    SetRole(reader.ReadChildValue(parser, root, "/ROLE"));
    SetTitle(reader.ReadChildValue(parser, root, "/TITLE"));
    // These fields keep their parameters as text, for example ";TYPE=work:x", so WriteTextProperty
    // can write them back unchanged.
    agent = GetPropertyText(parser, root + "/AGENT");
    categories = reader.ReadChildValue(parser, root, "/CATEGORIES");
    classification = reader.ReadChildValue(parser, root, "/CLASS");
    geoLocation = reader.ReadChildValue(parser, root, "/GEO");
    logo = GetPropertyText(parser, root + "/LOGO");
    mailer = reader.ReadChildValue(parser, root, "/MAILER");
    productId = reader.ReadChildValue(parser, root, "/PRODID");
    publicKey = GetPropertyText(parser, root + "/KEY");
    revisionTime = reader.ReadChildValue(parser, root, "/REV");
    sortString = reader.ReadChildValue(parser, root, "/SORT-STRING");
    sound = GetPropertyText(parser, root + "/SOUND");
    timezone = GetPropertyText(parser, root + "/TZ");
    contactUrl = reader.ReadChildValue(parser, root, "/URL");
    xmlData = reader.ReadChildValue(parser, root, "/XML");

    // anniversary, bday, photo
    if (parser.TrySetPath(root + "/ANNIVERSARY")) {
      // XML attributes become vCard parameters joined by ';', so TYPE="home" and PREF="1" give
      // "TYPE=home;PREF=1".
      VcardProperty property = new VcardProperty();
      property.SetName(parser.GetElementName());

      property.SetValue(parser.GetText());
      string buffer = "";
      for (int i = 0; i < parser.GetAttributeCount(); i++) {
        buffer += i == 0 ? "" : ";";
        buffer = buffer +  parser.GetAttributeName(i) + "=" + parser.GetAttributeValue(i);
      }
      property.SetParameters(buffer);
      SetAnniversary(property);
    }
    if (parser.TrySetPath(root + "/BDAY")) {
      VcardProperty property = new VcardProperty();
      property.SetName(parser.GetElementName());

      property.SetValue(parser.GetText());
      string buffer = "";
      for (int i = 0; i < parser.GetAttributeCount(); i++) {
        buffer += i == 0 ? "" : ";";
        buffer = buffer +  parser.GetAttributeName(i) + "=" + parser.GetAttributeValue(i);
      }
      property.SetParameters(buffer);
      SetBirthday(property);
    }
    if (parser.TrySetPath(root + "/PHOTO")) {
      VcardProperty property = new VcardProperty();
      property.SetName(parser.GetElementName());

      property.SetValue(parser.GetText());
      string buffer = "";
      for (int i = 0; i < parser.GetAttributeCount(); i++) {
        buffer += i == 0 ? "" : ";";
        buffer = buffer +  parser.GetAttributeName(i) + "=" + parser.GetAttributeValue(i);
      }
      property.SetParameters(buffer);
      SetPhoto(property);
    }

    // ADR, EMAIL, LABEL, LANG, TEL, IMPP, MEMBER, RELATED
    parser.SetPath(root);
    int count = parser.GetChildCount();
    // Repeatable properties are found by walking every child by 1-based index, since a path lookup
    // would return only the first.
    for (int i = 1; i <= count; i++) {
      parser.SetPath(root + "/[" + i.ToString() + "]");

      // ADR, EMAIL, LANG and TEL each add one VcardProperty to their list; LABEL, IMPP, MEMBER and
      // RELATED are appended to a '\n' joined string.
      if (parser.GetElementName().Equals("ADR")) {
        VcardProperty property = new VcardProperty();
        property.SetName(parser.GetElementName());
        property.SetValue(parser.GetText());
        string buffer = "";
        for (int j = 0; j < parser.GetAttributeCount(); j++) {
          buffer += j == 0 ? "" : ";";
          buffer = buffer +  parser.GetAttributeName(j) + "=" + parser.GetAttributeValue(j);
        }
         
        property.SetParameters(buffer);
        GetAddresses().Add(property);
      } else if (parser.GetElementName().Equals("EMAIL")) {
        VcardProperty property = new VcardProperty();
        property.SetName(parser.GetElementName());
        property.SetValue(parser.GetText());
        string buffer = "";
        for (int j = 0; j < parser.GetAttributeCount(); j++) {
          buffer += j == 0 ? "" : ";";
          buffer = buffer +  parser.GetAttributeName(j) + "=" + parser.GetAttributeValue(j);
        }
         
        property.SetParameters(buffer);
        GetEmails().Add(property);
      } else if (parser.GetElementName().Equals("LANG")) {
        VcardProperty property = new VcardProperty();
        property.SetName(parser.GetElementName());
        property.SetValue(parser.GetText());
        string buffer = "";
        for (int j = 0; j < parser.GetAttributeCount(); j++) {
          buffer += j == 0 ? "" : ";";
          buffer = buffer +  parser.GetAttributeName(j) + "=" + parser.GetAttributeValue(j);
        }
         
        property.SetParameters(buffer);
        GetLanguages().Add(property);
      } else if (parser.GetElementName().Equals("TEL")) {
        VcardProperty property = new VcardProperty();
        property.SetName(parser.GetElementName());
        property.SetValue(parser.GetText());
        string buffer = "";
        for (int j = 0; j < parser.GetAttributeCount(); j++) {
          buffer += j == 0 ? "" : ";";
          buffer = buffer +  parser.GetAttributeName(j) + "=" + parser.GetAttributeValue(j);
        }
         
        property.SetParameters(buffer);
        GetPhones().Add(property);
      } else if (parser.GetElementName().Equals("LABEL")) {
        // The '\n' joining is the reverse of SplitLines in BuildVcard.
        addressLabels  =  addressLabels + (addressLabels.Length == 0 ? "" : "\n") + GetCurrentPropertyText(parser);
      } else if (parser.GetElementName().Equals("IMPP")) {
        impps  =  impps + (impps.Length == 0 ? "" : "\n") + GetCurrentPropertyText(parser);
      } else if (parser.GetElementName().Equals("MEMBER")) {
        members  =  members + (members.Length == 0 ? "" : "\n") + GetCurrentPropertyText(parser);
      } else if (parser.GetElementName().Equals("RELATED")) {
        related  =  related + (related.Length == 0 ? "" : "\n") + GetCurrentPropertyText(parser);
      } 

      else if (parser.GetElementName().StartsWith("X-", StringComparison.Ordinal)) {
        // any tag starting with X- is extended out and kept in a bucket
        VcardProperty property = new VcardProperty();
        // Any other element starting with "X-" is kept in extraProperties, which also makes it
        // part of the cache snapshot.
        property.SetName(parser.GetElementName());
        property.SetValue(parser.GetText());
        string buffer = "";
        for (int j = 0; j < parser.GetAttributeCount(); j++) {
          buffer += j == 0 ? "" : ";";
          buffer = buffer +  parser.GetAttributeName(j) + "=" + parser.GetAttributeValue(j);
        }
        property.SetParameters(buffer);
        GetExtraProperties().Add(property);
      }
    }

  }

  /// <summary>
  /// Defaults to "D:"; any DAV namespace entry with a non-empty prefix other than "D" overrides it,
  /// and the last such entry wins.
  /// </summary>
  protected internal override string GetDavPrefix() {
    int i;
    string retVal = "D:";

    for (i = 0; i < Namespaces.Count; i++) {
      if (((NamespacePrefix)Namespaces[i]).GetNamespace().Equals(DavNamespace) && ((NamespacePrefix)Namespaces[i]).GetPrefix().Length > 0 && !((NamespacePrefix)Namespaces[i]).GetPrefix().Equals(DavPrefix)) {
        retVal = ((NamespacePrefix)Namespaces[i]).GetPrefix() + ":";
      }
    }
    return retVal;
  }

  /// <summary>
  /// Same rule as GetDavPrefix, applied to the CardDAV namespace with "C:" as the default.
  /// </summary>
  private string GetCardDavPrefix() {
    int i;
    string retVal = "C:";

    for (i = 0; i < Namespaces.Count; i++) {
      if (((NamespacePrefix)Namespaces[i]).GetNamespace().Equals(CardDavNamespace) && ((NamespacePrefix)Namespaces[i]).GetPrefix().Length > 0 && !((NamespacePrefix)Namespaces[i]).GetPrefix().Equals(CardDavPrefix)) {
        retVal = ((NamespacePrefix)Namespaces[i]).GetPrefix() + ":";
      }
    }
    return retVal;
  }

  /// <summary>
  /// Gives each of the three known namespaces the default prefix when its prefix is empty, then
  /// adds any of them that is missing.
  /// </summary>
  protected internal override void EnsureNamespaces() {
    int i;
    bool bDAV = false;
    bool bCardDAV = false;
    bool bCS = false;

    for (i = 0; i < Namespaces.Count; i++) {
      if (DavNamespace.Equals(((NamespacePrefix)Namespaces[i]).GetNamespace())) {
        if (TextUtil.IsNullOrEmpty(((NamespacePrefix)Namespaces[i]).GetPrefix())) {
          ((NamespacePrefix)Namespaces[i]).SetPrefix(DavPrefix);
        }
        bDAV = true;
      }
      if (CardDavNamespace.Equals(((NamespacePrefix)Namespaces[i]).GetNamespace())) {
        if (TextUtil.IsNullOrEmpty(((NamespacePrefix)Namespaces[i]).GetPrefix())) {
          ((NamespacePrefix)Namespaces[i]).SetPrefix(CardDavPrefix);
        }
        bCardDAV = true;
      }
      if (CalendarServerNamespace.Equals(((NamespacePrefix)Namespaces[i]).GetNamespace())) {
        if (TextUtil.IsNullOrEmpty(((NamespacePrefix)Namespaces[i]).GetPrefix())) {
          ((NamespacePrefix)Namespaces[i]).SetPrefix(CalendarServerPrefix);
        }
        bCS = true;
      }
    }

    // Add any missing, required, XML namespaces
    if (!bDAV) {
      Namespaces.Add(new NamespacePrefix(DavNamespace, DavPrefix));
    }
    if (!bCardDAV) {
      Namespaces.Add(new NamespacePrefix(CardDavNamespace, CardDavPrefix));
    }
    if (!bCS) {
      Namespaces.Add(new NamespacePrefix(CalendarServerNamespace, CalendarServerPrefix));
    }
  }

  /// <summary>
  /// Writes an extended MKCOL body that sets the resourcetype to collection plus addressbook, and
  /// adds the display name and description only when they are non-empty.
  /// </summary>
  private string BuildMkcolRequest(string displayName, string description) {
    ParseLogger writer = new ParseLogger();
    string davPrefix;
    string cardPrefix;

    davPrefix = GetDavPrefix();
    cardPrefix = GetCardDavPrefix();
    // Start XML
    writer.Write(XmlDeclaration);
    writer.Write("\r\n<" + davPrefix + "mkcol" + GetNamespaceDeclarations() + ">\r\n");
    writer.Write("<" + davPrefix + "set>\r\n" + "<" + davPrefix + "prop>\r\n");

    // Add resource type = collection
    WriteOpenTag(writer, davPrefix, "resourcetype");
    // A null value makes WriteValueElement emit a self-closed element.
    WriteElement(writer, davPrefix, "collection", null);
    WriteElement(writer, cardPrefix, "addressbook", null);
    WriteCloseElement(writer, davPrefix, "resourcetype");

    if (!TextUtil.IsNullOrEmpty(displayName)) {
      WriteElement(writer, davPrefix, "displayname", EscapeXml(displayName));
    }
    if (!TextUtil.IsNullOrEmpty(description)) {
      // The description carries xml:lang, taken from language or "en" when language is empty, as
      // it is after Initialize.
      string buffer =  "xml:lang=\"" + (language.Length == 0 ? "en" : language) + "\"";
      WriteValueElement(writer, cardPrefix, "addressbook-description", EscapeXml(description), buffer);
    }
    // End XML
    writer.Write("</" + davPrefix + "prop>\r\n</" + davPrefix + "set>\r\n</" + davPrefix + "mkcol>\r\n");

    return writer.GetContent();
  }

  /// <summary>
  /// Reads the ETag from the last response headers, setting an empty ETag when the header is
  /// absent.
  /// </summary>
  private void UpdateEtag() {
      TextParameter header = HeaderUtil.FindHeader(responseHeaders, "ETag");
      if (header == null) {
          SetEtag("");
          return;
      }
      SetEtag(header.GetValue());
  }

  static internal void WriteOpenTag(ParseLogger writer, string prefix, string name) {
    WriteOpenElement(writer, prefix, name, "");
  }

  /// <summary>
  /// Adds a separating space unless the attributes already start with one.
  /// </summary>
  static internal void WriteOpenElement(ParseLogger writer, string prefix, string name, string attributes) {
    writer.Write("<" + prefix + name);
    if (attributes.Length > 0) {
      if (attributes[0] != ' ') {
        writer.WriteChar(' ');
      }
      writer.Write(attributes);
    }
    writer.Write(">\r\n");
  }

  static internal void WriteCloseElement(ParseLogger writer, string prefix, string name) {
    writer.Write("</" + prefix + name + ">\r\n");
  }

  static internal void WriteIntElement(ParseLogger writer, string prefix, string name, int value) {
    WriteIntElementWithAttr(writer, prefix, name, value, "");
  }

  static internal void WriteIntElementWithAttr(ParseLogger writer, string prefix, string name, int value, string attributes) {
    WriteValueElement(writer, prefix, name, value.ToString()??"", attributes);
  }

  static internal void WriteElement(ParseLogger writer, string prefix, string name, string value) {
    WriteValueElement(writer, prefix, name, value, "");
  }

  /// <summary>
  /// A null or empty value produces a self-closed element; otherwise the value is written between
  /// the tags without escaping.
  /// </summary>
  static internal void WriteValueElement(ParseLogger writer, string prefix, string name, string value, string attributes) {

    writer.Write("<" + prefix + name);

    if (attributes.Length > 0) {
      if (attributes[0] != ' ') {
        writer.WriteChar(' ');
      }
      writer.Write(attributes);
    }
    if (value == null || value.Length == 0) {
      // This is an empty container; e.g. "<FOO/>"
      writer.Write("/>\r\n");
      return;
    }
    writer.Write(">" + value + "</" + prefix + name + ">\r\n");
  }

  static internal void WriteIntProperty(ParseLogger writer, string name, int value) {
    WriteIntPropertyParams(writer, name, value, "");
  }

  static internal void WriteProperty(ParseLogger writer, string name, string value) {
    WritePropertyParams(writer, name, value, "");
  }

  static internal void WriteIntPropertyParams(ParseLogger writer, string name, int value, string parameters) {
    WritePropertyParams(writer, name, value.ToString()??"", parameters);
  }

  /// <summary>
  /// Writes nothing for a null or empty value; "TEL", "555", "TYPE=cell" gives "TEL;TYPE=cell:555"
  /// followed by CrLf.
  /// </summary>
  static internal void WritePropertyParams(ParseLogger writer, string name, string value, string parameters) {

    if (value != null && value.Length > 0) {
      writer.Write(name);
      if (parameters.Length > 0) {
        writer.Write(";" + parameters);
      }
      writer.Write(":" + value + CrLf);
    }
  }

  /// <summary>
  /// For values that may already carry parameters, as produced by GetPropertyText.
  /// </summary>
  static internal void WriteTextProperty(ParseLogger writer, string name, string value) {
    if (value != null && value.Length > 0) {
      writer.Write(name);
      // A value like ";TYPE=work:x" is written right after the name, giving "AGENT;TYPE=work:x";
      // any other value gets a ':' separator.
      if (value.StartsWith(";", StringComparison.Ordinal)) {
        // Use what it specified
        writer.Write(value + CrLf);
      } else {
        writer.Write(":" + value + CrLf);
      }
    }
  }

  private static string CombineUrl(string baseUrl, string path) {
    int index;
    string retVal;

    int schemeIndex = baseUrl.IndexOf("://", StringComparison.Ordinal);
    index = baseUrl.IndexOf("/", schemeIndex < 0 ? 0 : schemeIndex + 3, StringComparison.Ordinal);
    // With a scheme and a host but no path, the whole base is kept.
    if (index < 0 && schemeIndex >= 0 && baseUrl.Length > schemeIndex + 3) {
      index = baseUrl.Length;
    }
    // Throws error 202 when no cut point exists, such as a base with no "://" and no '/'.
    if (index < 0) {
      throw new MailException(202, "Invalid URL: " + baseUrl);
    }
    retVal = TextUtil.SubstringRange(baseUrl, 0, index);

    // Path is trimmed before the leading slash is checked.
    path = TextUtil.TrimText(path);
    if (!path.StartsWith("/", StringComparison.Ordinal)) {
      path = "/" + path;
    }
    retVal = retVal + path;
    return retVal;
  }

  /// <summary>
  /// Only hrefs that start with '/' are combined with baseUrl; any other href is returned
  /// unchanged.
  /// </summary>
  private static string ResolveHref(string baseUrl, string href) {
    if (!href.StartsWith("/", StringComparison.Ordinal)) {
      return href;
    }
    return CombineUrl(baseUrl, href);
  }

  /// <summary>
  /// Turns vCard text into XML: BEGIN and END become an open and a close tag, and every other line
  /// becomes an element named by its property with its parameters as attributes.
  /// </summary>
  private static string VcardToXml(string text) {
    ParseLogger xml;
    ObjectList lines;

    xml = new ParseLogger();
    lines = new ObjectList();
    TextBuffer normalized = new TextBuffer();

    // Normalizes line ends to CRLF: a '\n' after anything other than '\r' gets a '\r' before it,
    // and a '\r' not followed by '\n' gets one after it.
    for (int i = 0; i < text.Length; i++) {
      if (i > 0 && text[i] == '\n' && text[i - 1] != '\r') {
        normalized.AppendChar('\r');
      }
      normalized.AppendChar(text[i]);
      if (text[i] == '\r') {
        if (i == text.Length - 1 || text[i + 1] != '\n') {
          normalized.AppendChar('\n');
        }
      }
    }
    HeaderUtil.ParseHeaders(lines, normalized.GetText());
    for (int i = 0; i < lines.Count; i++) {
      TextParameter line = (TextParameter)lines[i];
      if (line.Matches("BEGIN")) {
        xml.Write("<" + line.GetValue() + ">\r\n");
      } else if (line.Matches("END")) {
        xml.Write("</" + line.GetValue() + ">\r\n");
      } else {
        // "TEL;TYPE=cell" splits into tag "TEL" and attribute token "TYPE=cell".
        StringTokenizer tokenizer = new StringTokenizer(line.GetName(), ";");
        string tag = tokenizer.NextToken();
        string attributes = "";
        while (tokenizer.HasMoreTokens()) {
          string token = tokenizer.NextToken();
          string[] parts = TextUtil.Split(token, "=", false, false);
          // Only tokens that split into exactly two parts are quoted and escaped; other tokens are
          // copied unchanged.
          if (parts.Length == 2) {
            token = parts[0] + "=\"" + EscapeXml(parts[1].Replace("\r\n ", "")) + "\"";
          }
          attributes = attributes + " " + token;
        }
        xml.Write("<" + tag + attributes + ">");
        // CRLF followed by a space is removed, joining folded lines, and the value is escaped.
        xml.Write(EscapeXml(line.GetValue().Replace("\r\n ", "")));
        xml.Write("</" + tag + ">\r\n");
      }
    }
    return xml.GetContent();
  }



  /// <summary>
  /// Reads the element the parser is already on.
  /// </summary>
  private static string GetCurrentPropertyText(HtmlParser parser) {
    return GetPropertyText(parser, null);
  }

  /// <summary>
  /// Rebuilds "params:text" from the element, so attributes TYPE=work and PREF=1 with text x give
  /// ";TYPE=work;PREF=1:x"; with no attributes only the text is returned, and an unknown path gives
  /// "".
  /// </summary>
  private static string GetPropertyText(HtmlParser parser, string path) {

    if (path != null && !parser.TrySetPath(path)) {
      return "";
    }
    string retVal = "";
    string separator;
    // The first attribute is preceded by ';', each next one is separated by ';', and ':' follows
    // the last.
    for (int i = 0; i < parser.GetAttributeCount(); i++) {
      separator = i == 0 ? ";" : "";
      retVal = retVal +  separator + parser.GetAttributeName(i) + "=" + parser.GetAttributeValue(i);

      separator = i == parser.GetAttributeCount() - 1 ? ":" : ";";
      retVal = retVal +  separator;
    }
    return retVal + parser.GetText();
  }

  // Replace the 5 XML entities: < > " ' &
  private static string EscapeXml(string text) {
    // Used for attribute values and text in VcardToXml and for the MKCOL display name and
    // description.
    TextBuffer sb = new TextBuffer();
    for (int i = 0; i < text.Length; i++) {
      char ch = text[i];
      switch (ch) {
      case '<':
        sb.AppendString("&lt;");
        break;
      case '>':
        sb.AppendString("&gt;");
        break;
      case '\'':
        sb.AppendString("&apos;");
        break;
      case '"':
        sb.AppendString("&quot;");
        break;
      case '&':
        sb.AppendString("&amp;");
        break;
      default:
        sb.AppendChar(ch);
        break;
      }
    }
    return sb.GetText();
  }

  /// <summary>
  /// Splits on '\n' alone, so "a\nb" gives "a" and "b", and "a\n" gives "a" and "".
  /// </summary>
  private static ObjectList SplitLines(string text) {
    ObjectList retVal = new ObjectList();
    int end = -1;
    int start = 0;

    while ((end = text.IndexOf("\n", start, StringComparison.Ordinal)) != -1) {
      string line;

      line = TextUtil.SubstringRange(text, start, end);
      retVal.Add(line);
      start = end + 1;
    }
    // The text after the last '\n' is always added, so the result always has at least one entry.
    retVal.Add(TextUtil.SubstringFrom(text, start));
    return retVal;
  }
}
}
