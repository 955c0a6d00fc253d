/*
 * Keeps one current contact as vCard fields, sends it to a CardDAV server and reads contacts back
 * into those fields, on top of the DAV client base. Outgoing text comes from BuildVcard, or from a
 * cached raw vCard that every field setter discards. Incoming text is turned into XML by
 * VcardToXml and then read by ReadVcard. DiscoverAddressbooks runs three PROPFINDs in a row: the
 * principal, then its addressbook home set, then the home set's children, which fill the
 * addressbooks list. QueryAddressbook sends a REPORT built from the filter and raises one
 * contact-details event per response entry. Base-class callbacks are forwarded to the owner when
 * it implements the event-listener interface.
 */
using System;
using CertificateTools;

namespace CertificateTools {
internal class CardDavClient : DavClient {
  /// <summary>
  /// Hides the base constant. ClearContact uses it as the default vCard version, and ParseVcard
  /// falls back to it when the parsed text has no VERSION.
  /// </summary>
  public new const string ProductVersion = "4.0";
  /// <summary>
  /// Thrown by ParseAddressbookQueryResponse when the parsed root does not mention multistatus.
  /// </summary>
  public const int ErrorUnrecognizedResponse = 700;
  /// <summary>
  /// Not thrown: ParseAddressbookQueryResponse reports it through OnError when the REPORT body is
  /// empty, then returns without touching any fields.
  /// </summary>
  public const int ErrorAddressbookEmpty = 701;
  /// <summary>
  /// Thrown by ExportVcard when the cached raw text does not contain the BEGIN:VCARD marker.
  /// </summary>
  public const int ErrorMissingBeginVcard = 704;
  const string DefaultProductId = "Sample Vendor CardDAV Component - www.vendor.example";
  /// <summary>
  /// The three prefixes are registered in Initialize and Reset. EnsureDavNamespace also gives them
  /// to declarations of the matching URI that have no prefix.
  /// </summary>
  const string DavPrefix = "D"; //namespace-prefix
  const string CardDavPrefix = "C"; //namespace-prefix
  const string CalendarServerPrefix = "CS"; //namespace-prefix
  /// <summary>
  /// Used to qualify the addressbook-home-set, addressbook-description and max-resource-size
  /// properties, and by GetCardDavPrefix to find a custom prefix.
  /// </summary>
  const string CardDavNamespaceUri = "urn:ietf:params:xml:ns:carddav";
  const string CalendarServerNamespaceUri = "http://calendarserver.org/ns/";
  /// <summary>
  /// Set through the DebugTrace property. When true, ParseVcard pushes the XML it generated through
  /// OnTransfer, so it shows up in transfer events.
  /// </summary>
  internal bool DebugTrace; // Debug
  /// <summary>
  /// Receiver of the component's events.
  /// </summary>
  private IHttpEventListener listener;
  /// <summary>
  /// URL of the addressbook home set of the end-user.
  /// </summary>
  private string addressbookHomeSet;
  /// <summary>
  /// Puts The identity of the server software, if any.
  /// </summary>
  private string serverProductId;
  /// <summary>
  /// Puts The version of the server software, if any.
  /// </summary>
  private string serverVersion;
  /// <summary>
  /// Language of the addressbook description.
  /// </summary>
  private string descriptionLanguage;
  /// <summary>
  /// Contains the Status code and description of the last completed request.
  /// </summary>
  private string itemStatus;
  /// <summary>
  /// Contains a newline-separated list of address labels.
  /// </summary>
  private string addressLabels;
  /// <summary>
  /// Puts the vCard instance that represents the vCard agent of this contact.
  /// </summary>
  private string agent;
  /// <summary>
  /// Contains the anniversary of a person associated with the object that vCard describes.
  /// </summary>
  private LabeledValue anniversary;
  /// <summary>
  /// Contains the date of birth of the individual associated with the object that vCard describes.
  /// </summary>
  private LabeledValue birthday;
  /// <summary>
  /// Contains a list of informational tags applied to the object that the vCard describes.
  /// </summary>
  private string categories;
  /// <summary>
  /// Contains the access classification of the object associated with the vCard.
  /// </summary>
  private string classification;
  /// <summary>
  /// The exported vCard.
  /// </summary>
  private string vcardText;
  /// <summary>
  /// The ETag of the current item.
  /// </summary>
  private string itemEtag;
  /// <summary>
  /// Contains a natural language representation of the name of the object associated with the vCard.
  /// </summary>
  private string fullName;
  /// <summary>
  /// Contains the gender or gender identity for the object associated with the vCard.
  /// </summary>
  private string gender;
  /// <summary>
  /// Returns the longitude and latitude of the object associated with the vCard.
  /// </summary>
  private string geoLocation;
  /// <summary>
  /// Contains a newline-separated list of IM addresses.
  /// </summary>
  private string impps;
  /// <summary>
  /// Contains the type of contact that this vCard represents.
  /// </summary>
  private string kind;
  /// <summary>
  /// Contains a the logo of the contact that this vCard represents.
  /// </summary>
  private string logo;
  /// <summary>
  /// Contains the name of the mailer application used to create the vCard.
  /// </summary>
  private string mailer;
  /// <summary>
  /// Contains a newline-separated list of members.
  /// </summary>
  private string members;
  /// <summary>
  /// Contains the name components of the contact represented by the vCard.
  /// </summary>
  private string name;
  /// <summary>
  /// Contains the nickname of the contact.
  /// </summary>
  private string nickname;
  /// <summary>
  /// Returns information about the object that the vCard represents.
  /// </summary>
  private string note;
  /// <summary>
  /// Contains the name of the organization or the business that the object associated with the vCard is a part of.
  /// </summary>
  private string organization;
  /// <summary>
  /// Contains the identifier of the product that created the vCard object.
  /// </summary>
  private string productId;
  /// <summary>
  /// Contains a key the object associated with the vCard.
  /// </summary>
  private string publicKey;
  /// <summary>
  /// Contains information related to the contact.
  /// </summary>
  private string related;
  /// <summary>
  /// Returns the most recent revision time of the information in the vCard.
  /// </summary>
  private string revisionTime;
  /// <summary>
  /// Contains the role or occupation of a person within an organization.
  /// </summary>
  private string role;
  /// <summary>
  /// Returns the string that the object associated with the vCard should be sorted by.
  /// </summary>
  private string sortString;
  /// <summary>
  /// Contains a projected pronuncation the name component in the vCard.
  /// </summary>
  private string sound;
  /// <summary>
  /// Contains the time zone of the object associated with the vCard.
  /// </summary>
  private string timezone;
  /// <summary>
  /// Contains the job title of the person associated with the vCard.
  /// </summary>
  private string title;
  /// <summary>
  /// Contains a globally unique identifier associated with the vCard.
  /// </summary>
  private string uid;
  /// <summary>
  /// Contains the Uniform Resource Locator ("URL") pointing to a network location.
  /// </summary>
  private string contactUrl;
  /// <summary>
  /// Returns XML data as defined by a particular XML schema.
  /// </summary>
  private string xml;
  /// <summary>
  /// The version of the vCard specification being used in the current vCard.
  /// </summary>
  private string vcardVersion;
  /// <summary>
  /// Contains the photo of the contact.
  /// </summary>
  private LabeledValue photo;

  /// <summary>
  /// Read only by BuildAddressbookQuery. A null value set by a caller is replaced there with empty
  /// settings before use.
  /// </summary>
  private KeyValueSettings filter = new KeyValueSettings();
  /// <summary>
  /// Filled by DiscoverAddressbooks with one DavPropertyList per addressbook response.
  /// UpdateAddressbook reads it by zero-based index.
  /// </summary>
  private Asn1Support.ObjectList addressbooks = new Asn1Support.ObjectList();
  private Asn1Support.ObjectList addresses = new Asn1Support.ObjectList();
  private Asn1Support.ObjectList emailAddresses = new Asn1Support.ObjectList();
  private Asn1Support.ObjectList languages = new Asn1Support.ObjectList();
  private Asn1Support.ObjectList telephones = new Asn1Support.ObjectList();
  /// <summary>
  /// Cached vCard text from the last parse or export. An empty value means PutContact and
  /// ExportVcard must rebuild the text from the fields.
  /// </summary>
  private string rawVcard = "";
  private Asn1Support.ObjectList customProperties = new Asn1Support.ObjectList();
  /// <summary>
  /// Snapshot of customProperties taken when rawVcard was stored. IsRawVcardValid compares the two,
  /// because callers can change the live list through GetCustomProperties without going through a
  /// setter.
  /// </summary>
  private Asn1Support.ObjectList rawCustomProperties = new Asn1Support.ObjectList();

