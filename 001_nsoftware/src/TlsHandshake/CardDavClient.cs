/*
 * A CardDAV client built on a WebDAV resource base: it finds a user's address books through a
 * chain of property lookups, runs addressbook-query REPORT requests, sends MKCOL to create address
 * books, and fetches, saves and deletes vCards. The fields of one card are held as shared state.
 * Incoming card text has its line endings normalized to CRLF, is converted line by line into XML,
 * is loaded into a DOM and is read back into those fields. Outgoing cards are rebuilt from the
 * fields unless a cached raw copy is still valid. Every setter that changes card content clears
 * that cache, and the cache is also dropped when the extended properties no longer match the
 * snapshot taken when it was stored. The overridden base hooks pass protocol events to an
 * IHttpEvents2 sink when the constructor received one.
 */
using System;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake {
  /// <summary>
  /// The same fields serve parsing and building: ReadProperties fills the fields that
  /// WriteProperties serializes, so a fetched card can be edited through the setters and saved
  /// again.
  /// </summary>
  internal class CardDavClient : WebDavResource {
    /// <summary>
    /// Used as the version after ResetMembers, and again when a parsed card has no VERSION line.
    /// </summary>
    public const string Version2 = "4.0"; // default vCard version
    /// <summary>
    /// Thrown by ParseResponseAsync when the root of the REPORT response does not contain
    /// "multistatus".
    /// </summary>
    public const int UnrecognizedResponseError = 700;
    /// <summary>
    /// Reported through SendHeaderAsync, not thrown, when a REPORT response body is empty.
    /// </summary>
    public const int AddressbookEmptyError = 701;
    /// <summary>
    /// Thrown by both export methods when the cached raw text has no BEGIN:VCARD marker.
    /// </summary>
    public const int MissingVcardError = 704;
    /// <summary>
    /// ResetMembers restores this value, and it is written as PRODID when a card is built, unless
    /// the ProductId setting or a parsed card has replaced it.
    /// </summary>
    private const string DefaultProductId = "nsoftware IPWorks CardDAV Component - www.nsoftware.example"; // default product id

    /// <summary>
    /// EnsureDavNamespace gives these default prefixes to registered namespaces that have none; the
    /// prefix getters fall back to them unless the user registered a different non-empty prefix.
    /// </summary>
    private const string DavPrefix = "D"; // DAV namespace prefix
    private const string CardDavPrefix = "C"; // CardDav namespace prefix
    private const string CalendarServerPrefix = "CS"; // calendarserver namespace prefix
    private const string CardDavNamespace = "urn:ietf:params:xml:ns:carddav";
    private const string CalendarServerNamespace = "http://calendarserver.org/ns/";

    /// <summary>
    /// When set, ParseVCardAsync sends the generated XML through WriteChunkAsync with direction 0
    /// and byte count 0, so the sink sees it as a Transfer event.
    /// </summary>
    internal bool DebugTrace; // passes the converted card data to the Transfer event
    /// <summary>
    /// Null when the sink does not implement IHttpEvents2; every event method checks for null
    /// before firing.
    /// </summary>
    private IHttpEvents2 events;

    /// <summary>
    /// DiscoverPrincipalAsync stores an absolute URL here, built from the request URL's root plus
    /// the href the server returned; it can also be set through the AddressbookHomeSet setting.
    /// </summary>
    private string addressbookHomeSet; // addressbook home
    /// <summary>
    /// This field and serverVersion come from the PRODID and VERSION lines of the last parsed card,
    /// and ResetResult clears both.
    /// </summary>
    private string serverProductId; // server product id
    private string serverVersion; // server version
    /// <summary>
    /// Goes into the xml:lang attribute of the addressbook-description in MKCOL bodies; an empty
    /// value is sent as "en".
    /// </summary>
    private string contentLanguage; // language of the addressbook description
    /// <summary>
    /// Set for each response in ParseResponseAsync, from the propstat status or, failing that, from
    /// the response-level status.
    /// </summary>
    private string resultStatus; // query result status
    /// <summary>
    /// addressLabels, impps, members and related each hold several card lines joined with "\n";
    /// SplitLines splits them again when the card is built, one card line per entry.
    /// </summary>
    private string addressLabels; // address labels
    private string agent; // agent
    /// <summary>
    /// For a StringTriple the first part is the element name, the second the value and the third
    /// the parameters joined with ";". A null triple means the property is absent, and
    /// WriteProperties skips it.
    /// </summary>
    private StringTriple anniversary; // anniversary date/time
    private StringTriple birthday; // birth date/time
    private string categories; // categories
    private string classification; // classification
    /// <summary>
    /// Holds the text that was last fetched, imported or received in a REPORT response, or the text
    /// produced by an export that had to be rebuilt.
    /// </summary>
    private string cardData; // item contents
    /// <summary>
    /// Replaced from the response's ETag field after a save or delete, and from the getetag
    /// property for each REPORT response.
    /// </summary>
    private string etag; // item ETag
    private string fullName; // full name of vCard object
    private string gender; // sex and gender identity
    private string geoLocation; // geo location referred to by a geo URI
    private string impps; // instant messaging addressing details
    private string kind; // what kind of entry person, organization, resource, etc.
    private string logo; // image or logo of organization
    private string mailer; // type of electronic mail software
    private string members; // members of a group
    private string nameParts; // last, first, middle, etc. names
    private string nickname; // given other or alias names
    private string note; // supplemental information or a comment
    private string organization; // name/units of organization
    private string productId; // product id written to the card
    private string publicKey; // public encryption key
    private string related; // persons with whom the object is related
    private string revisionTime; // revision time of the card
    private string role; // function or part played by the person
    private string sortString; // sortable part of the representation of the FN property
    private string sound; // sound
    private string timezone; // time zone
    private string title; // position or job
    private string uid; // unique identifier for the object
    private string contactUrl; // a url pointing to a resource representing the object
    private string version; // vCard version
    private string xmlData; // an XML representation of the object
    private StringTriple photo; // photo
    /// <summary>
    /// Drives BuildQueryBody: IsEnabled adds address-data to the requested properties, the
    /// description becomes a UID text-match, and the pair text becomes one prop-filter per key.
    /// </summary>
    private KeyValueParser query = new KeyValueParser();
    /// <summary>
    /// Filled by DiscoverPrincipalAsync with one DavPropertySet per address book;
    /// UpdateAddressbookAsync picks entries by index.
    /// </summary>
    private ObjectList addressbooks = new ObjectList(); // list of DavPropertySet objects for addressbooks
    private ObjectList addresses = new ObjectList(); // address properties
    private ObjectList emails = new ObjectList(); // email properties
    private ObjectList languages = new ObjectList(); // language properties of the card
    private ObjectList telephones = new ObjectList(); // telephone numbers
    /// <summary>
    /// An empty string means there is no cache. A non-empty value is sent or exported unchanged for
    /// as long as CanUseRawCard accepts it.
    /// </summary>
    private string rawCard = ""; // cached vCard content
    private ObjectList extendedProperties = new ObjectList(); // extra properties
    /// <summary>
    /// A copy of extendedProperties taken when rawCard was cached. CanUseRawCard compares the live
    /// list against it and treats a null value as an empty list.
    /// </summary>
    private ObjectList cachedExtendedProperties = new ObjectList();

    /// <summary>
    /// Runs StartupAsync to completion synchronously through SyncExtensions.WaitSync, so the
    /// namespaces are registered before the constructor returns.
    /// </summary>
    public CardDavClient(object sink, object state) : base(sink, state) {
      if (sink is IHttpEvents2) {
        events = (IHttpEvents2)sink;
      }
      SyncExtensions.WaitSync(StartupAsync());
    }
    private async Task StartupAsync() {
      // InterruptAsync repeats these steps so that a reset leaves the object in the state it had
      // just after construction.
      EnableBuffering(true);
      base._2(60); // set the timeout
      ResetMembers(); // initialize our top-level members
      addressbooks = new ObjectList();
      query = new KeyValueParser();
      // Registers the DAV, CardDAV and calendarserver namespaces with the D, C and CS prefixes;
      // the prefix getters and EnsureDavNamespace compare against these.
      await AddNamespaceAsync(DavPrefix, "DAV:").ConfigureAwait(false);
      await AddNamespaceAsync(CardDavPrefix, CardDavNamespace).ConfigureAwait(false);
      await AddNamespaceAsync(CalendarServerPrefix, CalendarServerNamespace).ConfigureAwait(false);

      contentLanguage = "";
      SetRangeOffset(0);
    }

    /// <summary>
    /// ParseVCardAsync raises this event once per parsed card, and ParseResponseAsync raises it
    /// directly for responses that carry no address data.
    /// </summary>
    public async Task FireContactDetailsAsync(string href, string status, string itemEtag, string data) {
      // Event: ContactDetails
      if (events != null) {
        await events.FireContactDetails(href, status, itemEtag, data, _NRH()).ConfigureAwait(false);
      }
    }
    public override async Task NotifyErrorAsync(int code, string description, System.Threading.CancellationToken token) {
      // Event: Error
      if (events != null) {
        await events.FireError(code, description, token).ConfigureAwait(false);
      }
    }
    /// <summary>
    /// Blocking counterpart of NotifyErrorAsync, for callers that cannot await; it waits on the
    /// sink's error task.
    /// </summary>
    public override void RaiseError(int code, string description) {
      if (events != null) {
        SyncExtensions.WaitSync(events.FireError(code, description, _NRH()));
      }
    }
    public override async Task WriteChunkAsync(int direction, long bytesTransferred, byte[] text, System.Threading.CancellationToken token) {
      // Event: Transfer
      if (events != null) {
        // Transfer is fired before the base class handles the chunk, so the sink sees the data
        // first; the third argument comes from _7GJ for the given direction.
        await events.FireTransfer(direction, bytesTransferred, _7GJ[direction]._zxe(bytesTransferred), text, token).ConfigureAwait(false);
      }
      await base.WriteChunkAsync(direction, bytesTransferred, text, token).ConfigureAwait(false);
    }
    public override async Task SendRequestAsync(string connectionEvent, int statusCode, string description, string extra, System.Threading.CancellationToken token) {
      // Event: ConnectionStatus
      if (events != null) {
        await events.FireConnectionStatus(connectionEvent, statusCode, description, token).ConfigureAwait(false);
      }
    }
    public override async Task ReportStatusAsync(int statusCode, string description) {
      // Event: Connected
      if (events != null) {
        await events.FireConnected(statusCode, description, _NRH()).ConfigureAwait(false);
      }
    }
    public override async Task ApplyCredentialsAsync(string field, string value, System.Threading.CancellationToken token) {
      // Event: Header
      if (events != null && _1TB == null) {
        await events.FireHeader(field, value, token).ConfigureAwait(false);
      }
    }
    public override async Task SendFlagsAsync(string location, bool[] accept, System.Threading.CancellationToken token) {
      // Event: Redirect
      if (events != null) {
        await events.FireRedirect(location, accept, token).ConfigureAwait(false);
      }
    }
    public override async Task ExecuteCommandAsync(string httpVersion, int statusCode, string description, System.Threading.CancellationToken token) {
      // Event: Status
      if (events != null) {
        await events.FireStatus(httpVersion, statusCode, description, token).ConfigureAwait(false);
      }
    }
    public override async Task WaitForReplyAsync(int direction, System.Threading.CancellationToken token) {
      // Event: StartTransfer
      if (events != null) {
        await events.FireStartTransfer(direction, token).ConfigureAwait(false);
      }
    }
    public override async Task ReadHeaderAsync(int direction, System.Threading.CancellationToken token)  {
      // Event: EndTransfer
      if (events != null) {
        await events.FireEndTransfer(direction, token).ConfigureAwait(false);
      }
    }
    public override async Task OpenConnectionAsync(string name, string value, string expires, string domain, string path, bool secure, System.Threading.CancellationToken token) {
      // Event: SetCookie
      if (events != null && _1TB == null) {
        await events.FireSetCookie(name, value, expires, domain, path, secure, token).ConfigureAwait(false);
      }
    }
    public override async Task SendResponseAsync(int statusCode, string description) {
      // Event: Disconnected
      await base.SendResponseAsync(statusCode, description).ConfigureAwait(false);
      if (events != null) {
        await events.FireDisconnected(statusCode, description, _NRH()).ConfigureAwait(false);
      }
    }
    public override async Task ExchangeAsync(int logLevel, string message, string logType, System.Threading.CancellationToken token) {
      // Event: Log
      if (events != null) {
        await events.FireLog(logLevel, message, logType, token).ConfigureAwait(false);
      }
    }
    /// <summary>
    /// Blocking counterpart of ExchangeAsync, for callers that cannot await.
    /// </summary>
    public override void RaiseLog(int logLevel, string message, string logType) {
      if (events != null) {
        SyncExtensions.WaitSync(events.FireLog(logLevel, message, logType, _NRH()));
      }
    }

    public KeyValueParser GetQuery() {
      return query;
    }
    public void SetQuery(KeyValueParser value) {
      query = value;
    }
    public ObjectList GetExtendedProperties() {
      return extendedProperties;
    }
    public ObjectList GetAddressbooks() {
      return addressbooks;
    }
    public StringTriple GetAnniversary() {
      return anniversary;
    }
    /// <summary>
    /// Every card-content setter clears rawCard first, so the next save or export rebuilds the card
    /// from fields. SetEtag does not clear it, because the ETag is not part of the card text.
    /// </summary>
    public void SetAnniversary(StringTriple value) {
      rawCard = "";
      anniversary = value;
    }
    public StringTriple GetBirthday() {
      return birthday;
    }
    public void SetBirthday(StringTriple value) {
      rawCard = "";
      birthday = value;
    }
    public string GetEtag() {
      return etag;
    }
    public void SetEtag(string value) {
      etag = value;
    }
    public string GetFullName() {
      return fullName;
    }
    public void SetFullName(string value) {
      rawCard = "";
      fullName = value;
    }
    public string GetGender() {
      return gender;
    }
    public void SetGender(string value) {
      rawCard = "";
      gender = value;
    }
    public string GetKind() {
      return kind;
    }
    public void SetKind(string value) {
      rawCard = "";
      kind = value;
    }
    public string GetNameParts() {
      return nameParts;
    }
    public void SetNameParts(string value) {
      rawCard = "";
      nameParts = value;
    }
    public string GetNickname() {
      return nickname;
    }
    public void SetNickname(string value) {
      rawCard = "";
      nickname = value;
    }
    public string GetNote() {
      return note;
    }
    public void SetNote(string value) {
      rawCard = "";
      note = value;
    }
    public string GetOrganization() {
      return organization;
    }
    public void SetOrganization(string value) {
      rawCard = "";
      organization = value;
    }
    public string GetRole() {
      return role;
    }
    public void SetRole(string value) {
      rawCard = "";
      role = value;
    }
    public string GetTitle() {
      return title;
    }
    public void SetTitle(string value) {
      rawCard = "";
      title = value;
    }
    public string GetUid() {
      return uid;
    }
    public void SetUid(string value) {
      rawCard = "";
      uid = value;
    }
    public string GetVersion() {
      return version;
    }
    public void SetVersion(string value) {
      rawCard = "";
      version = value;
    }
    public ObjectList GetAddresses() {
      return addresses;
    }
    public void SetAddresses(ObjectList value) {
      rawCard = "";
      addresses = value;
    }
    public ObjectList GetEmails() {
      return emails;
    }
    /// <summary>
    /// The email, language and telephone lists have no setters and are returned live; adding to
    /// them does not clear rawCard.
    /// </summary>
    public ObjectList GetLanguages() {
      return languages;
    }
    public ObjectList GetTelephones() {
      return telephones;
    }
    public StringTriple GetPhoto() {
      return photo;
    }
    public void SetPhoto(StringTriple value) {
      rawCard = "";
      photo = value;
    }

    /// <summary>
    /// Clears the raw cache and appends a triple of name and value with empty parameters.
    /// Duplicates are kept, and each is written in insertion order by WriteProperties.
    /// </summary>
    public async Task AddExtendedPropertyAsync(string name, string value) {
      rawCard = "";
      if (extendedProperties == null) {
        extendedProperties = new ObjectList();
      }
      extendedProperties.Add(new StringTriple(name, value));
    }
    /// <summary>
    /// Synchronous twin of AddExtendedPropertyAsync with the same steps.
    /// </summary>
    public void AddExtendedProperty(string name, string value) {
      rawCard = "";
      if (extendedProperties == null) {
        extendedProperties = new ObjectList();
      }
      extendedProperties.Add(new StringTriple(name, value));
    }
    /// <summary>
    /// Passes the arguments unchanged to CopyAsync.
    /// </summary>
    public async Task ApplyPropertyAsync(string source, string destination) {
      await CopyAsync(source, destination).ConfigureAwait(false);
    }
    /// <summary>
    /// Clears the previous result state and then sends MKCOL to url with a body built from the name
    /// and description.
    /// </summary>
    public async Task CreateAddressbookAsync(string url, string displayName, string description) {
      ResetResult();
      string body = BuildMkcolBody(displayName, description);
      await SendXmlAsync(url, "MKCOL", body).ConfigureAwait(false);
    }
    /// <summary>
    /// Sends the card to url. The body is the cached raw text when CanUseRawCard accepts it and a
    /// freshly built vCard otherwise. Afterwards the ETag is read from the response, so a later
    /// save can refer to the version just written.
    /// </summary>
    public async Task SaveCardAsync(string url) {
      ResetResult();
      ResetPreservingState();
      // Passes "text/vcard" to SetUserAgent before the request target is set from CreateRequest.
      SetUserAgent("text/vcard");
      SetRequestTargetBase(CreateRequest().ToText());
      // CanUseRawCard also discards the cache when the extended properties changed, so an edit
      // made through AddExtendedProperty forces a rebuild.
      if (CanUseRawCard()) {
        SetBody(StringUtil._SE(rawCard));
      }
      else {
        SetBody(StringUtil._SE(BuildVCard()));
      }
      base.NavigateTo(url);
      // The request is sent through RespondToChallengeAsync with the argument 5.
      await base.RespondToChallengeAsync(5).ConfigureAwait(false);
      // If the response has no ETag field, the stored ETag becomes empty.
      UpdateEtag();
    }
    public async Task DeleteResourceAsync(string url) {
      await DeleteAsync2(url).ConfigureAwait(false);
    }
    /// <summary>
    /// Differs from DeleteResourceAsync only in the UpdateEtag call that follows the delete.
    /// </summary>
    public async Task DeleteCardAsync(string url) {
      await DeleteAsync2(url).ConfigureAwait(false);
      UpdateEtag();
    }
    /// <summary>
    /// Returns the cached raw text while it is still valid; before returning, it checks for
    /// BEGIN:VCARD (error 704) and caches the text again to refresh the extended-property snapshot.
    /// Otherwise it builds the card from fields and stores it in cardData. The built text is not
    /// cached in rawCard.
    /// </summary>
    public async Task<string> ExportVCardAsync() {
      if (CanUseRawCard()) {
        string marker = "BEGIN:VCARD";
        if (rawCard.IndexOf(marker, StringComparison.Ordinal) == -1) {
          throw new MailException(MissingVcardError, "Unable to export this item. Missing BEGIN:VCARD.");
        }
        CacheRawCard(rawCard);
        return rawCard;
      }
      cardData = BuildVCard();
      return cardData;
    }
    /// <summary>
    /// Synchronous twin of ExportVCardAsync with the same steps and error.
    /// </summary>
    public string ExportVCard() {
      if (CanUseRawCard()) {
        string marker = "BEGIN:VCARD";
        if (rawCard.IndexOf(marker, StringComparison.Ordinal) == -1) {
          throw new MailException(MissingVcardError, "Unable to export this item. Missing BEGIN:VCARD.");
        }
        CacheRawCard(rawCard);
        return rawCard;
      }
      cardData = BuildVCard();
      return cardData;
    }
    private void UpdateEtag() {
      // Looks up the field named "ETag" in ResponseCookies.
      Directive field = HeaderBlock.FindField(ResponseCookies, "ETag");
      if (field == null) {
        SetEtag("");
        return;
      }
      SetEtag(field.GetValue());
    }
    /// <summary>
    /// Sends an OPTIONS request to url after clearing card and result state.
    /// </summary>
    public async Task ProbeAsync(string url) {
      ResetMembers();
      ResetPreservingState();

      base.NavigateTo(url);
      SetVerb("OPTIONS");
      SetRequestTargetBase(CreateRequest().ToText());

      try {
        await DiscardBytesAsync(1).ConfigureAwait(false);
      }
      finally {
        SetVerb("");
      }
    }
    /// <summary>
    /// Sends an addressbook-query REPORT and parses the multistatus reply; ContactDetails fires
    /// once per response.
    /// </summary>
    public async Task SearchAsync(string url) {
      ResetMembers();

      int depth = GetDepth();
      try {
        // The REPORT is sent with depth 2. The caller's depth is restored in finally before the
        // response is parsed, on success and on failure alike.
        SetDepth(2);
        await SendXmlAsync(url, "REPORT", BuildQueryBody()).ConfigureAwait(false);
      }
      finally {
        SetDepth(depth);
      }
      await ParseResponseAsync(url).ConfigureAwait(false);
    }
    /// <summary>
    /// Fields are reset first, so nothing from a previous card survives. The response body is
    /// decoded with StringUtil._JM and stored in cardData, which ParseVCardAsync later caches as
    /// the raw text.
    /// </summary>
    public async Task FetchCardAsync(string url) {
      ResetMembers();
      await GetAsync(url).ConfigureAwait(false);
      cardData = StringUtil._JM(GetRequestBody());

      await ParseVCardAsync(cardData).ConfigureAwait(false);
    }
    /// <summary>
    /// Parses text that the caller supplies, with no network request; the text becomes cardData and
    /// therefore the raw cache.
    /// </summary>
    public async Task ImportVCardAsync(string text) {
      ResetMembers();
      cardData = text;
      await ParseVCardAsync(text).ConfigureAwait(false);
    }
    /// <summary>
    /// Makes three requests. The first asks url for current-user-principal. The second asks that
    /// principal for addressbook-home-set. The third lists the home set at depth 2 and keeps each
    /// response whose resourcetype contains an addressbook element. The caller's property list and
    /// depth are saved first and restored in finally.
    /// </summary>
    public async Task DiscoverPrincipalAsync(string url) {
      ObjectList savedProperties = new ObjectList();
      ObjectList properties = GetPropertyList();
      XPathHelper helper = new XPathHelper();
      DocumentLoader doc = new DocumentLoader(events, new object());
      doc.SetBuildDom(true);
      int depth = GetDepth();
      for (int i = 0; i < properties.Count; i++) {
        savedProperties.Add(properties[i]);
      }
      try {
        // ask for the current-user-principal first
        properties.Clear();
        properties.Add(new DavProperty("current-user-principal"));
        await FindPropertiesAsync(url).ConfigureAwait(false);
        await doc.WriteTagAsync(StringUtil._JM(GetRequestBody())).ConfigureAwait(false);
        // The href read here is treated as a path and joined to the root of url in the next
        // lookup.
        string principal = helper._43C(doc, "/multistatus/response/propstat/prop/current-user-principal/href");

        // then for the addressbook-home-set of that principal
        properties.Clear();
        DavProperty property = new DavProperty(CardDavNamespace, "addressbook-home-set");
        properties.Add(property);
        // CombineUri keeps only the scheme and host of url and puts the principal path after them,
        // so the path of url itself is dropped.
        await FindPropertiesAsync(CombineUri(url, principal)).ConfigureAwait(false);
        // The same DocumentLoader is used for every response; ReadAllAsync and SetBuildDom(true)
        // are called on it before the next body is written in.
        await doc.ReadAllAsync().ConfigureAwait(false);
        doc.SetBuildDom(true);
        await doc.WriteTagAsync(StringUtil._JM(GetRequestBody())).ConfigureAwait(false);

        string homeSet = helper._43C(doc, "/multistatus/response/propstat/prop/addressbook-home-set/href");
        addressbookHomeSet = CombineUri(url, homeSet);

        // restore default properties
        properties.Clear();
        for (int i = 0; i < savedProperties.Count; i++) {
          properties.Add(savedProperties[i]);
        }
        // depth 2 requests the addressbook dir and each child
        SetDepth(2);
        // Default properties: resourcetype, displayname, getctag, addressbook-description and
        // max-resource-size.
        if (properties.Count == 0) {
          property = new DavProperty("", "resourcetype");
          properties.Add(property);
          property = new DavProperty("", "displayname");
          properties.Add(property);
          property = new DavProperty(CalendarServerNamespace, "getctag");
          properties.Add(property);
          property = new DavProperty(CardDavNamespace, "addressbook-description");
          properties.Add(property);
          property = new DavProperty(CardDavNamespace, "max-resource-size");
          properties.Add(property);
        }
        await FindPropertiesAsync(addressbookHomeSet).ConfigureAwait(false);
        await doc.ReadAllAsync().ConfigureAwait(false);
        doc.SetBuildDom(true);
        await doc.WriteTagAsync(StringUtil._JM(GetRequestBody())).ConfigureAwait(false);

        // build addressbooks list
        addressbooks.Clear();
        if (!doc.HasXPathMatch("/multistatus")) {
          // A third response without a multistatus root gives error 202.
          throw new MailException(202, "Invalid response received");
        }
        doc.ValidateXPath("/multistatus");
        // The count is taken at the multistatus node, and the responses are addressed with 1-based
        // XPath indexes.
        int count = doc.GetNodeDepth();
        for (int i = 1; i <= count; i++) {
          if (doc.HasXPathMatch("/multistatus/response[" + i.ToString() + "]/propstat/prop/resourcetype/addressbook")) {
            DavPropertySet book = new DavPropertySet();
            // ResolveHref joins hrefs that start with "/" to the root of url and keeps any other
            // href as it is.
            book.AddPair("href", ResolveHref(url, helper._43C(doc, "/multistatus/response[" + i.ToString() + "]/href")));
            doc.ValidateXPath("/multistatus/response[" + i.ToString() + "]/propstat/prop");
            ObjectList elements = doc.GetElements();
            for (int j = 0; j < elements.Count; j++) {
              XmlNode node = (XmlNode)elements[j];
              // Only leaf elements become pairs, keyed by local name. resourcetype has the
              // addressbook child, so it is not stored as a pair.
              if (node.CountChildren() <= 0) {
                book.AddPair(node.GetLocalName(), node.GetContent());
              }
            }
            addressbooks.Add(book);
          }
        }
      } finally {
        // restore default properties
        properties.Clear();
        for (int i = 0; i < savedProperties.Count; i++) {
          properties.Add(savedProperties[i]);
        }
        SetDepth(depth);
      }
    }
    /// <summary>
    /// Passes the arguments unchanged to MoveAsync.
    /// </summary>
    public async Task RequestAsync(string source, string destination) {
      await MoveAsync(source, destination).ConfigureAwait(false);
    }
    /// <summary>
    /// After the base interrupt, this resets buffering, address books, card fields, query and
    /// namespaces to the same state as StartupAsync.
    /// </summary>
    public override async Task InterruptAsync() {
      await base.InterruptAsync().ConfigureAwait(false);
      EnableBuffering(true);
      base._2(60);
      addressbooks = new ObjectList();
      ResetMembers();
      query = new KeyValueParser();
      await AddNamespaceAsync(DavPrefix, "DAV:").ConfigureAwait(false);
      await AddNamespaceAsync(CardDavPrefix, CardDavNamespace).ConfigureAwait(false);
      await AddNamespaceAsync(CalendarServerPrefix, CalendarServerNamespace).ConfigureAwait(false);
      contentLanguage = "";

      SetRangeOffset(0);
    }
    /// <summary>
    /// Sends the display name and description of addressbooks[index] to url through
    /// PatchPropertiesAsync. An index outside 0 to Count-1 gives error 202. Each value is sent only
    /// when StringUtil._Hch is false for it.
    /// </summary>
    public async Task UpdateAddressbookAsync(string url, int index) {
      ResetResult();
      if (index < 0 || index >= addressbooks.Count) {
        throw new MailException(202, "Invalid Addressbook index");
      }
      DavPropertySet book = (DavPropertySet)addressbooks[index];
      // The shared property list is cleared before and after the request (the latter in finally),
      // so these entries do not leak into later requests.
      ClearProperties();
      try {
        if (!StringUtil._Hch(book.GetDisplayName())) {
          DavProperty name = new DavProperty("displayname");
          // Both properties are added with order 1 and with their value passed to SetReference.
          name.SetOrder(1);
          name.SetReference(book.GetDisplayName());
          AddProperty(name);
        }
        if (!StringUtil._Hch(book.GetAddressbookDescription())) {
          DavProperty description = new DavProperty(CardDavNamespace, "addressbook-description");
          description.SetOrder(1);
          description.SetReference(book.GetAddressbookDescription());
          AddProperty(description);
        }
        await PatchPropertiesAsync(url).ConfigureAwait(false);
      } finally {
        ClearProperties();
      }
    }
    /// <summary>
    /// Same as SaveCardAsync.
    /// </summary>
    public async Task SaveCardWithBodyAsync(string url) {
      await SaveCardAsync(url).ConfigureAwait(false);
    }
    /// <summary>
    /// Handles named settings. When entry.IsFlag() is true the current value is returned; otherwise
    /// the value is stored and an empty string returned. Keys that change card content clear
    /// rawCard. AddressbookHomeSet, ServerVersion, ServerProductId, DebugTrace, AuthScheme and
    /// Depth do not clear it. Unknown keys go to the base class.
    /// </summary>
    protected internal override async Task<string> HandleRequestAsync(ConfigEntry entry) {
      if (entry.KeyEquals("AddressbookHomeSet")) {
        if (entry.IsFlag()) {
          return addressbookHomeSet;
        }
        addressbookHomeSet = entry.GetValue();
        return "";
      }
      if (entry.KeyEquals("AddressLabels")) {
        if (entry.IsFlag()) {
          return addressLabels;
        }
        addressLabels = entry.GetValue();
        rawCard = "";
        return "";
      }
      if (entry.KeyEquals("Agent")) {
        if (entry.IsFlag()) {
          return agent;
        }
        agent = entry.GetValue();
        rawCard = "";
        return "";
      }
      if (entry.KeyEquals("Categories")) {
        if (entry.IsFlag()) {
          return categories;
        }
        categories = entry.GetValue();
        rawCard = "";
        return "";
      }
      if (entry.KeyEquals("Classification")) {
        if (entry.IsFlag()) {
          return classification;
        }
        classification = entry.GetValue();
        rawCard = "";
        return "";
      }
      if (entry.KeyEquals("ContactURL")) {
        if (entry.IsFlag()) {
          return contactUrl;
        }
        contactUrl = entry.GetValue();
        rawCard = "";
        return "";
      }
      if (entry.KeyEquals("GeoLocation")) {
        if (entry.IsFlag()) {
          return geoLocation;
        }
        geoLocation = entry.GetValue();
        rawCard = "";
        return "";
      }
      if (entry.KeyEquals("IMPPs")) {
        if (entry.IsFlag()) {
          return impps;
        }
        impps = entry.GetValue();
        rawCard = "";
        return "";
      }
      if (entry.KeyEquals("Logo")) {
        if (entry.IsFlag()) {
          return logo;
        }
        logo = entry.GetValue();
        rawCard = "";
        return "";
      }
      if (entry.KeyEquals("Mailer")) {
        if (entry.IsFlag()) {
          return mailer;
        }
        mailer = entry.GetValue();
        rawCard = "";

        return "";
      }
      if (entry.KeyEquals("Member")) {
        if (entry.IsFlag()) {
          return members;
        }
        members = entry.GetValue();
        rawCard = "";
        return "";
      }
      if (entry.KeyEquals("Related")) {
        if (entry.IsFlag()) {
          return related;
        }
        related = entry.GetValue();
        rawCard = "";
        return "";
      }
      if (entry.KeyEquals("PublicKey")) {
        if (entry.IsFlag()) {
          return publicKey;
        }
        publicKey = entry.GetValue();
        rawCard = "";

        return "";
      }
      if (entry.KeyEquals("RevisionTime")) {
        if (entry.IsFlag()) {
          return revisionTime;
        }
        revisionTime = entry.GetValue();
        rawCard = "";

        return "";
      }
      if (entry.KeyEquals("SortString")) {
        if (entry.IsFlag()) {
          return sortString;
        }
        sortString = entry.GetValue();
        rawCard = "";
        return "";
      }
      if (entry.KeyEquals("Sound")) {
        if (entry.IsFlag()) {
          return sound;
        }
        sound = entry.GetValue();
        rawCard = "";
        return "";
      }
      if (entry.KeyEquals("Timezone")) {
        if (entry.IsFlag()) {
          return timezone;
        }
        timezone = entry.GetValue();
        rawCard = "";
        return "";
      }
      if (entry.KeyEquals("XML")) {
        if (entry.IsFlag()) {
          return xmlData;
        }
        xmlData = entry.GetValue();
        rawCard = "";
        return "";
      }
      if (entry.KeyEquals("FullRequest")) {
        // Read-only: decodes bodyBuffer and responseHeaders._yoC() and joins them; a set attempt
        // also returns this text.
        return StringUtil._JM(bodyBuffer) + StringUtil._JM(responseHeaders._yoC());
      }
      if (entry.KeyEquals("FullResponse")) {
        // Read-only: the status line, the raw data and the decoded body, separated by CRLF.
        return GetStatusLine() + "\r\n" + GetRawData() + "\r\n" + StringUtil._JM(GetRequestBody());
      }
      if (entry.KeyEquals("ServerVersion")) {
        if (entry.IsFlag()) {
          return serverVersion;
        }
        serverVersion = entry.GetValue();
        return "";
      }
      if (entry.KeyEquals("ProductId")) {
        if (entry.IsFlag()) {
          return productId;
        }
        productId = entry.GetValue();
        rawCard = "";
        return "";
      }
      if (entry.KeyEquals("ServerProductId")) {
        if (entry.IsFlag()) {
          return serverProductId;
        }
        serverProductId = entry.GetValue();
        return "";
      }
      if (entry.KeyEquals("DebugTrace")) {
        if (entry.IsFlag()) {
          return DebugTrace ? "True" : "False";
        }
        DebugTrace = entry.GetBool();
        return "";
      }
      if (entry.KeyEquals("AuthScheme")) {
        if (entry.IsFlag()) {
          int scheme = GetAuthScheme();
          return scheme.ToString() ?? "";
        }
        SetAuthScheme(entry.GetInt());
        return "";
      }
      if (entry.KeyEquals("StatusLine")) {
        // Read-only; a set attempt falls through the remaining checks and reaches the base class.
        if(entry.IsFlag()) {
          return GetStatusLine();
        }
      }
      if (entry.KeyEquals("Depth")) {
        if (entry.IsFlag()) {
          int depth = GetDepth();
          return depth.ToString() ?? "";
        }
        SetDepth(entry.GetInt());
        return "";
      }
      return await base.HandleRequestAsync(entry).ConfigureAwait(false);
    }

    /// <summary>
    /// Parses a REPORT reply. An empty body reports 701 and returns without an exception. Otherwise
    /// the root must contain "multistatus", and each response is loaded into the card fields and
    /// raised as one ContactDetails event.
    /// </summary>
    private async Task ParseResponseAsync(string url) {
      if (GetRequestBody().Length == 0) {
        await SendHeaderAsync(AddressbookEmptyError, "Addressbook is empty.", _NRH()).ConfigureAwait(false);
        return;
      }
      XPathHelper helper = new XPathHelper();
      DocumentLoader doc = new DocumentLoader(events, new object());
      doc.SetBuildDom(true);
      doc.SetCollectText(true);
      await doc.WriteTagAsync(StringUtil._JM(GetRequestBody())).ConfigureAwait(false);
      doc.ValidateXPath("/");
      // check for allowed root elements
      if (doc.GetNodeValue().IndexOf("multistatus", StringComparison.Ordinal) == -1) {
        throw new MailException(UnrecognizedResponseError, "Unrecognized response.");
      }
      int count = doc.GetNodeDepth();
      for (int i = 0; i < count; i++) {
        // Fields are reset for each response so that one card's values do not carry into the next.
        // ResetMembers also clears the URL and ETag, which is why they are set after it.
        ResetMembers();
        NavigateTo(ResolveHref(url, helper._qEG(doc, "/multistatus/[%i]/href", i)));
        resultStatus = helper._qEG(doc, "/multistatus/[%i]/propstat/status", i);
        SetEtag(helper._qEG(doc, "/multistatus/[%i]/propstat/prop/getetag", i));
        cardData = helper._qEG(doc, "/multistatus/[%i]/propstat/prop/address-data", i);
        // When the propstat has no status, the status at the response level is used instead.
        if (resultStatus.Length == 0) {
          resultStatus = helper._qEG(doc, "/multistatus/[%i]/status", i);
        }
        // Responses that carry card data go through ParseVCardAsync, which fires ContactDetails
        // itself. Responses without card data fire it here with empty data, so either way each
        // response raises the event once.
        if (cardData.Length > 0) {
          await ParseVCardAsync(cardData).ConfigureAwait(false);
        }
        else {
          await FireContactDetailsAsync(GetCurrentUrl(), resultStatus, GetEtag(), cardData).ConfigureAwait(false);
        }
        await FinishAsync().ConfigureAwait(false);
      }
    }
    /// <summary>
    /// Converts the vCard text to XML, loads it and fills the fields. A missing VERSION falls back
    /// to "4.0". Callers reset the fields first, because ReadProperties appends to the lists
    /// instead of replacing them.
    /// </summary>
    private async Task ParseVCardAsync(string text) {
      string xml = ConvertToXml(text);

      if (DebugTrace) {
        await WriteChunkAsync(0, 0, StringUtil._SE(xml), _NRH()).ConfigureAwait(false);
      }

      DocumentLoader doc = new DocumentLoader(events, new object());
      doc.SetCollectText(true);
      doc.SetBuildDom(true);
      await doc.WriteTagAsync(xml).ConfigureAwait(false);

      XPathHelper helper = new XPathHelper();
      serverProductId = helper._43C(doc, "/VCARD/PRODID");
      serverVersion = helper._43C(doc, "/VCARD/VERSION");
      version = helper._43C(doc, "/VCARD/VERSION");
      if (version.Length == 0) { // default at the least
        version = Version2;
      }
      ReadProperties(doc, "/VCARD");
      // Caching has to come after ReadProperties: its setters clear rawCard, and the snapshot must
      // contain the X- properties just read, so that an unedited card is sent back unchanged.
      CacheRawCard(cardData);

      await FireContactDetailsAsync(GetCurrentUrl(), resultStatus, GetEtag(), cardData).ConfigureAwait(false);
    }
    /// <summary>
    /// Reads the element at the current position: first is the element name, second its inner text,
    /// third its attributes as "A=1;B=2". With no attributes the third part is empty.
    /// </summary>
    private static StringTriple ReadTriple(DocumentLoader doc) {
      StringTriple triple = new StringTriple();
      triple.SetFirst(doc.GetNodeValue());
      triple.SetSecond(doc.GetNodeInnerText());
      string parameters = "";
      for (int i = 0; i < doc.GetAttributeCount(); i++) {
        parameters += i == 0 ? "" : ";";
        parameters = parameters + doc.GetAttributeName(i) + "=" + doc.GetAttributeValue(i);
      }
      triple.SetThird(parameters);
      return triple;
    }
    private void ReadProperties(DocumentLoader doc, string path) {
      XPathHelper helper = new XPathHelper();
      // Two passes follow: single-valued properties are read by path, and then the numbered
      // children are scanned for properties that can repeat.
      doc.ValidateXPath(path);
      // standard VCARD fields
      SetUid(helper._eSI(doc, path, "/UID"));
      SetFullName(helper._eSI(doc, path, "/FN"));
      SetGender(helper._eSI(doc, path, "/GENDER"));
      SetKind(helper._eSI(doc, path, "/KIND"));
      SetNameParts(helper._eSI(doc, path, "/N"));
      SetNickname(helper._eSI(doc, path, "/NICKNAME"));
      SetNote(helper._eSI(doc, path, "/NOTE"));
      SetOrganization(helper._eSI(doc, path, "/ORG"));
      SetRole(helper._eSI(doc, path, "/ROLE"));
      SetTitle(helper._eSI(doc, path, "/TITLE"));
      // GetQuotedValue keeps the parameters in front of the value. An AGENT element with
      // attributes A=1 and B=2 and text t gives ";A=1;B=2:t", which WriteUriProperty writes back
      // as "AGENT;A=1;B=2:t".
      agent = GetQuotedValue(doc, path + "/AGENT");
      categories = helper._eSI(doc, path, "/CATEGORIES");
      classification = helper._eSI(doc, path, "/CLASS");
      geoLocation = helper._eSI(doc, path, "/GEO");
      logo = GetQuotedValue(doc, path + "/LOGO");
      mailer = helper._eSI(doc, path, "/MAILER");
      productId = helper._eSI(doc, path, "/PRODID");
      publicKey = GetQuotedValue(doc, path + "/KEY");
      revisionTime = helper._eSI(doc, path, "/REV");
      sortString = helper._eSI(doc, path, "/SORT-STRING");
      sound = GetQuotedValue(doc, path + "/SOUND");
      timezone = GetQuotedValue(doc, path + "/TZ");
      contactUrl = helper._eSI(doc, path, "/URL");
      xmlData = helper._eSI(doc, path, "/XML");
      // TrySelectXPath moves the loader onto the element, and ReadTriple then reads from that
      // position.
      if (doc.TrySelectXPath(path + "/ANNIVERSARY")) {
        SetAnniversary(ReadTriple(doc));
      }
      if (doc.TrySelectXPath(path + "/BDAY")) {
        SetBirthday(ReadTriple(doc));
      }
      if (doc.TrySelectXPath(path + "/PHOTO")) {
        SetPhoto(ReadTriple(doc));
      }
      // go through the child entries, which are numbered from 1
      doc.ValidateXPath(path);
      {
        int count = doc.GetNodeDepth();
        for (int i = 1; i <= count; i++) {
          doc.ValidateXPath(path + "/[" + i.ToString() + "]");
          // ADR, EMAIL, LANG and TEL elements are each appended to their list as a triple, in
          // document order.
          if (doc.GetNodeValue().Equals("ADR")) {
            GetAddresses().Add(ReadTriple(doc));
          }
          else if (doc.GetNodeValue().Equals("EMAIL")) {
            GetEmails().Add(ReadTriple(doc));
          }
          else if (doc.GetNodeValue().Equals("LANG")) {
            GetLanguages().Add(ReadTriple(doc));
          }
          else if (doc.GetNodeValue().Equals("TEL")) {
            GetTelephones().Add(ReadTriple(doc));
          }
          else if (doc.GetNodeValue().Equals("LABEL")) {
            // Repeated lines are joined with "\n"; two LABEL elements with values a and b give
            // "a\nb".
            addressLabels = addressLabels + (addressLabels.Length == 0 ? "" : "\n") + ReadQuotedProperty(doc);
          }
          else if (doc.GetNodeValue().Equals("IMPP")) {
            impps = impps + (impps.Length == 0 ? "" : "\n") + ReadQuotedProperty(doc);
          }
          else if (doc.GetNodeValue().Equals("MEMBER")) {
            members = members + (members.Length == 0 ? "" : "\n") + ReadQuotedProperty(doc);
          }
          else if (doc.GetNodeValue().Equals("RELATED")) {
            related = related + (related.Length == 0 ? "" : "\n") + ReadQuotedProperty(doc);
          }
          else if (doc.GetNodeValue().StartsWith("X-", StringComparison.Ordinal)) {
            GetExtendedProperties().Add(ReadTriple(doc));
          }
        }
      }
    }
    /// <summary>
    /// Returns "D:" unless a registered DAV namespace has a non-empty prefix other than "D"; if
    /// several match, the last one wins. A prefix "d2" gives "d2:".
    /// </summary>
    protected internal override string GetNamespacePrefix() {
      // use the user's DAV prefix if one is set
      string prefix = "D:";
      for (int i = 0; i < xmlNamespaces.Count; i++) {
        XmlNamespace ns = (XmlNamespace)xmlNamespaces[i];
        if (ns.GetUri().Equals(DavNamespace) && ns.GetPrefix().Length > 0 && !ns.GetPrefix().Equals(DavPrefix)) {
          prefix = ((XmlNamespace)xmlNamespaces[i]).GetPrefix() + ":";
        }
      }
      return prefix;
    }
    private string GetCardDavPrefix() {
      // use the user's CardDAV prefix if one is set
      string prefix = "C:";
      for (int i = 0; i < xmlNamespaces.Count; i++) {
        XmlNamespace ns = (XmlNamespace)xmlNamespaces[i];
        if (ns.GetUri().Equals(CardDavNamespace) && ns.GetPrefix().Length > 0 && !ns.GetPrefix().Equals(CardDavPrefix)) {
          prefix = ((XmlNamespace)xmlNamespaces[i]).GetPrefix() + ":";
        }
      }
      return prefix;
    }
    /// <summary>
    /// Gives default prefixes to the known namespaces that were registered without one, and adds
    /// any of the three that are missing, so that requests can declare all three.
    /// </summary>
    protected internal override void EnsureDavNamespace() {
      bool hasDav = false, hasCardDav = false, hasCalendarServer = false;
      for (int i = 0; i < xmlNamespaces.Count; i++) {
        XmlNamespace ns = (XmlNamespace)xmlNamespaces[i];
        if (DavNamespace.Equals(ns.GetUri())) {
          if (StringUtil._Hch(ns.GetPrefix())) { // no prefix, use the default one
            ns.SetPrefix(DavPrefix);
          }
          hasDav = true;
        }
        if (CardDavNamespace.Equals(ns.GetUri())) {
          if (StringUtil._Hch(ns.GetPrefix())) {
            ns.SetPrefix(CardDavPrefix);
          }
          hasCardDav = true;
        }
        if (CalendarServerNamespace.Equals(ns.GetUri())) {
          if (StringUtil._Hch(ns.GetPrefix())) {
            ns.SetPrefix(CalendarServerPrefix);
          }
          hasCalendarServer = true;
        }
      }
      if (!hasDav) {
        xmlNamespaces.Add(new XmlNamespace(DavNamespace, DavPrefix));
      }
      if (!hasCardDav) {
        xmlNamespaces.Add(new XmlNamespace(CardDavNamespace, CardDavPrefix));
      }
      if (!hasCalendarServer) {
        xmlNamespaces.Add(new XmlNamespace(CalendarServerNamespace, CalendarServerPrefix));
      }

    }

    /// <summary>
    /// Writes BEGIN, PRODID and VERSION, then the properties, then END. Each line ends with _6Li,
    /// and empty values produce no line.
    /// </summary>
    private string BuildVCard() {
      TextBuffer buffer = new TextBuffer();

      WriteBegin(buffer);
      WriteProperties(buffer);
      WriteEnd(buffer);

      return buffer._3aF();
    }
    private void WriteBegin(TextBuffer buffer) {
      // As a side effect, passes "text/vcard" to SetUserAgent again, so building a card for export
      // also changes this request setting.
      base.SetUserAgent("text/vcard");
      WriteProperty(buffer, "BEGIN", "VCARD");
      WriteProperty(buffer, "PRODID", productId);
      WriteProperty(buffer, "VERSION", version);
    }
    /// <summary>
    /// The order of output is fixed and does not follow the order of the parsed input. For triples
    /// the second part is written as the value and the third as the parameters; the first part is
    /// used only for extended properties.
    /// </summary>
    private void WriteProperties(TextBuffer buffer) {
      WriteProperty(buffer, "UID", GetUid());
      if (GetAnniversary() != null)
      {
        WritePropertyWithParams(buffer, "ANNIVERSARY", GetAnniversary().GetSecond(), GetAnniversary().GetThird());
      }
      if (GetBirthday() != null)
      {
        WritePropertyWithParams(buffer, "BDAY", GetBirthday().GetSecond(), GetBirthday().GetThird());
      }
      WriteProperty(buffer, "FN", GetFullName());
      WriteProperty(buffer, "GENDER", GetGender());
      WriteProperty(buffer, "KIND", GetKind());
      WriteProperty(buffer, "N", GetNameParts());
      WriteProperty(buffer, "NICKNAME", GetNickname());
      WriteProperty(buffer, "NOTE", GetNote());
      WriteProperty(buffer, "ORG", GetOrganization());
      WriteProperty(buffer, "ROLE", GetRole());
      WriteProperty(buffer, "TITLE", GetTitle());
      if (GetPhoto() != null)
      {
        WritePropertyWithParams(buffer, "PHOTO", GetPhoto().GetSecond(), GetPhoto().GetThird());
      }
      WriteUriProperty(buffer, "AGENT", agent);
      WriteProperty(buffer, "CATEGORIES", categories);
      WriteProperty(buffer, "CLASS", classification);
      WriteProperty(buffer, "GEO", geoLocation);
      WriteUriProperty(buffer, "LOGO", logo);
      WriteProperty(buffer, "MAILER", mailer);
      WriteUriProperty(buffer, "KEY", publicKey);
      WriteProperty(buffer, "REV", revisionTime);
      WriteProperty(buffer, "SORT-STRING", sortString);
      WriteUriProperty(buffer, "SOUND", sound);
      WriteUriProperty(buffer, "TZ", timezone);
      WriteProperty(buffer, "URL", contactUrl);
      WriteProperty(buffer, "XML", xmlData);
      ObjectList list = GetAddresses();
      for (int i = 0; i < list.Count; i++)
      {
        StringTriple item = (StringTriple)list[i];
        WritePropertyWithParams(buffer, "ADR", item.GetSecond(), item.GetThird());
      }
      list = GetEmails();
      for (int i = 0; i < list.Count; i++)
      {
        StringTriple item = (StringTriple)list[i];
        WritePropertyWithParams(buffer, "EMAIL", item.GetSecond(), item.GetThird());
      }
      list = GetLanguages();
      for (int i = 0; i < list.Count; i++)
      {
        StringTriple item = (StringTriple)list[i];
        WritePropertyWithParams(buffer, "LANG", item.GetSecond(), item.GetThird());
      }
      list = GetTelephones();
      for (int i = 0; i < list.Count; i++)
      {
        StringTriple item = (StringTriple)list[i];
        WritePropertyWithParams(buffer, "TEL", item.GetSecond(), item.GetThird());
      }
      // Each joined field becomes one line per entry. Entries that come out empty are skipped by
      // the length check in WriteUriProperty.
      list = SplitLines(addressLabels);
      for (int i = 0; i < list.Count; i++)
      {
        WriteUriProperty(buffer, "LABEL", (string)list[i]);
      }
      list = SplitLines(impps);
      for (int i = 0; i < list.Count; i++)
      {
        WriteUriProperty(buffer, "IMPP", (string)list[i]);
      }
      list = SplitLines(members);
      for (int i = 0; i < list.Count; i++)
      {
        WriteUriProperty(buffer, "MEMBER", (string)list[i]);
      }
      list = SplitLines(related);
      for (int i = 0; i < list.Count; i++)
      {
        WriteUriProperty(buffer, "RELATED", (string)list[i]);
      }

      for (int i = 0; i < extendedProperties.Count; i++)
      {
        StringTriple item = (StringTriple)extendedProperties[i];
        // For extended properties the stored name, such as one beginning with "X-", becomes the
        // line's property name.
        WritePropertyWithParams(buffer, item.GetFirst(), item.GetSecond(), item.GetThird());
      }
    }
    private void WriteEnd(TextBuffer buffer) {
      WriteProperty(buffer, "END", "VCARD");
    }
    /// <summary>
    /// Clears only the result of the last request and the current URL; the card fields stay
    /// untouched.
    /// </summary>
    private void ResetResult() {
      etag = "";
      cardData = "";
      resultStatus = "";
      serverProductId = "";
      serverVersion = "";
      NavigateTo("");
    }
    /// <summary>
    /// Puts every card field back to its default: empty strings, new lists, null triples, version
    /// "4.0" and the default product id. It ends with ResetResult. Clearing rawCard is enough to
    /// invalidate the cache, because CanUseRawCard then clears the snapshot as well.
    /// </summary>
    private void ResetMembers() {
      extendedProperties = new ObjectList();
      rawCard = "";
      version = Version2;
      productId = DefaultProductId;
      addressLabels = "";
      agent = "";
      anniversary = null;
      birthday = null;
      categories = "";
      classification = "";
      cardData = "";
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
      telephones = new ObjectList();
      photo = null;
      ResetResult();
    }
    private void ResetRawCard() {
      rawCard = "";
      cachedExtendedProperties = null;
    }
    /// <summary>
    /// Null or empty text clears the cache. Otherwise copies of the current extended properties are
    /// stored next to the text, so that later edits to them can be detected.
    /// </summary>
    private void CacheRawCard(string text) {
      if (text == null || text.Length == 0) {
        ResetRawCard();
        return;
      }

      cachedExtendedProperties = new ObjectList();
      for (int i = 0; extendedProperties != null && i < extendedProperties.Count; i++) {
        cachedExtendedProperties.Add(StringTriple.CopyOf(extendedProperties[i]));
      }

      rawCard = text;
    }
    /// <summary>
    /// Returns true only if rawCard is non-empty and the live extended properties match the
    /// snapshot in count and element by element. Any mismatch also clears the cache. For example, a
    /// snapshot of one X- entry against two live entries returns false, and BuildVCard is used
    /// instead.
    /// </summary>
    private bool CanUseRawCard() {
      if (rawCard != null && rawCard.Length > 0) {
        ObjectList current = extendedProperties;
        ObjectList cached = cachedExtendedProperties;
        if (current == null) {
          current = new ObjectList();
        }
        if (cached == null) {
          cached = new ObjectList();
        }
        if (current.Count != cached.Count) {
          ResetRawCard();
          return false;
        }
        for (int i = 0; i < current.Count; i++) {
          if (!StringTriple.AreEqual(current[i], cached[i])) {
            ResetRawCard();
            return false;
          }
        }
        return true;
      }
      ResetRawCard();
      return false;

    }

    /// <summary>
    /// Builds the MKCOL body with the current DAV and CardDAV prefixes: a resourcetype of
    /// collection plus addressbook, an escaped displayname, and a description carrying xml:lang.
    /// The name and the description are each left out when StringUtil._Hch is true for them.
    /// </summary>
    private string BuildMkcolBody(string displayName, string description) {
      TextBuffer body = new TextBuffer();
      string davPrefix = GetNamespacePrefix();
      string cardPrefix = GetCardDavPrefix();
      // We build this manually since we have to be able to change the namespace (D), its not fixed.
      body._YzG(XmlDeclaration);
      body._YzG("\r\n" + "<" + davPrefix + "mkcol" + BuildXmlnsAttributes() + ">" + "\r\n");
      body._YzG("<" + davPrefix + "set>" + "\r\n" + "<" + davPrefix + "prop>" + "\r\n");
      WriteOpenTag(body, davPrefix, "resourcetype");
      WriteElement(body, davPrefix, "collection", null);
      WriteElement(body, cardPrefix, "addressbook", null);
      WriteCloseTag(body, davPrefix, "resourcetype");
      if (!StringUtil._Hch(displayName))
      {
        WriteElement(body, davPrefix, "displayname", EscapeXml(displayName));
      }
      if (!StringUtil._Hch(description))
      {
        string language = "xml:lang=\"" + (contentLanguage.Length == 0 ? "en" : contentLanguage) + "\"";
        WriteElementWithAttributes(body, cardPrefix, "addressbook-description", EscapeXml(description), language);
      }

      body._YzG("</" + davPrefix + "prop>" + "\r\n" + "</" + davPrefix + "set>" + "\r\n" + "</" + davPrefix + "mkcol>" + "\r\n");
      return body._3aF();
    }
    /// <summary>
    /// Builds an addressbook-query. It always asks for getetag, and for address-data only when
    /// query.IsEnabled(). It adds a UID text-match when the description is set, then one
    /// prop-filter per parsed key. The comment text of the query is appended unescaped just before
    /// the closing tag.
    /// </summary>
    private string BuildQueryBody() {
      TextBuffer body = new TextBuffer();
      string davPrefix = GetNamespacePrefix();
      string cardPrefix = GetCardDavPrefix();

      body._YzG("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + "\r\n" + "<" + cardPrefix + "addressbook-query" + BuildXmlnsAttributes() + ">" + "\r\n");
      WriteOpenTag(body, davPrefix, "prop");
      if (query == null)
      {
        query = new KeyValueParser();
      }
      // An empty value makes WriteElement write a self-closing element.
      WriteElement(body, davPrefix, "getetag", "");
      if( query.IsEnabled() ) {
        WriteElement(body, cardPrefix, "address-data", "");
      }
      WriteCloseTag(body, davPrefix, "prop");
      WriteOpenTag(body, cardPrefix, "filter");
      if (query.GetDescription().Length > 0)
      {
        WriteOpenTagWithAttributes(body, cardPrefix, "prop-filter", "name=\"UID\"");
        WriteElement(body, cardPrefix, "text-match", EscapeXml(query.GetDescription()));
        WriteCloseTag(body, cardPrefix, "prop-filter");
      }

      if (query.GetPairText().Length > 0) {
        query.Parse();
        for (int i = 0; i < query.Keys.Count; i++) {
          string name = "name=\"" + (string)query.Keys[i] + "\"";
          string match = (string)query.Values[i];
          // A key with a value gets a text-match, so a key FN with value x gives a prop-filter
          // named FN containing x. A key with an empty value gives an empty prop-filter element.
          if (match.Length > 0) {
            WriteOpenTagWithAttributes(body, cardPrefix, "prop-filter", name);
            WriteElement(body, cardPrefix, "text-match", EscapeXml(match));
            WriteCloseTag(body, cardPrefix, "prop-filter");
          }
          else {
            WriteElementWithAttributes(body, cardPrefix, "prop-filter", "", name);
          }
        }
      }
      WriteCloseTag(body, cardPrefix, "filter");
      body._YzG(query.GetComment());
      WriteCloseTag(body, cardPrefix, "addressbook-query");
      return body._3aF();
    }

    internal static void WriteOpenTag(TextBuffer buffer, string prefix, string name) {
      WriteOpenTagWithAttributes(buffer, prefix, name, "");
    }
    /// <summary>
    /// A space is added before the attributes unless they already begin with one, so both "a=\"1\""
    /// and " a=\"1\"" produce a single space.
    /// </summary>
    internal static void WriteOpenTagWithAttributes(TextBuffer buffer, string prefix, string name, string attributes) {
      buffer._YzG("<" + prefix + name);
      if (attributes.Length > 0) {
        if (attributes[0] != ' ') {
          buffer._g5F(' ');
        }
        buffer._YzG(attributes);
      }
      buffer._YzG(">\r\n");
    }
    internal static void WriteCloseTag(TextBuffer buffer, string prefix, string name) {
      buffer._YzG("</" + prefix + name + ">\r\n");
    }
    internal static void WriteIntElement(TextBuffer buffer, string prefix, string name, int value) {
      WriteIntElementWithAttributes(buffer, prefix, name, value, "");
    }
    internal static void WriteIntElementWithAttributes(TextBuffer buffer, string prefix, string name, int value, string attributes) {
      WriteElementWithAttributes(buffer, prefix, name, value.ToString() ?? "", attributes);
    }
    internal static void WriteElement(TextBuffer buffer, string prefix, string name, string value) {
      WriteElementWithAttributes(buffer, prefix, name, value, "");
    }
    /// <summary>
    /// A null or empty value produces a self-closing element; otherwise the value is written
    /// between the open and close tags as it is, so callers escape it first.
    /// </summary>
    internal static void WriteElementWithAttributes(TextBuffer buffer, string prefix, string name, string value, string attributes) {
      buffer._YzG("<" + prefix + name);
      if (attributes.Length > 0) {
        if (attributes[0] != ' ') {
          buffer._g5F(' ');
        }
        buffer._YzG(attributes);
      }

      if (value == null || value.Length == 0) {
        buffer._YzG("/>\r\n");
        return;
      }

      buffer._YzG(">" + value + "</" + prefix + name + ">\r\n");
    }
    internal static void WriteIntProperty(TextBuffer buffer, string name, int value) {
      WriteIntPropertyWithParams(buffer, name, value, "");
    }
    internal static void WriteProperty(TextBuffer buffer, string name, string value) {
      WritePropertyWithParams(buffer, name, value, "");
    }
    internal static void WriteIntPropertyWithParams(TextBuffer buffer, string name, int value, string parameters) {
      WritePropertyWithParams(buffer, name, value.ToString() ?? "", parameters);
    }
    /// <summary>
    /// Writes nothing for a null or empty value. Otherwise the line is NAME, then ";parameters"
    /// when there are any, then ":value" and _6Li; for example TEL with parameters TYPE=cell and
    /// value 1 gives "TEL;TYPE=cell:1".
    /// </summary>
    internal static void WritePropertyWithParams(TextBuffer buffer, string name, string value, string parameters) {
      if (value != null && value.Length > 0) {
        buffer._YzG(name);
        if (parameters.Length > 0) {
          buffer._YzG(";" + parameters);
        }

        buffer._YzG(":" + value + _6Li);
      }
    }
    /// <summary>
    /// A value starting with ";" already carries its parameters and colon, as GetQuotedValue
    /// produces them, so it is appended directly after the name; any other value gets ":" in front.
    /// </summary>
    internal static void WriteUriProperty(TextBuffer buffer, string name, string value) {
      if (value != null && value.Length > 0) {
        buffer._YzG(name);
        if (value.StartsWith(";", StringComparison.Ordinal)) {
          buffer._YzG(value + _6Li);
        }
        else {
          buffer._YzG(":" + value + _6Li);
        }
      }
    }
    /// <summary>
    /// The root is everything before the first "/" after "://". If there is no such slash but a
    /// host follows the scheme, the whole base is the root. The trimmed path gets a leading "/"
    /// when it lacks one. A base with path /x/y and a path of z gives the root followed by "/z". A
    /// base with no "://" and no "/" gives error 202.
    /// </summary>
    private static string CombineUri(string baseUrl, string path) {
      int schemeIndex = baseUrl.IndexOf("://", StringComparison.Ordinal);
      int index = baseUrl.IndexOf("/", schemeIndex < 0 ? 0 : schemeIndex + 3, StringComparison.Ordinal);
      if (index < 0 && schemeIndex >= 0 && baseUrl.Length > schemeIndex + 3) {
        index = baseUrl.Length;
      }
      if (index < 0) {
        throw new MailException(202, "Invalid URL: " + baseUrl);
      }
      string root = StringUtil._Cad(baseUrl, 0, index);
      path = StringUtil._ueJ(path); // trim whitespace
      if (!path.StartsWith("/", StringComparison.Ordinal)) {
        path = "/" + path;
      }
      return root + path;
    }
    /// <summary>
    /// Hrefs that do not start with "/" are returned unchanged; the others are joined to the root
    /// of baseUrl.
    /// </summary>
    private static string ResolveHref(string baseUrl, string href) {
      if (!href.StartsWith("/", StringComparison.Ordinal)) {
        // these could be dns hostnames, etc
        return href;
      }
      return CombineUri(baseUrl, href);
    }
    /// <summary>
    /// Normalizes line endings, splits the text into name/value lines with HeaderBlock.ParseInto
    /// and writes XML. BEGIN and END lines become open and close tags named by their value, such as
    /// VCARD. Any other line becomes an element whose attributes are its parameters, so
    /// "TEL;TYPE=cell:1" becomes a TEL element with TYPE="cell" and text 1.
    /// </summary>
    private static string ConvertToXml(string text) {
      TextBuffer xml = new TextBuffer();

      // make sure lines end in CRLF before parsing
      ObjectList directives = new ObjectList();
      TextBuilder normalized = new TextBuilder();
      for (int i = 0; i < text.Length; i++) {
        // A lone "\n" gets a "\r" in front of it and a lone "\r" gets a "\n" after it, so "a\nb\r"
        // becomes "a\r\nb\r\n".
        if (i > 0 && text[i] == '\n' && text[i - 1] != '\r') {
          normalized.AppendChar('\r');
        }
        normalized.AppendChar(text[i]);
        if (text[i] == '\r')
        {
          if (i == text.Length - 1 || text[i + 1] != '\n')
          {
            normalized.AppendChar('\n');
          }
        }
      }
      string lines = normalized.ToText();
      HeaderBlock.ParseInto(directives, lines);
      for (int i = 0; i < directives.Count; i++) {
        Directive directive = (Directive)directives[i];
        if (directive.MatchesName("BEGIN")) {
          xml._YzG("<" + directive.GetValue() + ">" + "\r\n");
        }
        else if (directive.MatchesName("END")) {
          xml._YzG("</" + directive.GetValue() + ">" + "\r\n");
        }
        else {
          TokenReader tokens = new TokenReader(directive.GetName11(), ";");
          string name = tokens._iu();
          string attributes = "";
          // The first token is the element name, and each further token is a parameter.
          while (tokens._bJj())
          {
            string token = tokens._iu();
            string[] pair = StringUtil._F2g(token, "=", false, false);
            // When the split on "=" yields exactly two parts, the value is quoted and escaped with
            // folding breaks removed; any other token is appended as it is.
            if (pair.Length == 2)
            {
              token = pair[0] + "=\"" + EscapeXml(pair[1].Replace("\r\n ", "")) + "\"";
            }
            attributes = attributes + " " + token;
          }
          xml._YzG("<" + name + attributes + ">");
          // Folded continuation breaks ("\r\n" followed by a space) are removed before the value
          // is escaped.
          xml._YzG(EscapeXml(directive.GetValue().Replace("\r\n ", "")));
          xml._YzG("</" + name + ">" + "\r\n");
        }
      }
      return xml._3aF();
    }
    private static string ReadQuotedProperty(DocumentLoader doc) {
      return GetQuotedValue(doc, null);
    }
    /// <summary>
    /// A null path reads the current element. Otherwise a missing element gives an empty string.
    /// With attributes A=1 and B=2 and text t, the result is ";A=1;B=2:t"; with no attributes it is
    /// just the text.
    /// </summary>
    private static string GetQuotedValue(DocumentLoader doc, string path) {
      if (path != null && !doc.TrySelectXPath(path)) {
        return "";
      }
      string result = "";
      for (int i = 0; i < doc.GetAttributeCount(); i++) {
        result += i == 0 ? ";" : "";
        result = result + doc.GetAttributeName(i) + "=" + doc.GetAttributeValue(i);
        result += i == doc.GetAttributeCount() - 1 ? ":" : ";";
      }
      return result + doc.GetNodeInnerText();
    }
    /// <summary>
    /// Replaces the five XML special characters with entities and copies every other character
    /// unchanged.
    /// </summary>
    private static string EscapeXml(string text) {
      TextBuilder builder = new TextBuilder();
      for (int i = 0; i < text.Length; i++) {
        char c = text[i];
        switch (c) {
          case '<':
            builder.AppendString("&lt;");
            break;
          case '>':
            builder.AppendString("&gt;");
            break;
          case '\'':
            builder.AppendString("&apos;");
            break;
          case '"':
            builder.AppendString("&quot;");
            break;
          case '&':
            builder.AppendString("&amp;");
            break;
          default:
            builder.AppendChar(c);
            break;
        }
      }
      return builder.ToText();
    }
    /// <summary>
    /// Splits on "\n" and always adds the remainder after the last newline, even when it is empty,
    /// so "a\nb" gives two entries and "a\n" gives "a" and an empty entry.
    /// </summary>
    private static ObjectList SplitLines(string text) {
      ObjectList lines = new ObjectList();
      int index = -1;
      int start = 0;
      while ((index = text.IndexOf("\n", start, StringComparison.Ordinal)) != -1) {
        string line = StringUtil._Cad(text, start, index);
        lines.Add(line);
        start = index + 1;
      }
      lines.Add(StringUtil._05G(text, start));
      return lines;
    }
  }
}