  /// <summary>
  /// The listener is taken only when the owner implements IHttpEventListener. Otherwise every
  /// forwarded event below is dropped silently.
  /// </summary>
  public CardDavClient(Object owner, Object context) : base(owner, context) {
    if (owner is IHttpEventListener) {
      listener = (IHttpEventListener) owner;
    }
    Initialize();
  }
  /// <summary>
  /// Must stay in step with Reset, which applies the same defaults after base.Reset.
  /// </summary>
  private void Initialize() {
    SetTrackRequest(true);
    base.SetTimeout(60); //RequestTimeout
    addressbooks = new Asn1Support.ObjectList();
    // ClearContact also runs ClearResponse, so the ETag, the status and the URL start out empty as
    // well.
    ClearContact();
    filter = new KeyValueSettings();
    AddNamespacePrefix(CardDavClient.DavPrefix, DavNamespaceUri);
    AddNamespacePrefix(CardDavClient.CardDavPrefix, CardDavNamespaceUri);
    AddNamespacePrefix(CardDavClient.CalendarServerPrefix, CalendarServerNamespaceUri);
    descriptionLanguage = "";
    SetTransferredDataLimit(0);
  }
  /// <summary>
  /// Called once for each contact that ParseVcard finishes. It is also called for each query entry
  /// that came back without address-data.
  /// </summary>
  public void RaiseContactDetails(string url, string status, string etag, string data) {
    if (listener != null) {
      listener.FireContactDetails(url, status, etag, data);
    }
  }
  public override void OnError9(int code, string description) {
    if (listener != null) {
      listener.FireError(code, description);
    }
  }
  /// <summary>
  /// The percentage comes from the per-direction transfer statistics. The base handler runs after
  /// the listener has been told.
  /// </summary>
  public override void OnTransfer(int direction, Int64 bytesTransferred, byte[] text) {
    if (listener != null) {
      listener.FireTransfer(direction, bytesTransferred, transferStats[direction].GetPercent(bytesTransferred), text);
    }
    base.OnTransfer(direction, bytesTransferred, text);
  }
  public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string detail) {
    if (listener != null) {
      listener.FireConnectionStatus(connectionEvent, statusCode, description);
    }
  }
  public override void OnConnected(int statusCode, string description) {
    if (listener != null) {
      listener.FireConnected(statusCode, description);
    }
  }
  /// <summary>
  /// Header events, and cookie events below, reach the listener only when no inner client is
  /// active.
  /// </summary>
  public override void FireHeader(string field, string value) {
    if (listener != null && innerClient == null) {
      listener.FireHeader(field, value);
    }
  }
  public override void FireRedirect(string location, bool[] accept) {
    if (listener != null) {
      listener.FireRedirect(location, accept);
    }
  }
  public override void FireStatus(string httpVersion, int statusCode, string description) {
    if (listener != null) {
      listener.FireStatus(httpVersion, statusCode, description);
    }
  }
  public override void OnStartTransfer(int direction) {
    if (listener != null) {
      listener.FireStartTransfer(direction);
    }
  }
  public override void OnEndTransfer(int direction) {
    if (listener != null) {
      listener.FireEndTransfer(direction);
    }
  }
  public override void  FireSetCookie(string cookieName, string cookieValue, string expires, string domain, string path, bool secure) {
    if (listener != null && innerClient == null) {
      listener.FireSetCookie(cookieName, cookieValue, expires, domain, path, secure);
    }
  }
  /// <summary>
  /// The base handler runs before the listener is told, the reverse of the order in OnTransfer.
  /// </summary>
  public override void  OnDisconnected(int statusCode, string description) {
    base.OnDisconnected(statusCode, description);
    if (listener != null) {
      listener.FireDisconnected(statusCode, description);
    }
  }
  public override void  OnLog(int logLevel, string message, string logType) {
    if (listener != null) {
      listener.FireLog(logLevel, message, logType);
    }
  }
  /// <summary>
  /// The filter applied when querying the addressbook.
  /// </summary>
  public KeyValueSettings GetFilter() {
    return filter;
  }
  /// <summary>
  /// Callers may pass null. BuildAddressbookQuery substitutes empty settings at query time.
  /// </summary>
  public void SetFilter(KeyValueSettings value) {
    filter = value;
  }
  /// <summary>
  /// A list that holds custom set properties for the vCard object.
  /// </summary>
  public Asn1Support.ObjectList GetCustomProperties() {
    return customProperties;
  }
  /// <summary>
  /// Contains the list of available addressbooks under the end-user mentioned in the configuration settings.
  /// </summary>
  public Asn1Support.ObjectList GetAddressbooks() {
    return addressbooks;
  }
  /// <summary>
  /// The anniversary of the individual associated with the vCard.
  /// </summary>
  public LabeledValue GetAnniversary() {
    return anniversary;
  }
  public void SetAnniversary(LabeledValue value) {
    // Every contact-field setter empties rawVcard, so the next PutContact or ExportVcard rebuilds
    // the text from the fields instead of sending stale cached text.
    rawVcard = "";
    anniversary = value;
  }
  /// <summary>
  /// The birthday of the individual associated with the vCard.
  /// </summary>
  public LabeledValue GetBirthday() {
    return birthday;
  }
  public void SetBirthday(LabeledValue value) {
    rawVcard = "";
    birthday = value;
  }
  /// <summary>
  /// The ETag of the current item.
  /// </summary>
  public string GetItemEtag() {
    return itemEtag;
  }
  /// <summary>
  /// Unlike the field setters, this does not touch rawVcard, because the ETag is not written into
  /// the vCard body.
  /// </summary>
  public void SetItemEtag(string value) {
    itemEtag = value;
  }
  /// <summary>
  /// The display name of the object that this vCard represents.
  /// </summary>
  public string GetFullName() {
    return fullName;
  }
  public void SetFullName(string value) {
    rawVcard = "";
    fullName = value;
  }
  /// <summary>
  /// Contains the object's gender.
  /// </summary>
  public string GetGender() {
    return gender;
  }
  public void SetGender(string value) {
    rawVcard = "";
    gender = value;
  }
  /// <summary>
  /// The kind of vCard.
  /// </summary>
  public string GetKind() {
    return kind;
  }
  public void SetKind(string value) {
    rawVcard = "";
    kind = value;
  }
  /// <summary>
  /// The structure of a N property for a vCard.
  /// </summary>
  public string GetName() {
    return name;
  }
  public void SetName(string value) {
    rawVcard = "";
    name = value;
  }
  /// <summary>
  /// The nickname of the object that this vCard represents.
  /// </summary>
  public string GetNickname() {
    return nickname;
  }
  public void SetNickname(string value) {
    rawVcard = "";
    nickname = value;
  }
  /// <summary>
  /// A note about the object that this vCard represents.
  /// </summary>
  public string GetNote() {
    return note;
  }
  public void SetNote(string value) {
    rawVcard = "";
    note = value;
  }
  /// <summary>
  /// The name and optionally the unit(s) of the organization associated with the vCard.
  /// </summary>
  public string GetOrganization() {
    return organization;
  }
  public void SetOrganization(string value) {
    rawVcard = "";
    organization = value;
  }
  /// <summary>
  /// The role or the occupation of the individual associated with the vCard.
  /// </summary>
  public string GetRole() {
    return role;
  }
  public void SetRole(string value) {
    rawVcard = "";
    role = value;
  }
  /// <summary>
  /// The job title of the individual associated with the vCard.
  /// </summary>
  public string GetTitle() {
    return title;
  }
  public void SetTitle(string value) {
    rawVcard = "";
    title = value;
  }
  /// <summary>
  /// A globally unique identifier id for the general object represented by the vCard.
  /// </summary>
  public string GetUid() {
    return uid;
  }
  public void SetUid(string value) {
    rawVcard = "";
    uid = value;
  }
  /// <summary>
  /// The version number of the vCard.
  /// </summary>
  public string GetVCardVersion() {
    return vcardVersion;
  }
  public void SetVCardVersion(string value) {
    rawVcard = "";
    vcardVersion = value;
  }
  /// <summary>
  /// A list that holds detailed information about the address.
  /// </summary>
  public Asn1Support.ObjectList GetAddresses() {
    return addresses;
  }
  /// <summary>
  /// The list is taken by reference; later changes to the caller's list show up in BuildVcard
  /// output.
  /// </summary>
  public void SetAddresses(Asn1Support.ObjectList value) {
    rawVcard = "";
    addresses = value;
  }
  /// <summary>
  /// A list of email addresses associated with the object represented in the vCard.
  /// </summary>
  public Asn1Support.ObjectList GetEmailAddresses() {
    return emailAddresses;
  }
  /// <summary>
  /// A list of languages that the object associated with the vCard speaks.
  /// </summary>
  public Asn1Support.ObjectList GetLanguages() {
    return languages;
  }
  /// <summary>
  /// A list of telephone numbers that the object associated with the vCard.
  /// </summary>
  public Asn1Support.ObjectList GetTelephones() {
    return telephones;
  }
  /// <summary>
  /// A photo of the object that the vCard represents.
  /// </summary>
  public LabeledValue GetPhoto() {
    return photo;
  }
  public void SetPhoto(LabeledValue value) {
    rawVcard = "";
    photo = value;
  }
  /// <summary>
  /// Add a custom set property.
  /// </summary>
  public void AddCustomProperty(string propertyName, string propertyValue) {
    // Guards against a null list before appending. The new entry is written by WriteVcardBody
    // using its name, kind and value.
    rawVcard = "";
    if (customProperties == null) {
      customProperties = new Asn1Support.ObjectList();
    }
    customProperties.Add(new LabeledValue(propertyName, propertyValue));
  }
  /// <summary>
  /// Copies a resource on the server.
  /// </summary>
  public void CreateAddressbook(string source, string destination) {
    // Only delegates to CopyResource, so the "addressbook" is made by copying an existing resource
    // from source to destination.
    CopyResource(source, destination);
  }
  /// <summary>
  /// Creates an addressbook.
  /// </summary>
  public void MakeAddressbook(string url, string displayName, string description) {
    // Clears the previous result fields first, so a failed MKCOL leaves an empty ETag and status
    // rather than stale ones.
    ClearResponse();
    SendXmlRequest(url, "MKCOL", BuildMkcolBody(displayName, description));
  }
  /// <summary>
  /// Sends the current contact to the specified URL.
  /// </summary>
  public void PutContact(string url) {
    // ClearResponse also empties the URL, so the target URL has to be set after it, which the
    // later base.SetUrl does.
    ClearResponse();
    PreserveState();
    SetContentType("text/vcard");
    SetUrlDirect(CreateRequestBuffer().ToText());
    // The cached raw text is sent verbatim when it is still valid. Otherwise BuildVcard serializes
    // the current fields, and also sets the content type as a side effect.
    if (IsRawVcardValid()) {
      SetPostData(StringUtil.StringToBytes(rawVcard));
    } else {
      SetPostData(StringUtil.StringToBytes(BuildVcard()));
    }
    base.SetUrl(url);
    base.ExecuteMethod(5);
    // Reads the ETag after the PUT; a missing header leaves ItemEtag empty.
    UpdateEtagFromResponse();
  }
  /// <summary>
  /// Deletes a contact.
  /// </summary>
  public void RemoveItem(string url) {
    // Plain delete; unlike DeleteItemChecked, the ETag field is left as it was.
    DeleteResource(url);
  }
  /// <summary>
  /// Deletes a contact and keeps the ETag of the response.
  /// </summary>
  public void DeleteItemChecked(string url) {
    DeleteResource(url);
    // Refreshes ItemEtag from the ETag header after the delete, or empties it when there is no
    // such header.
    UpdateEtagFromResponse();
  }
  /// <summary>
  /// Returns the full text of the current contact.
  /// </summary>
  public string ExportVcard() {
    // When the cache is valid, the raw text is returned unchanged after the marker check.
    // StoreRawVcard then retakes the custom-property snapshot, so later compares start from the
    // current list.
    if (IsRawVcardValid()) {
      string marker = "BEGIN:VCARD";
      if (rawVcard.IndexOf(marker, StringComparison.Ordinal) == -1) {
        throw new NativeException(ErrorMissingBeginVcard, "Unable to export this item. Missing BEGIN:VCARD.");
      }
      StoreRawVcard(rawVcard);
      return rawVcard;
    }
    // The built text is kept only in vcardText. rawVcard stays empty, so the next PutContact
    // builds the text again.
    vcardText = BuildVcard();
    return vcardText;
  }
  /// <summary>
  /// Gets a list of supported request methods.
  /// </summary>
  public void QueryCapabilities(string url) {
    // The current contact is wiped before the OPTIONS request, so fields from an earlier contact
    // do not survive the call.
    ClearContact();
    PreserveState();
    base.SetUrl(url);
    SetRequestMethod("OPTIONS");
    SetUrlDirect(CreateRequestBuffer().ToText());
    try {
      ExecuteRequest(1);
    } finally {
      // The request method is reset to empty even when the request throws, so later calls do not
      // go out as OPTIONS.
      SetRequestMethod("");
    }
  }
  /// <summary>
  /// Lists all the contacts available in the addressbook.
  /// </summary>
  public void QueryAddressbook(string url) {
    ClearContact();
    // The caller's depth is saved, 2 is forced for the REPORT, and the finally block restores the
    // saved depth even on failure. Parsing runs only if the request returned normally.
    int depth = GetDepth();
    try {
      SetDepth(2);
      SendXmlRequest(url, "REPORT", BuildAddressbookQuery());
    } finally {
      SetDepth(depth);
    }
    ParseAddressbookQueryResponse(url);
  }
  /// <summary>
  /// Gets a contact from the server.
  /// </summary>
  public void GetContact(string url) {
    // The contact is cleared before the GET so that list-valued fields are not appended to an
    // earlier contact's entries. vcardText must be set before ParseVcard, because ParseVcard
    // caches that field.
    ClearContact();
    GetFile(url);
    vcardText = StringUtil.BytesToString(GetResponseBody());
    ParseVcard(vcardText);
  }
  public void LoadContact(string vcard) {
    // Parses caller-supplied text with no network call. Because ParseVcard caches the text as
    // rawVcard, a later PutContact sends it unchanged unless a field is edited first.
    ClearContact();
    vcardText = vcard;
    ParseVcard(vcard);
  }
  /// <summary>
  /// Discovers the addressbooks hosted on the server from the user information provided in the configuration settings.
  /// </summary>
  public void DiscoverAddressbooks(string url) {
    // The caller's property list is the live list returned by GetProperties. It is therefore
    // emptied and refilled in place rather than replaced, and the finally block puts the saved
    // entries back.
    Asn1Support.ObjectList savedProperties = new Asn1Support.ObjectList();
    Asn1Support.ObjectList properties = GetProperties();
    XmlQueryEvaluator evaluator = new XmlQueryEvaluator();
    XmlParser parser = new XmlParser(listener, new object());
    parser.SetBuildDom(true);
    int depth = GetDepth();
    for (int i = 0; i < properties.Count; i++) {
      savedProperties.Add(properties[i]);
    }
    try {
      properties.Clear();
      properties.Add(new DavProperty("current-user-principal"));
      // First PROPFIND: asks the given URL for current-user-principal and takes the first href
      // found under multistatus/response/propstat/prop.
      PropFindAll(url);
      parser.Write(StringUtil.BytesToString(GetResponseBody()));
      string principal = evaluator.SelectValue(parser, "/multistatus/response/propstat/prop/current-user-principal/href");
      properties.Clear();
      DavProperty property = new DavProperty(CardDavNamespaceUri, "addressbook-home-set");
      properties.Add(property);
      // Second PROPFIND: a principal href containing "://" is used as is; otherwise CombineUrl
      // grafts the path onto the scheme and host of the original URL.
      PropFindAll(principal.IndexOf("://", StringComparison.Ordinal) >= 0 ? principal : CombineUrl(url, principal));
      parser.Clear();
      parser.SetBuildDom(true);
      parser.Write(StringUtil.BytesToString(GetResponseBody()));
      string homeSet = evaluator.SelectValue(parser, "/multistatus/response/propstat/prop/addressbook-home-set/href");
      // The resolved home set is kept in addressbookHomeSet, which stays readable through the
      // AddressbookHomeSet property after the call.
      addressbookHomeSet = homeSet.IndexOf("://", StringComparison.Ordinal) >= 0 ? homeSet : CombineUrl(url, homeSet);
      properties.Clear();
      int count;
      for (int j = 0; j < savedProperties.Count; j++) {
        properties.Add(savedProperties[j]);
      }
      SetDepth(2);
      // When the caller asked for no specific properties, five defaults are requested instead. The
      // finally block restores the empty list, so the defaults apply only to this call.
      if (properties.Count == 0) {
        property = new DavProperty("", "resourcetype");
        properties.Add(property);
        property = new DavProperty("", "displayname");
        properties.Add(property);
        property = new DavProperty(CalendarServerNamespaceUri, "getctag");
        properties.Add(property);
        property = new DavProperty(CardDavNamespaceUri, "addressbook-description");
        properties.Add(property);
        property = new DavProperty(CardDavNamespaceUri, "max-resource-size");
        properties.Add(property);
      }
      PropFindAll(addressbookHomeSet);
      parser.Clear();
      parser.SetBuildDom(true);
      parser.Write(StringUtil.BytesToString(GetResponseBody()));
      addressbooks.Clear();
      // A home-set response without a multistatus root throws error 202. addressbooks has already
      // been emptied at this point, so it stays empty.
      if (!parser.HasXPathMatch("/multistatus")) {
        throw new NativeException(202, "Invalid response received");
      }
      parser.ValidateXPath("/multistatus");
      count = parser.GetNodeDepth();
      int index = 1;
      for (; index <= count; index++) {
        // Responses are counted one-based under multistatus. Only those whose resourcetype
        // contains an addressbook element become entries.
        if (parser.HasXPathMatch("/multistatus/response[" + index.ToString() + "]/propstat/prop/resourcetype/addressbook")) {
          DavPropertyList addressbook = new DavPropertyList();
          addressbook.Add("href", ResolveHref(url, evaluator.SelectValue(parser, "/multistatus/response[" + index.ToString() + "]/href")));
          parser.ValidateXPath("/multistatus/response[" + index.ToString() + "]/propstat/prop");
          Asn1Support.ObjectList children = parser.GetChildNodes();
          for (int k = 0; k < children.Count; k++) {
            ElementNode child = (ElementNode) children[k];
            // Only leaf elements are kept, keyed by the element's base URI and holding its text.
            // Nested values such as resourcetype itself are skipped.
            if (child.GetCount() <= 0) {
              addressbook.Add(child.GetBaseUri(), child.GetText());
            }
          }
          addressbooks.Add(addressbook);
        }
      }
    } finally {
      properties.Clear();
      for (int m = 0; m < savedProperties.Count; m++) {
        properties.Add(savedProperties[m]);
      }
      SetDepth(depth);
    }
  }
  public void FetchItem(string source, string destination) {
    // Only delegates to MoveResource, so the source resource is moved to the destination.
    MoveResource(source, destination);
  }
  /// <summary>
  /// Sets all control properties back into their default values.
  /// </summary>
  public override void Reset() {
    // After the base reset, applies the same defaults as Initialize, including the three namespace
    // prefixes and an empty contact.
    base.Reset();
    SetTrackRequest(true);
    base.SetTimeout(60); //RequestTimeout
    addressbooks = new Asn1Support.ObjectList();
    ClearContact();
    filter = new KeyValueSettings();
    AddNamespacePrefix(CardDavClient.DavPrefix, DavNamespaceUri);
    AddNamespacePrefix(CardDavClient.CardDavPrefix, CardDavNamespaceUri);
    AddNamespacePrefix(CardDavClient.CalendarServerPrefix, CalendarServerNamespaceUri);
    descriptionLanguage = "";
    SetTransferredDataLimit(0);
  }
  /// <summary>
  /// Update addressbook details.
  /// </summary>
  public void UpdateAddressbook(string url, int index) {
    ClearResponse();
    // The index is zero-based into the list built by DiscoverAddressbooks. Anything outside 0 to
    // Count-1 throws 202 before any request is sent.
    if (index < 0 || index >= addressbooks.Count) {
      throw new NativeException(202, "Invalid Addressbook index");
    }
    DavPropertyList addressbook = (DavPropertyList) addressbooks[index];
    // The shared property list is cleared before and after the PROPPATCH, so the patch entries do
    // not leak into later PROPFIND calls.
    ClearProperties();
    try {
      // Only a non-empty display name or description is added, so an empty value in the entry
      // leaves the server value untouched.
      if (!StringUtil.IsNullOrEmpty(addressbook.GetDisplayName())) {
        DavProperty displayName = new DavProperty("displayname");
        displayName.SetKind(1);
        displayName.SetCulture(addressbook.GetDisplayName());
        AddProperty(displayName);
      }
      if (!StringUtil.IsNullOrEmpty(addressbook.GetAddressbookDescription())) {
        DavProperty description = new DavProperty(CardDavNamespaceUri, "addressbook-description");
        description.SetKind(1);
        description.SetCulture(addressbook.GetAddressbookDescription());
        AddProperty(description);
      }
      PropPatch(url);
    } finally {
      ClearProperties();
    }
  }
  public void AddContact(string url) {
    PutContact(url);
  }

  /// <summary>
  /// Reads and writes properties by name. A get returns the field as text; a set stores it and
  /// returns an empty string. vCard fields also clear rawVcard, while AddressbookHomeSet,
  /// ServerVersion and ServerProductId do not, because they are not part of the vCard body. Names
  /// not matched here fall through to the base class.
  /// </summary>
  protected internal override string HandleProperty(PropertyRequest request) {
    if (request.Is("AddressbookHomeSet")) {
      if (request.IsGet()) {
        return addressbookHomeSet;
      }
      addressbookHomeSet = request.GetValue();
      return "";
    }
    if (request.Is("AddressLabels")) {
      if (request.IsGet()) {
        return addressLabels;
      }
      addressLabels = request.GetValue();
      rawVcard = "";
      return "";
    }
    if (request.Is("Agent")) {
      if (request.IsGet()) {
        return agent;
      }
      agent = request.GetValue();
      rawVcard = "";
      return "";
    }
    if (request.Is("Categories")) {
      if (request.IsGet()) {
        return categories;
      }
      categories = request.GetValue();
      rawVcard = "";
      return "";
    }
    if (request.Is("Classification")) {
      if (request.IsGet()) {
        return classification;
      }
      classification = request.GetValue();
      rawVcard = "";
      return "";
    }
    if (request.Is("ContactURL")) {
      if (request.IsGet()) {
        return contactUrl;
      }
      contactUrl = request.GetValue();
      rawVcard = "";
      return "";
    }
    if (request.Is("GeoLocation")) {
      if (request.IsGet()) {
        return geoLocation;
      }
      geoLocation = request.GetValue();
      rawVcard = "";
      return "";
    }
    if (request.Is("IMPPs")) {
      if (request.IsGet()) {
        return impps;
      }
      impps = request.GetValue();
      rawVcard = "";
      return "";
    }
    if (request.Is("Logo")) {
      if (request.IsGet()) {
        return logo;
      }
      logo = request.GetValue();
      rawVcard = "";
      return "";
    }
    if (request.Is("Mailer")) {
      if (request.IsGet()) {
        return mailer;
      }
      mailer = request.GetValue();
      rawVcard = "";
      return "";
    }
    if (request.Is("Member")) {
      if (request.IsGet()) {
        return members;
      }
      members = request.GetValue();
      rawVcard = "";
      return "";
    }
    if (request.Is("Related")) {
      if (request.IsGet()) {
        return related;
      }
      related = request.GetValue();
      rawVcard = "";
      return "";
    }
    if (request.Is("PublicKey")) {
      if (request.IsGet()) {
        return publicKey;
      }
      publicKey = request.GetValue();
      rawVcard = "";
      return "";
    }
    if (request.Is("RevisionTime")) {
      if (request.IsGet()) {
        return revisionTime;
      }
      revisionTime = request.GetValue();
      rawVcard = "";
      return "";
    }
    if (request.Is("SortString")) {
      if (request.IsGet()) {
        return sortString;
      }
      sortString = request.GetValue();
      rawVcard = "";
      return "";
    }
    if (request.Is("Sound")) {
      if (request.IsGet()) {
        return sound;
      }
      sound = request.GetValue();
      rawVcard = "";
      return "";
    }
    if (request.Is("Timezone")) {
      if (request.IsGet()) {
        return timezone;
      }
      timezone = request.GetValue();
      rawVcard = "";
      return "";
    }
    if (request.Is("XML")) {
      if (request.IsGet()) {
        return xml;
      }
      xml = request.GetValue();
      rawVcard = "";
      return "";
    }
    // Has no setter branch: a set request also returns the text. The value joins the bytes already
    // sent with the request body.
    if (request.Is("FullRequest")) {
      return StringUtil.BytesToString(sentBytes) + StringUtil.BytesToString(HttpRequestInfo.GetRequestBody());
    }
    if (request.Is("FullResponse")) {
      return GetStatusLine() + LineEnding + GetTransferredHeaders() + LineEnding + StringUtil.BytesToString(GetResponseBody());
    }
    if (request.Is("ServerVersion")) {
      if (request.IsGet()) {
        return serverVersion;
      }
      serverVersion = request.GetValue();
      return "";
    }
    if (request.Is("ProductId")) {
      if (request.IsGet()) {
        return productId;
      }
      productId = request.GetValue();
      rawVcard = "";
      return "";
    }
    if (request.Is("ServerProductId")) {
      if (request.IsGet()) {
        return serverProductId;
      }
      serverProductId = request.GetValue();
      return "";
    }
    // A get returns the literal "True" or "False"; a set parses the value as a boolean.
    if (request.Is("DebugTrace")) {
      if (request.IsGet()) {
        if (!DebugTrace) {
          return "False";
        }
        return "True";
      }
      DebugTrace = request.GetBool();
      return "";
    }
    if (request.Is("AuthScheme")) {
      if (request.IsGet()) {
        return GetAuthScheme() + "";
      }
      SetAuthScheme(request.GetInt());
      return "";
    }
    // Only the get is handled here; a set of StatusLine falls through to the base class.
    if (request.Is("StatusLine") && request.IsGet()) {
      return GetStatusLine();
    }
    if (request.Is("Depth")) {
      if (request.IsGet()) {
        return GetDepth() + "";
      }
      SetDepth(request.GetInt());
      return "";
    }
    return base.HandleProperty(request);
  }
  /// <summary>
  /// Order matters: BEGIN, PRODID and VERSION come first, then the body properties, then END.
  /// </summary>
  private string BuildVcard() {
    TextBuffer buffer = new TextBuffer();
    WriteVcardHeader(buffer);
    WriteVcardBody(buffer);
    WriteVcardFooter(buffer);
    return buffer.GetText();
  }
  private void WriteVcardHeader(TextBuffer buffer) {
    // Side effect: the content type becomes text/vcard even when BuildVcard is reached only from
    // ExportVcard.
    base.SetContentType("text/vcard");
    WriteProperty(buffer, "BEGIN", "VCARD");
    WriteProperty(buffer, "PRODID", productId);
    WriteProperty(buffer, "VERSION", vcardVersion);
  }
  private void WriteVcardBody(TextBuffer buffer) {
    // Properties whose value is null or empty are left out entirely by the writers.
    WriteProperty(buffer, "UID", GetUid());
    if (GetAnniversary() != null) {
      // In these LabeledValues, Kind holds the property content and Value holds the parameter
      // string. For example, Kind "20000101" with Value "VALUE=date" is written as
      // ANNIVERSARY;VALUE=date:20000101.
      WriteParamProperty(buffer, "ANNIVERSARY", GetAnniversary().GetKind(), GetAnniversary().GetValue());
    }
    if (GetBirthday() != null) {
      WriteParamProperty(buffer, "BDAY", GetBirthday().GetKind(), GetBirthday().GetValue());
    }
    WriteProperty(buffer, "FN", GetFullName());
    WriteProperty(buffer, "GENDER", GetGender());
    WriteProperty(buffer, "KIND", GetKind());
    WriteProperty(buffer, "N", GetName());
    WriteProperty(buffer, "NICKNAME", GetNickname());
    WriteProperty(buffer, "NOTE", GetNote());
    WriteProperty(buffer, "ORG", GetOrganization());
    WriteProperty(buffer, "ROLE", GetRole());
    WriteProperty(buffer, "TITLE", GetTitle());
    if (GetPhoto() != null) {
      WriteParamProperty(buffer, "PHOTO", GetPhoto().GetKind(), GetPhoto().GetValue());
    }
    // These fields are stored by ReadVcard in the ";params:content" form that WriteSimpleProperty
    // expects, so their parameters come back out unchanged.
    WriteSimpleProperty(buffer, "AGENT", agent);
    WriteProperty(buffer, "CATEGORIES", categories);
    WriteProperty(buffer, "CLASS", classification);
    WriteProperty(buffer, "GEO", geoLocation);
    WriteSimpleProperty(buffer, "LOGO", logo);
    WriteProperty(buffer, "MAILER", mailer);
    WriteSimpleProperty(buffer, "KEY", publicKey);
    WriteProperty(buffer, "REV", revisionTime);
    WriteProperty(buffer, "SORT-STRING", sortString);
    WriteSimpleProperty(buffer, "SOUND", sound);
    WriteSimpleProperty(buffer, "TZ", timezone);
    WriteProperty(buffer, "URL", contactUrl);
    WriteProperty(buffer, "XML", xml);
    Asn1Support.ObjectList list = GetAddresses();
    for (int i = 0; i < list.Count; i++) {
      LabeledValue address = (LabeledValue) list[i];
      WriteParamProperty(buffer, "ADR", address.GetKind(), address.GetValue());
    }
    list = GetEmailAddresses();
    for (int i = 0; i < list.Count; i++) {
      LabeledValue email = (LabeledValue) list[i];
      WriteParamProperty(buffer, "EMAIL", email.GetKind(), email.GetValue());
    }
    list = GetLanguages();
    for (int i = 0; i < list.Count; i++) {
      LabeledValue language = (LabeledValue) list[i];
      WriteParamProperty(buffer, "LANG", language.GetKind(), language.GetValue());
    }
    list = GetTelephones();
    for (int i = 0; i < list.Count; i++) {
      LabeledValue telephone = (LabeledValue) list[i];
      WriteParamProperty(buffer, "TEL", telephone.GetKind(), telephone.GetValue());
    }
    // Each newline-separated entry becomes its own LABEL line. Empty entries, such as the single
    // one that empty text yields, are skipped by WriteSimpleProperty.
    list = SplitLines(addressLabels);
    for (int i = 0; i < list.Count; i++) {
      WriteSimpleProperty(buffer, "LABEL", (string) list[i]);
    }
    list = SplitLines(impps);
    for (int i = 0; i < list.Count; i++) {
      WriteSimpleProperty(buffer, "IMPP", (string) list[i]);
    }
    list = SplitLines(members);
    for (int i = 0; i < list.Count; i++) {
      WriteSimpleProperty(buffer, "MEMBER", (string) list[i]);
    }
    list = SplitLines(related);
    for (int i = 0; i < list.Count; i++) {
      WriteSimpleProperty(buffer, "RELATED", (string) list[i]);
    }
    // Custom properties are written under their own names, for example X-TEAM, with the same
    // content and parameter layout as TEL or ADR.
    for (int i = 0; i < customProperties.Count; i++) {
      LabeledValue custom = (LabeledValue) customProperties[i];
      WriteParamProperty(buffer, custom.GetName(), custom.GetKind(), custom.GetValue());
    }
  }
  private void WriteVcardFooter(TextBuffer buffer) {
    WriteProperty(buffer, "END", "VCARD");
  }
  private void ClearResponse() {
    // Resets only the results of the last request, including the URL; the contact fields are left
    // alone.
    itemEtag = "";
    vcardText = "";
    itemStatus = "";
    serverProductId = "";
    serverVersion = "";
    SetUrl("");
  }
  private void ClearContact() {
    // Fresh list objects are assigned, so lists that callers obtained earlier through getters are
    // no longer attached to the client.
    customProperties = new Asn1Support.ObjectList();
    rawVcard = "";
    // The version and product id are reset to the class defaults, not to empty, so a contact built
    // from scratch still writes VERSION and PRODID.
    vcardVersion = ProductVersion;
    productId = DefaultProductId;
    addressLabels = "";
    agent = "";
    anniversary = null;
    birthday = null;
    categories = "";
    classification = "";
    vcardText = "";
    itemEtag = "";
    fullName = "";
    gender = "";
    geoLocation = "";
    impps = "";
    kind = "";
    logo = "";
    mailer = "";
    members = "";
    name = "";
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
    xml = "";
    addresses = new Asn1Support.ObjectList();
    emailAddresses = new Asn1Support.ObjectList();
    languages = new Asn1Support.ObjectList();
    telephones = new Asn1Support.ObjectList();
    photo = null;
    // rawCustomProperties is not reset here. That is enough because an empty rawVcard makes
    // IsRawVcardValid fail and clear it on the next check.
    ClearResponse();
  }
  private void ClearRawVcard() {
    rawVcard = "";
    rawCustomProperties = null;
  }
  private void StoreRawVcard(string vcard) {
    // Storing empty or null text is the same as clearing the cache.
    if (vcard == null || vcard.Length == 0) {
      ClearRawVcard();
      return;
    }
    // A fresh snapshot list is built from FromObject of each current entry; a null
    // customProperties list gives an empty snapshot.
    rawCustomProperties = new Asn1Support.ObjectList();
    for (int i = 0; customProperties != null && i < customProperties.Count; i++) {
      rawCustomProperties.Add(LabeledValue.FromObject(customProperties[i]));
    }
    rawVcard = vcard;
  }
  /// <summary>
  /// The cache counts as valid only when the text is non-empty and the custom properties still
  /// match the snapshot in count and order, with a null list treated as empty. Example: raw text
  /// stored with one X- entry, then a caller adds a second through GetCustomProperties, gives
  /// counts 2 and 1, so the cache is cleared and false is returned. Every false path clears the
  /// cache, so later checks stay false until new text is stored.
  /// </summary>
  private bool IsRawVcardValid() {
    if (rawVcard != null && rawVcard.Length > 0) {
      Asn1Support.ObjectList current = customProperties;
      Asn1Support.ObjectList stored = rawCustomProperties;
      if (current == null) {
        current = new Asn1Support.ObjectList();
      }
      if (stored == null) {
        stored = new Asn1Support.ObjectList();
      }
      if (current.Count != stored.Count) {
        ClearRawVcard();
        return false;
      }
      for (int i = 0; i < current.Count; i++) {
        if (!LabeledValue.AreEqual(current[i], stored[i])) {
          ClearRawVcard();
          return false;
        }
      }
      return true;
    }
    ClearRawVcard();
    return false;
  }
  private string BuildAddressbookQuery() {
    TextBuffer buffer = new TextBuffer();
    string davPrefix = GetDavPrefix();
    string cardDavPrefix = GetCardDavPrefix();
    // The returned prefixes already end in a colon, for example "C:", so they are joined straight
    // onto element names.
    buffer.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<" + cardDavPrefix + "addressbook-query" + BuildNamespaceDeclarations() + ">\r\n");
    WriteOpenTag(buffer, davPrefix, "prop");
    if (filter == null) {
      filter = new KeyValueSettings();
    }
    // getetag is always requested; address-data is requested only when the filter is enabled.
    // Without it, entries carry no vCard text and are reported without parsing.
    WriteElement(buffer, davPrefix, "getetag", "");
    if (filter.GetEnabled()) {
      WriteElement(buffer, cardDavPrefix, "address-data", "");
    }
    WriteCloseTag(buffer, davPrefix, "prop");
    WriteOpenTag(buffer, cardDavPrefix, "filter");
    // A non-empty source name becomes a UID prop-filter with a text-match on that value.
    if (filter.GetSourceName().Length > 0) {
      WriteOpenTagWithAttr(buffer, cardDavPrefix, "prop-filter", "name=\"UID\"");
      WriteElement(buffer, cardDavPrefix, "text-match", filter.GetSourceName());
      WriteCloseTag(buffer, cardDavPrefix, "prop-filter");
    }
    if (filter.GetSettingsText().Length > 0) {
      filter.ParseSettings();
      // Each parsed key becomes a prop-filter named after it. For example, FN with value Ann gives
      // a prop-filter with a text-match of Ann, while EMAIL with an empty value gives a
      // self-closing prop-filter name="EMAIL" that only tests for presence.
      for (int i = 0; i < filter.Keys.Count; i++) {
        string nameAttribute = "name=\"" + (string) filter.Keys[i] + "\"";
        string matchText = (string) filter.Values[i];
        if (matchText.Length > 0) {
          WriteOpenTagWithAttr(buffer, cardDavPrefix, "prop-filter", nameAttribute);
          WriteElement(buffer, cardDavPrefix, "text-match", matchText);
          WriteCloseTag(buffer, cardDavPrefix, "prop-filter");
        } else {
          WriteElementAttr(buffer, cardDavPrefix, "prop-filter", "", nameAttribute);
        }
      }
    }
    WriteCloseTag(buffer, cardDavPrefix, "filter");
    // The target name is inserted as raw text between the filter and the closing addressbook-query
    // tag.
    buffer.Append(filter.GetTargetName());
    WriteCloseTag(buffer, cardDavPrefix, "addressbook-query");
    return buffer.GetText();
  }
  private void ParseAddressbookQueryResponse(string url) {
    if (GetResponseBody().Length == 0) {
      OnError(ErrorAddressbookEmpty, "Addressbook is empty.");
      return;
    }
    XmlQueryEvaluator evaluator = new XmlQueryEvaluator();
    XmlParser parser = new XmlParser(listener, new object());
    parser.SetBuildDom(true);
    parser.SetCacheContent(true);
    parser.Write(StringUtil.BytesToString(GetResponseBody()));
    parser.ValidateXPath("/");
    // Only checks that the root's text contains "multistatus"; otherwise throws 700 before any
    // contact is touched.
    if (parser.GetNodeFullText().IndexOf("multistatus", StringComparison.Ordinal) == -1) {
      throw new NativeException(ErrorUnrecognizedResponse, "Unrecognized response.");
    }
    for (int count = parser.GetNodeDepth(), i = 0; i < count; i++) {
      // Each entry starts from a cleared contact. Since ClearContact also empties the URL and
      // status, those are filled in only after it. When the loop ends, the fields hold the last
      // entry.
      ClearContact();
      SetUrl(ResolveHref(url, evaluator.SelectIndexedValue(parser, "/multistatus/[%i]/href", i)));
      itemStatus = evaluator.SelectIndexedValue(parser, "/multistatus/[%i]/propstat/status", i);
      SetItemEtag(evaluator.SelectIndexedValue(parser, "/multistatus/[%i]/propstat/prop/getetag", i));
      vcardText = evaluator.SelectIndexedValue(parser, "/multistatus/[%i]/propstat/prop/address-data", i);
      // Falls back to the response-level status when the propstat carries none, as happens for
      // entries the server reports as missing.
      if (itemStatus.Length == 0) {
        itemStatus = evaluator.SelectIndexedValue(parser, "/multistatus/[%i]/status", i);
      }
      if (vcardText.Length > 0) {
        ParseVcard(vcardText);
      } else {
        // Entries without address-data still raise the event, with empty data, so the listener
        // sees every href.
        RaiseContactDetails(GetUrl(), itemStatus, GetItemEtag(), vcardText);
      }
      Poll();
    }
  }
  private void ParseVcard(string vcard) {
    // vcardText must already hold the same text, because StoreRawVcard below caches vcardText, not
    // this parameter.
    string xmlText = VcardToXml(vcard);
    if (DebugTrace) {
      OnTransfer(0, 0L, StringUtil.StringToBytes(xmlText));
    }
    XmlParser parser = new XmlParser(listener, new object());
    parser.SetCacheContent(true);
    parser.SetBuildDom(true);
    parser.Write(xmlText);
    XmlQueryEvaluator evaluator = new XmlQueryEvaluator();
    // ServerProductId and ServerVersion simply copy the parsed PRODID and VERSION values.
    serverProductId = evaluator.SelectValue(parser, "/VCARD/PRODID");
    serverVersion = evaluator.SelectValue(parser, "/VCARD/VERSION");
    vcardVersion = evaluator.SelectValue(parser, "/VCARD/VERSION");
    if (vcardVersion.Length == 0) {
      vcardVersion = ProductVersion;
    }
    ReadVcard(parser, "/VCARD");
    // Must run after ReadVcard: ReadVcard fills fields through setters that empty rawVcard, so
    // caching any earlier would be undone.
    StoreRawVcard(vcardText);
    RaiseContactDetails(GetUrl(), itemStatus, GetItemEtag(), vcardText);
  }
  private void ReadVcard(XmlParser parser, string path) {
    XmlQueryEvaluator evaluator = new XmlQueryEvaluator();
    // Simple properties go through the normal setters. AGENT, LOGO, KEY, SOUND and TZ are read
    // with GetNodeWithParams so that their parameters survive a round trip.
    parser.ValidateXPath(path);
    SetUid(evaluator.SelectChildValue(parser, path, "/UID"));
    SetFullName(evaluator.SelectChildValue(parser, path, "/FN"));
    SetGender(evaluator.SelectChildValue(parser, path, "/GENDER"));
    SetKind(evaluator.SelectChildValue(parser, path, "/KIND"));
    SetName(evaluator.SelectChildValue(parser, path, "/N"));
    SetNickname(evaluator.SelectChildValue(parser, path, "/NICKNAME"));
    SetNote(evaluator.SelectChildValue(parser, path, "/NOTE"));
    SetOrganization(evaluator.SelectChildValue(parser, path, "/ORG"));
    SetRole(evaluator.SelectChildValue(parser, path, "/ROLE"));
    SetTitle(evaluator.SelectChildValue(parser, path, "/TITLE"));
    agent = GetNodeWithParams(parser, path + "/AGENT");
    categories = evaluator.SelectChildValue(parser, path, "/CATEGORIES");
    classification = evaluator.SelectChildValue(parser, path, "/CLASS");
    geoLocation = evaluator.SelectChildValue(parser, path, "/GEO");
    logo = GetNodeWithParams(parser, path + "/LOGO");
    mailer = evaluator.SelectChildValue(parser, path, "/MAILER");
    productId = evaluator.SelectChildValue(parser, path, "/PRODID");
    publicKey = GetNodeWithParams(parser, path + "/KEY");
    revisionTime = evaluator.SelectChildValue(parser, path, "/REV");
    sortString = evaluator.SelectChildValue(parser, path, "/SORT-STRING");
    sound = GetNodeWithParams(parser, path + "/SOUND");
    timezone = GetNodeWithParams(parser, path + "/TZ");
    contactUrl = evaluator.SelectChildValue(parser, path, "/URL");
    xml = evaluator.SelectChildValue(parser, path, "/XML");
    int count;
    // The parameters are joined with ";" and no leading separator. For example, attributes
    // TYPE=home and PREF=1 give "TYPE=home;PREF=1", which WriteParamProperty later prefixes with
    // ";".
    if (parser.SetXPath(path + "/ANNIVERSARY")) {
      LabeledValue anniversaryValue = new LabeledValue();
      anniversaryValue.SetName(parser.GetNodeFullText());
      anniversaryValue.SetKind(parser.GetNodeName());
      string parameters = "";
      for (int i = 0; i < parser.GetAttributeCount(); i++) {
        parameters += i == 0 ? "" : ";";
        parameters = parameters + parser.GetAttributeName(i) + "=" + parser.GetAttributeValueAt(i);
      }
      anniversaryValue.SetValue(parameters);
      SetAnniversary(anniversaryValue);
    }
    if (parser.SetXPath(path + "/BDAY")) {
      LabeledValue birthdayValue = new LabeledValue();
      birthdayValue.SetName(parser.GetNodeFullText());
      birthdayValue.SetKind(parser.GetNodeName());
      string parameters = "";
      for (int i = 0; i < parser.GetAttributeCount(); i++) {
        parameters += i == 0 ? "" : ";";
        parameters = parameters + parser.GetAttributeName(i) + "=" + parser.GetAttributeValueAt(i);
      }
      birthdayValue.SetValue(parameters);
      SetBirthday(birthdayValue);
    }
    if (parser.SetXPath(path + "/PHOTO")) {
      LabeledValue photoValue = new LabeledValue();
      photoValue.SetName(parser.GetNodeFullText());
      photoValue.SetKind(parser.GetNodeName());
      string parameters = "";
      for (int i = 0; i < parser.GetAttributeCount(); i++) {
        parameters += i == 0 ? "" : ";";
        parameters = parameters + parser.GetAttributeName(i) + "=" + parser.GetAttributeValueAt(i);
      }
      photoValue.SetValue(parameters);
      SetPhoto(photoValue);
    }
    // The SetXPath calls above moved the parser cursor, so it is reset to the vCard element before
    // the children are counted.
    parser.ValidateXPath(path);
    count = parser.GetNodeDepth();
    int index = 1;
    // Children are addressed one-based. Multi-valued properties are appended to lists that
    // ClearContact emptied earlier, so calling this without clearing would duplicate entries.
    for (; index <= count; index++) {
      parser.ValidateXPath(path + "/[" + index.ToString() + "]");
      if (parser.GetNodeFullText().Equals("ADR")) {
        LabeledValue address = new LabeledValue();
        address.SetName(parser.GetNodeFullText());
        address.SetKind(parser.GetNodeName());
        string parameters = "";
        for (int i = 0; i < parser.GetAttributeCount(); i++) {
          parameters += i == 0 ? "" : ";";
          parameters = parameters + parser.GetAttributeName(i) + "=" + parser.GetAttributeValueAt(i);
        }
        address.SetValue(parameters);
        GetAddresses().Add(address);
      } else if (parser.GetNodeFullText().Equals("EMAIL")) {
        LabeledValue email = new LabeledValue();
        email.SetName(parser.GetNodeFullText());
        email.SetKind(parser.GetNodeName());
        string parameters = "";
        for (int i = 0; i < parser.GetAttributeCount(); i++) {
          parameters += i == 0 ? "" : ";";
          parameters = parameters + parser.GetAttributeName(i) + "=" + parser.GetAttributeValueAt(i);
        }
        email.SetValue(parameters);
        GetEmailAddresses().Add(email);
      } else if (parser.GetNodeFullText().Equals("LANG")) {
        LabeledValue language = new LabeledValue();
        language.SetName(parser.GetNodeFullText());
        language.SetKind(parser.GetNodeName());
        string parameters = "";
        for (int i = 0; i < parser.GetAttributeCount(); i++) {
          parameters += i == 0 ? "" : ";";
          parameters = parameters + parser.GetAttributeName(i) + "=" + parser.GetAttributeValueAt(i);
        }
        language.SetValue(parameters);
        GetLanguages().Add(language);
      } else if (parser.GetNodeFullText().Equals("TEL")) {
        LabeledValue telephone = new LabeledValue();
        telephone.SetName(parser.GetNodeFullText());
        telephone.SetKind(parser.GetNodeName());
        string parameters = "";
        for (int i = 0; i < parser.GetAttributeCount(); i++) {
          parameters += i == 0 ? "" : ";";
          parameters = parameters + parser.GetAttributeName(i) + "=" + parser.GetAttributeValueAt(i);
        }
        telephone.SetValue(parameters);
        GetTelephones().Add(telephone);
      } else if (parser.GetNodeFullText().Equals("LABEL")) {
        // Repeated LABEL, IMPP, MEMBER and RELATED lines are joined with "\n" in the same
        // ";params:content" form, which matches the split done by SplitLines in WriteVcardBody.
        addressLabels = addressLabels + (addressLabels.Length == 0 ? "" : "\n") + GetNodeText(parser);
      } else if (parser.GetNodeFullText().Equals("IMPP")) {
        impps = impps + (impps.Length == 0 ? "" : "\n") + GetNodeText(parser);
      } else if (parser.GetNodeFullText().Equals("MEMBER")) {
        members = members + (members.Length == 0 ? "" : "\n") + GetNodeText(parser);
      } else if (parser.GetNodeFullText().Equals("RELATED")) {
        related = related + (related.Length == 0 ? "" : "\n") + GetNodeText(parser);
      } else if (parser.GetNodeFullText().StartsWith("X-", StringComparison.Ordinal)) {
        LabeledValue custom = new LabeledValue();
        custom.SetName(parser.GetNodeFullText());
        custom.SetKind(parser.GetNodeName());
        string parameters = "";
        for (int i = 0; i < parser.GetAttributeCount(); i++) {
          parameters += i == 0 ? "" : ";";
          parameters = parameters + parser.GetAttributeName(i) + "=" + parser.GetAttributeValueAt(i);
        }
        custom.SetValue(parameters);
        GetCustomProperties().Add(custom);
      }
    }
  }
  protected internal override string GetDavPrefix() {
    // Defaults to "D:". A DAV declaration with a non-empty prefix other than D overrides it, and
    // the last such declaration wins; for example, prefix "dav" gives "dav:".
    string prefix = "D:";
    for (int i = 0; i < namespaces.Count; i++) {
      NamespaceDeclaration declaration = (NamespaceDeclaration) namespaces[i];
      if (declaration.GetNamespaceUri().Equals(DavNamespaceUri) && declaration.GetPrefix().Length > 0 && !declaration.GetPrefix().Equals("D")) {
        prefix = ((NamespaceDeclaration) namespaces[i]).GetPrefix() + ":";
      }
    }
    return prefix;
  }
  private string GetCardDavPrefix() {
    string prefix = "C:";
    for (int i = 0; i < namespaces.Count; i++) {
      NamespaceDeclaration declaration = (NamespaceDeclaration) namespaces[i];
      if (declaration.GetNamespaceUri().Equals(CardDavNamespaceUri) && declaration.GetPrefix().Length > 0 && !declaration.GetPrefix().Equals("C")) {
        prefix = ((NamespaceDeclaration) namespaces[i]).GetPrefix() + ":";
      }
    }
    return prefix;
  }
  /// <summary>
  /// Gives each declaration of the three known URIs a default prefix when its own prefix is empty,
  /// and adds a declaration for any URI that is missing, so every generated body can use all three
  /// prefixes.
  /// </summary>
  protected internal override void EnsureDavNamespace() {
    bool hasDav = false;
    bool hasCardDav = false;
    bool hasCalendarServer = false;
    for (int i = 0; i < namespaces.Count; i++) {
      NamespaceDeclaration declaration = (NamespaceDeclaration) namespaces[i];
      if (DavNamespaceUri.Equals(declaration.GetNamespaceUri())) {
        if (StringUtil.IsNullOrEmpty(declaration.GetPrefix())) {
          declaration.SetPrefix(CardDavClient.DavPrefix);
        }
        hasDav = true;
      }
      if (CardDavNamespaceUri.Equals(declaration.GetNamespaceUri())) {
        if (StringUtil.IsNullOrEmpty(declaration.GetPrefix())) {
          declaration.SetPrefix(CardDavClient.CardDavPrefix);
        }
        hasCardDav = true;
      }
      if (CalendarServerNamespaceUri.Equals(declaration.GetNamespaceUri())) {
        if (StringUtil.IsNullOrEmpty(declaration.GetPrefix())) {
          declaration.SetPrefix(CardDavClient.CalendarServerPrefix);
        }
        hasCalendarServer = true;
      }
    }
    if (!hasDav) {
      namespaces.Add(new NamespaceDeclaration(DavNamespaceUri, CardDavClient.DavPrefix));
    }
    if (!hasCardDav) {
      namespaces.Add(new NamespaceDeclaration(CardDavClient.CardDavNamespaceUri, CardDavClient.CardDavPrefix));
    }
    if (!hasCalendarServer) {
      namespaces.Add(new NamespaceDeclaration(CardDavClient.CalendarServerNamespaceUri, CardDavClient.CalendarServerPrefix));
    }
  }
  /// <summary>
  /// Builds an extended MKCOL body whose resourcetype marks the new collection as an addressbook,
  /// followed by the optional display name and description.
  /// </summary>
  private string BuildMkcolBody(string displayName, string description) {
    TextBuffer buffer = new TextBuffer();
    string davPrefix = GetDavPrefix();
    string cardDavPrefix = GetCardDavPrefix();
    buffer.Append(XmlDeclaration);
    buffer.Append("\r\n<" + davPrefix + "mkcol" + BuildNamespaceDeclarations() + ">\r\n");
    buffer.Append("<" + davPrefix + "set>\r\n<" + davPrefix + "prop>\r\n");
    WriteOpenTag(buffer, davPrefix, "resourcetype");
    WriteElement(buffer, davPrefix, "collection", null);
    WriteElement(buffer, cardDavPrefix, "addressbook", null);
    WriteCloseTag(buffer, davPrefix, "resourcetype");
    if (!StringUtil.IsNullOrEmpty(displayName)) {
      WriteElement(buffer, davPrefix, "displayname", EscapeXml(displayName));
    }
    if (!StringUtil.IsNullOrEmpty(description)) {
      // The description's xml:lang is "en" whenever descriptionLanguage is empty.
      string languageAttribute = "xml:lang=\"" + (descriptionLanguage.Length == 0 ? "en" : descriptionLanguage) + "\"";
      WriteElementAttr(buffer, cardDavPrefix, "addressbook-description", EscapeXml(description), languageAttribute);
    }
    buffer.Append("</" + davPrefix + "prop>\r\n</" + davPrefix + "set>\r\n</" + davPrefix + "mkcol>\r\n");
    return buffer.GetText();
  }
  private void UpdateEtagFromResponse() {
    // The ETag is looked up in the requestHeaders collection; when no such header is found,
    // ItemEtag becomes empty.
    Header2 header = HeaderParser.FindHeader(requestHeaders, "ETag");
    if (header == null) {
      SetItemEtag("");
      return;
    }
    SetItemEtag(header.GetHeaderValue());
  }
  internal static void WriteOpenTag(TextBuffer buffer, string prefix, string tagName) {
    WriteOpenTagWithAttr(buffer, prefix, tagName, "");
  }
  internal static void WriteOpenTagWithAttr(TextBuffer buffer, string prefix, string tagName, string attributes) {
    buffer.Append("<" + prefix + tagName);
    if (attributes.Length > 0) {
      // A separating space is added only when the attribute text does not already start with one,
      // so " a=1" and "a=1" give the same tag.
      if (attributes[0] != ' ') {
        buffer.AppendChar(' ');
      }
      buffer.Append(attributes);
    }
    buffer.Append(">\r\n");
  }
  internal static void WriteCloseTag(TextBuffer buffer, string prefix, string tagName) {
    buffer.Append("</" + prefix + tagName + ">\r\n");
  }
  internal static void WriteIntElement(TextBuffer buffer, string prefix, string tagName, int value) {
    WriteIntElementAttr(buffer, prefix, tagName, value, "");
  }
  internal static void WriteIntElementAttr(TextBuffer buffer, string prefix, string tagName, int value, string attributes) {
    WriteElementAttr(buffer, prefix, tagName, value + "", attributes);
  }
  internal static void WriteElement(TextBuffer buffer, string prefix, string tagName, string value) {
    WriteElementAttr(buffer, prefix, tagName, value, "");
  }
  internal static void WriteElementAttr(TextBuffer buffer, string prefix, string tagName, string value, string attributes) {
    buffer.Append("<" + prefix + tagName);
    if (attributes.Length > 0) {
      if (attributes[0] != ' ') {
        buffer.AppendChar(' ');
      }
      buffer.Append(attributes);
    }
    // A null or empty value gives a self-closing element; the MKCOL body relies on this for
    // collection and addressbook.
    if (value == null || value.Length == 0) {
      buffer.Append("/>\r\n");
      return;
    }
    buffer.Append(">" + value + "</" + prefix + tagName + ">\r\n");
  }
  internal static void WriteIntProperty(TextBuffer buffer, string propertyName, int value) {
    WriteIntPropertyParam(buffer, propertyName, value, "");
  }
  internal static void WriteProperty(TextBuffer buffer, string propertyName, string value) {
    WriteParamProperty(buffer, propertyName, value, "");
  }
  /// <summary>
  /// An int always turns into non-empty text, even 0 becomes "0", so integer properties are always
  /// written.
  /// </summary>
  internal static void WriteIntPropertyParam(TextBuffer buffer, string propertyName, int value, string parameters) {
    WriteParamProperty(buffer, propertyName, value + "", parameters);
  }
  internal static void WriteParamProperty(TextBuffer buffer, string propertyName, string value, string parameters) {
    // The whole line, parameters included, is left out when the value is empty. Example: TEL with
    // value 555 and parameters TYPE=work is written as TEL;TYPE=work:555 followed by the line
    // ending.
    if (value != null && value.Length > 0) {
      buffer.Append(propertyName);
      if (parameters.Length > 0) {
        buffer.Append(";" + parameters);
      }
      buffer.Append(":" + value + LineEnding);
    }
  }
  internal static void WriteSimpleProperty(TextBuffer buffer, string propertyName, string value) {
    if (value != null && value.Length > 0) {
      buffer.Append(propertyName);
      // A value from GetNodeWithParams that carries parameters already starts with ";" and
      // contains its own ":", so it is appended directly. For example, LOGO with ";TYPE=png:data"
      // is written as LOGO;TYPE=png:data.
      if (value.StartsWith(";", StringComparison.Ordinal)) {
        buffer.Append(value + LineEnding);
        return;
      }
      buffer.Append(":" + value + LineEnding);
    }
  }
  private static string CombineUrl(string baseUrl, string path) {
    int schemeIndex = baseUrl.IndexOf("://", StringComparison.Ordinal);
    int index = baseUrl.IndexOf("/", schemeIndex < 0 ? 0 : schemeIndex + 3, StringComparison.Ordinal);
    if (index < 0 && schemeIndex >= 0 && baseUrl.Length > schemeIndex + 3) {
      index = baseUrl.Length;
    }
    if (index < 0) {
      throw new NativeException(202, "Invalid URL: " + baseUrl);
    }
    string root = StringUtil.Substring(baseUrl, 0, index);
    path = StringUtil.Normalize(path);
    if (!path.StartsWith("/", StringComparison.Ordinal)) {
      path = "/" + path;
    }
    return root + path;
  }
  private static string ResolveHref(string baseUrl, string href) {
    // Only hrefs starting with "/" are joined to the base host; absolute or relative hrefs are
    // returned unchanged.
    if (!href.StartsWith("/", StringComparison.Ordinal)) {
      return href;
    }
    return CombineUrl(baseUrl, href);
  }
  private static string VcardToXml(string vcard) {
    TextBuffer output = new TextBuffer();
    Asn1Support.ObjectList headers = new Asn1Support.ObjectList();
    Asn1Support.TextBuffer normalized = new Asn1Support.TextBuffer();
    // Normalizes every line break to CRLF before header parsing: a lone LF gets a CR before it and
    // a lone CR gets an LF after it. For example, "A\nB\r" becomes "A\r\nB\r\n". A LF at index 0
    // is left alone.
    for (int i = 0; i < vcard.Length; i++) {
      if (i > 0 && vcard[i] == '\n' && vcard[i - 1] != '\r') {
        normalized.AppendChar('\r');
      }
      normalized.AppendChar(vcard[i]);
      if (vcard[i] == '\r') {
        if (i == vcard.Length - 1 || vcard[i + 1] != '\n') {
          normalized.AppendChar('\n');
        }
      }
    }
    HeaderParser.ParseInto(headers, normalized.ToText());
    for (int j = 0; j < headers.Count; j++) {
      Header2 header = (Header2) headers[j];
      // BEGIN and END lines become an opening and closing tag named after their value, which gives
      // the VCARD root used by ReadVcard.
      if (header.IsNamed("BEGIN")) {
        output.Append("<" + header.GetHeaderValue() + ">\r\n");
      } else if (header.IsNamed("END")) {
        output.Append("</" + header.GetHeaderValue() + ">\r\n");
      } else {
        // The header name is split on ";": the first token becomes the tag and the rest become
        // attributes. For example, name TEL;TYPE=work with value 555 gives <TEL
        // TYPE="work">555</TEL>. Tokens that do not split into exactly two parts on "=" are added
        // bare.
        Asn1Support.StringTokenizer tokenizer = new Asn1Support.StringTokenizer(header.GetHeaderName(), ";");
        string tagName = tokenizer.NextToken();
        string attributes = "";
        while (tokenizer.HasMoreTokens()) {
          string token = tokenizer.NextToken();
          string[] parts = StringUtil.Split(token, "=", false, false);
          if (parts.Length == 2) {
            // "\r\n " sequences, CRLF followed by a space, are removed so that folded continuation
            // lines join back into one value before escaping.
            token = parts.GetValue(0) + "=\"" + EscapeXml(parts.GetValue(1).ToString().Replace("\r\n ", "")) + "\"";
          }
          attributes = attributes + " " + token;
        }
        output.Append("<" + tagName + attributes + ">");
        output.Append(EscapeXml(header.GetHeaderValue().Replace("\r\n ", "")));
        output.Append("</" + tagName + ">\r\n");
      }
    }
    return output.GetText();
  }
  private static string GetNodeText(XmlParser parser) {
    // A null path makes GetNodeWithParams read the parser's current node without moving it.
    return GetNodeWithParams(parser, null);
  }
  private static string GetNodeWithParams(XmlParser parser, string path) {
    if (path != null && ! parser.SetXPath(path)) {
      return "";
    }
    string result = "";
    for (int i = 0; i < parser.GetAttributeCount(); i++) {
      // Encodes the attributes as ";A=x;B=y:" ahead of the content. For example, TYPE=png and
      // ENCODING=b with content "data" give ";TYPE=png;ENCODING=b:data". Without attributes only
      // the content is returned. A missing path gives "".
      result += i == 0 ? ";" : "";
      result = result + parser.GetAttributeName(i) + "=" + parser.GetAttributeValueAt(i);
      result += i == parser.GetAttributeCount() - 1 ? ":" : ";";
    }
    return result + parser.GetNodeName();
  }
  private static string EscapeXml(string text) {
    Asn1Support.TextBuffer output = new Asn1Support.TextBuffer();
    {
      char c;
      int i = 0;
      for (; i < text.Length; i++) {
        c = text[i];
        // Only the five XML special characters are replaced; for example, "a<b&c" becomes
        // "a&lt;b&amp;c". Every other character is copied as is.
        switch (c) {
          case '<':  output.AppendString("&lt;");  continue;
          case '>':  output.AppendString("&gt;");  continue;
          case '\'':  output.AppendString("&apos;");  continue;
          case '"':  output.AppendString("&quot;");  continue;
          case '&':  output.AppendString("&amp;");  continue;
        }
        output.AppendChar(c);
      }
    }
    return output.ToText();
  }
  private static Asn1Support.ObjectList SplitLines(string text) {
    Asn1Support.ObjectList lines = new Asn1Support.ObjectList();
    // Text with n newlines yields n+1 entries, so empty text yields one empty entry and a trailing
    // newline yields an empty last entry.
    int index = - 1;
    int start = 0;
    for (; (index = text.IndexOf("\n", start, StringComparison.Ordinal)) != -1;
      start = index + 1) {
      string line = StringUtil.Substring(text, start, index);
      lines.Add(line);
    }
    lines.Add(StringUtil.SubstringFrom(text, start));
    return lines;
  }
}
}
