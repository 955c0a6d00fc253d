/*
 * Drives an OData client over the inherited HTTP connection. It builds request URLs from the
 * service root, resource path and query settings, adds version and accept headers, sends the
 * request, and parses the reply as EDMX metadata, an Atom feed or entry, or JSON. Parsed metadata
 * fills lists of entity sets, entity types and complex types, which callers walk through index
 * cursors. Parsed entries fill _entries, and the selected entry supplies the resource path, ETag
 * and body for later update, save and delete calls. Version headers from the server can change
 * _version between requests, and _version decides the header and body format. Schema, entry,
 * transfer, header and log events go to an optional component sink.
 */
namespace TlsHandshake {using System;

#pragma warning disable CS1591

/// <summary>
/// Index fields are cursors into the schema lists and _entries; an out-of-range cursor makes the
/// matching getter return null, 0 or _defaultEntry instead of throwing. _version starts equal to
/// _requestedVersion and holds the Protocol constants, with 3 meaning auto. _requestFormat holds
/// JsonFormat or AtomFormat, and _nameFormat holds NameOnly, NameAndEmail or EmailOnly.
/// _cookieValue holds header text that is kept across requests. The base class's cookie value
/// carries per-request header lines, and SendBytesAsync empties it after each request.
/// </summary>
internal class ODataConnection: HttpConnection {public const int ErrorInvalidIndex = 432;public const int ErrorServiceRootNotSet = 901;public const int ErrorServerResponse = 902;public const int ErrorEntityTypeNotFound = 903;public const int ErrorInvalidNameFormat = 905;public const int ErrorInvalidState2 = 906;public const int ProtocolV2 = 0;public const int ProtocolV3 = 1;public const int ProtocolV4 = 2;public const int ProtocolAuto = 3;public const int JsonFormat = 0;public const int AtomFormat = 1;public const int NameOnly = 0;public const int NameAndEmail = 1;public const int EmailOnly = 2;public const string AtomNamespace = "http://www.w3.org/2005/Atom";public const string DataServicesNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices";public const string DataServicesMetadataNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";public const string DataServicesSchemeNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/scheme";public const string ODataDataNamespace = "http://docs.oasis-open.org/odata/ns/data";public const string ODataMetadataNamespace = "http://docs.oasis-open.org/odata/ns/metadata";public const string ODataSchemeNamespace = "http://docs.oasis-open.org/odata/ns/scheme";private IComponentCore _events;private int _entitySetIndex;private int _propertyIndex;private int _complexPropertyIndex;private int _associationIndex;private int _complexTypeIndex;private int _entryIndex;private int _nameFormat;private DocumentLoader _xml;private JsonPathReader _json;private string _serviceRootUri = "";private string _resourcePath = "";private string _queryOptions = "";private string _filter = "";private string _orderBy = "";private string _select = "";private string _skip = "";private string _top = "";private string _skipToken = "";private AtomFeed _feedInfo = new AtomFeed();private Common.ObjectList _entries = new Common.ObjectList();private Common.ObjectList _entitySets = new Common.ObjectList();private Common.ObjectList _entityTypes = new Common.ObjectList();private Common.ObjectList _complexTypes = new Common.ObjectList();private AtomEntry _defaultEntry = new AtomEntry();private int _totalCount;private int _requestFormat;private string _cookieValue = "";private int _requestedVersion = 3;private int _version = 3;private bool _encodeResourcePath = true;

/// <summary>
/// Asynchronous twin of ResetState, used by InterruptAsync. It clears the schema lists, cursors,
/// entries and held headers, resets both parsers, sets the requested version back to 3 (auto) and
/// passes 60 to SetTimeout8. _skipToken and the query strings are left as they are.
/// </summary>
private async System.Threading.Tasks.Task ClearAsync() {_entitySets.Clear();_entityTypes.Clear();_complexTypes.Clear();_entitySetIndex = 0;_propertyIndex = 0;_complexPropertyIndex = 0;_associationIndex = 0;_complexTypeIndex = 0;_cookieValue = "";_feedInfo = new AtomFeed();_defaultEntry = new AtomEntry();_entryIndex = 0;_entries.Clear();await _xml.ReadAllAsync().ConfigureAwait(false);_json.Reset();_totalCount = 0;_encodeResourcePath = true;SetRequestedVersion(3);base.SetTimeout8(60);}

internal static bool IsEmptyString(string value) {return value==null||value.Length==0;}

/// <summary>
/// Returns false when either side is null or empty, so two empty strings do not match. Otherwise it
/// compares invariant lower-cased copies; "EntityType" and "entitytype" match.
/// </summary>
internal static bool EqualsIgnoreCase(string first,string second) {if(IsEmptyString(first)||IsEmptyString(second)) {return false;}return first.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals(second.ToLower(System.Globalization.CultureInfo.InvariantCulture));}
private string CombinePath(string basePath,string relativePath,bool encode) {if(IsEmptyString(relativePath)) {return basePath;}if(IsEmptyString(basePath)) {return relativePath;}if(encode) {relativePath = ResolveUrl(relativePath,false);}return basePath+(basePath.EndsWith("/",StringComparison.Ordinal)?"":"/")+relativePath;}
/// <summary>
/// Uses "?" for the first query part and "&amp;" once a "?" is present: "u" plus "a=1" gives
/// "u?a=1", and adding "b=2" gives "u?a=1&amp;b=2". An empty query leaves url unchanged.
/// </summary>
private string AppendQuery(string url,string query) {if(IsEmptyString(query)) {return url;}return url+(url.IndexOf("?",StringComparison.Ordinal)<0?"?":"&")+query;}

/// <summary>
/// Encodes a non-empty body with Charset; a null or empty body sends LicenseChecker.Empty instead.
/// </summary>
private async System.Threading.Tasks.Task ExecuteRequestAsync(int verb,string url,string body) {if(!IsEmptyString(body)) {await SendBytesAsync(verb,url,Charset.GetBytes(body)).ConfigureAwait(false);}else {await SendBytesAsync(verb,url,LicenseChecker.Empty).ConfigureAwait(false);}}

/// <summary>
/// Runs one request and parses its reply. Held headers from _cookieValue are appended to the base
/// header text before RespondToChallengeAsync, and the base text is emptied afterwards even on
/// failure, so If-Match and version lines last for one request only. A leading Utf8Bom is dropped
/// before decoding. On a MailException, the original error is rethrown when the reply text is
/// empty, or when its code is 151 and the status line is a 4xx (&amp;&amp; binds first). Otherwise
/// the reply text becomes an ErrorServerResponse. The reply is parsed as JSON only when GetAccept()
/// is exactly "application/json".
/// </summary>
private async System.Threading.Tasks.Task SendBytesAsync(int verb,string url,byte[] body) {SetRedirectMode(1);NavigateTo(url);SetBody(body);if(GetCookieValue().Length>0) {base.SetCookieValue(base.GetCookieValue()+GetCookieValue());}MailException error = null;try {await RespondToChallengeAsync(verb).ConfigureAwait(false);}catch(MailException ex) {error = ex;}base.SetCookieValue("");byte[] data = GetRequestBody();string text = "";if(ByteBuffer.HasPrefix(data,Utf8Bom)) {text = Charset.GetString(data,Utf8Bom.Length,data.Length-Utf8Bom.Length);}else {text = Charset.GetString(data);}if(error!=null) {if(IsEmptyString(text)||error.GetErrorCode()==151&&ParseStatusLine(GetStatusLine()).StartsWith("4",StringComparison.Ordinal)) {throw error;}throw new MailException(ErrorServerResponse,text);}if(!IsEmptyString(text)) {if(GetAccept().Equals("application/json")) {Directive contentTypeField = HeaderBlock.FindField(ResponseCookies,"Content-Type");string contentType = contentTypeField==null?"":contentTypeField.GetValue();ParseJson(text,contentType);}else {await ParseResponseAsync(text).ConfigureAwait(false);}}}


/// <summary>
/// Utf8Bom is the prefix SendBytesAsync strips from replies. The constructor keeps the component as
/// the event sink only if it implements IComponentCore; without a sink the event-forwarding methods
/// below do nothing. Both parsers are created before ResetState runs because ResetState calls into
/// them.
/// </summary>
private static byte[] Utf8Bom = new byte[] {239,187,191};public ODataConnection(object component,object context): base(component,context) {if(component is IComponentCore) {_events = (IComponentCore)component;}_xml = new DocumentLoader(null,context);_json = new JsonPathReader(null,context);ResetState();}
/// <summary>
/// Disposes each parser that is not null, then calls the base Dispose3.
/// </summary>
public override void Dispose3(bool disposing) {if(_xml!=null) {_xml.Dispose();}if(_json!=null) {_json.Dispose();}base.Dispose3(disposing);}
/// <summary>
/// Stores the ExtractHeaderBlock result in _cookieValue rather than in the base value.
/// SendBytesAsync appends it to the base header text on every request, and the reset routines clear
/// it.
/// </summary>
public override void SetCookieValue(string value) {_cookieValue = TransferSession.ExtractHeaderBlock(value);}
public override string GetCookieValue() {return _cookieValue;}
/// <summary>
/// _queryOptions is appended as given by the query, save, update and delete URL builders. Filter,
/// order, select, skip and top are used only by ExecuteQueryAsync, which first passes them through
/// ResolveUrl(..., true).
/// </summary>
public string GetQueryOptions() {return _queryOptions;}
public void SetQueryOptions(string value) {_queryOptions = value;}
public string GetFilter() {return _filter;}
public void SetFilter(string value) {_filter = value;}
public string GetOrderBy() {return _orderBy;}
public void SetOrderBy(string value) {_orderBy = value;}
public string GetSelect() {return _select;}
public void SetSelect(string value) {_select = value;}
public string GetSkip() {return _skip;}
public void SetSkip(string value) {_skip = value;}
public string GetTop() {return _top;}
public void SetTop(string value) {_top = value;}
/// <summary>
/// SetEntryIndex also overwrites this with the selected entry's edit link, so selecting an entry
/// changes the target of later update and delete calls.
/// </summary>
public string GetResourcePath() {return _resourcePath;}
public void SetResourcePath(string value) {_resourcePath = value;}
public int GetRequestedVersion() {return _requestedVersion;}
/// <summary>
/// Sets the requested and the current version together. Only _version changes later, when a reply
/// carries an OData-Version or DataServiceVersion header.
/// </summary>
public void SetRequestedVersion(int value) {_requestedVersion = value;_version = value;}
/// <summary>
/// Returns null for an out-of-range cursor, which includes the case of no selected entity type,
/// because GetAssociationCount is then 0. GetSelectedEntityType can still throw
/// ErrorEntityTypeNotFound here.
/// </summary>
public AssociationType GetSelectedAssociation() {if(_associationIndex<0||_associationIndex>=GetAssociationCount()) {return null;}return (AssociationType)GetSelectedEntityType().GetNavigationProperties()[_associationIndex];}
public int GetAssociationCount() {EntityType entityType = GetSelectedEntityType();if(entityType==null) {return 0;}return entityType.GetNavigationProperties().Count;}
public int GetSelectedAssociationIndex() {return _associationIndex;}
/// <summary>
/// Unlike the private setter, an out-of-range index raises ErrorInvalidIndex.
/// </summary>
public void SelectAssociation(int index) {if(index<0||index>=GetAssociationCount()) {throw new MailException(ErrorInvalidIndex,"Invalid index (out of bounds).");}SetAssociationIndex(index);}
private void SetAssociationIndex(int index) {_associationIndex = index;}
public EntitySetEnd GetSelectedEntitySet() {if(_entitySetIndex<0||_entitySetIndex>=GetEntitySetCount()) {return null;}return (EntitySetEnd)_entitySets[_entitySetIndex];}
/// <summary>
/// Matches the selected set's type name case-insensitively against the qualified "Schema.Name" of
/// each entity type. It returns null only when no set is selected. A set whose type is missing
/// raises ErrorEntityTypeNotFound, which also reaches callers of the property and association
/// getters.
/// </summary>
private EntityType GetSelectedEntityType() {EntitySetEnd entitySet = GetSelectedEntitySet();if(entitySet==null) {return null;}int index = FindSchemaItem(_entityTypes,entitySet.GetEntityType(),true);if(index<0) {throw new MailException(ErrorEntityTypeNotFound,"Cannot find entity type: "+entitySet.GetEntityType()+".");}return (EntityType)_entityTypes[index];}
public int GetEntitySetCount() {return _entitySets.Count;}
public int GetSelectedEntitySetIndex() {return _entitySetIndex;}
/// <summary>
/// Raises ErrorInvalidIndex when no entity sets are loaded, even for index 0.
/// </summary>
public void SelectEntitySetByIndex(int index) {if(index<0||index>=GetEntitySetCount()) {throw new MailException(ErrorInvalidIndex,"Invalid index (out of bounds).");}ApplyEntitySet(index);}
/// <summary>
/// Selecting a set resets the property cursor, which also picks the complex type of property 0, and
/// resets the association cursor. It raises one property event per property of the set's type and
/// waits on each in turn. A type with properties Id and Name fires two events in that order.
/// </summary>
private void ApplyEntitySet(int index) {_entitySetIndex = index;SetPropertyIndex(0);EntityType entityType = GetSelectedEntityType();if(entityType!=null) {for(int i = 0; i<entityType.GetProperties().Count; i++) {TypedElement property = (TypedElement)GetSelectedEntityType().GetProperties()[i];Common.SyncExtensions.WaitSync(FirePropertyAsync(property.GetName4(),property.GetEdmType(),property.IsNullable()));}}SetAssociationIndex(0);}
/// <summary>
/// Returns null when no entity set is selected.
/// </summary>
public string[] GetEntityKeys() {EntityType entityType = GetSelectedEntityType();if(entityType==null) {return null;}return entityType.GetKeyNames();}
public TypedElement GetSelectedProperty() {if(_propertyIndex<0||_propertyIndex>=GetPropertyCount()) {return null;}return (TypedElement)GetSelectedEntityType().GetProperties()[_propertyIndex];}
public int GetPropertyCount() {EntityType entityType = GetSelectedEntityType();if(entityType==null) {return 0;}return entityType.GetProperties().Count;}
public int GetSelectedPropertyIndex() {return _propertyIndex;}
public void SelectPropertyByIndex(int index) {if(index<0||index>=GetPropertyCount()) {throw new MailException(ErrorInvalidIndex,"Invalid index (out of bounds).");}SetPropertyIndex(index);}
/// <summary>
/// An out-of-range index only resets the cursor to 0 and leaves _complexTypeIndex unchanged. A
/// valid index sets the complex-type cursor to the match of the property's EDM type among the
/// qualified complex type names, or to -1 when there is no match, so GetSelectedComplexType then
/// returns null. The complex property cursor then goes back to 0.
/// </summary>
private void SetPropertyIndex(int index) {if(index<0||index>=GetPropertyCount()) {_propertyIndex = 0;return;}_propertyIndex = index;_complexTypeIndex = FindSchemaItem(_complexTypes,GetSelectedProperty().GetEdmType(),true);SetComplexPropertyIndex(0);}
public ComplexType GetSelectedComplexType() {if(_complexTypeIndex<0||_complexTypeIndex>=_complexTypes.Count) {return null;}return (ComplexType)_complexTypes[_complexTypeIndex];}
/// <summary>
/// Returns null when no complex type is selected or the cursor is outside that type's property
/// list.
/// </summary>
public TypedElement GetSelectedComplexProperty() {ComplexType complexType = GetSelectedComplexType();if(complexType==null) {return null;}if(_complexPropertyIndex<0||_complexPropertyIndex>=complexType.GetProperties().Count) {return null;}return (TypedElement)complexType.GetProperties()[_complexPropertyIndex];}
public int GetComplexPropertyCount() {ComplexType complexType = GetSelectedComplexType();if(complexType==null) {return 0;}return complexType.GetProperties().Count;}
public int GetSelectedComplexPropertyIndex() {return _complexPropertyIndex;}
/// <summary>
/// The bounds come from the selected complex type. With none selected the count is 0, so every
/// index raises ErrorInvalidIndex.
/// </summary>
public void SelectComplexPropertyByIndex(int index) {if(index<0||index>=GetComplexPropertyCount()) {throw new MailException(ErrorInvalidIndex,"Invalid index (out of bounds).");}SetComplexPropertyIndex(index);}
private void SetComplexPropertyIndex(int index) {_complexPropertyIndex = index;}
/// <summary>
/// The entry accessors from here on act on CurrentEntry. With no entries, or with the cursor out of
/// range, they read and write _defaultEntry.
/// </summary>
public string GetEntryId() {return CurrentEntry().ReadId();}
public void SetEntryId(string value) {CurrentEntry().SetId(value);}
/// <summary>
/// Which part of the author is read or written depends on _nameFormat, which is set through the
/// NameAndEmailFormat configuration entry.
/// </summary>
public string GetDisplayName() {return CurrentEntry().GetAuthorPart(_nameFormat);}
public void SetDisplayName(string value) {CurrentEntry().SetAuthorPart(_nameFormat,value);}
public string GetServiceRootUri() {return _serviceRootUri;}
public void SetServiceRootUri(string value) {_serviceRootUri = value;}
private int GetNameFormat() {return _nameFormat;}
/// <summary>
/// Accepts only 0 to 2, the NameOnly, NameAndEmail and EmailOnly values. Any other value raises
/// ErrorInvalidNameFormat and keeps the old format.
/// </summary>
private void SetNameFormat(int format) {if(format<0||format>2) {throw new MailException(ErrorInvalidNameFormat,"NameAndEmailFormat must be between 0 and 2.");}_nameFormat = format;}
/// <summary>
/// Synchronous reset run by the constructor. It matches ClearAsync step for step, except that the
/// XML loader is reset with ReadAll.
/// </summary>
private void ResetState() {_entitySets.Clear();_entityTypes.Clear();_complexTypes.Clear();_entitySetIndex = 0;_propertyIndex = 0;_complexPropertyIndex = 0;_associationIndex = 0;_complexTypeIndex = 0;_cookieValue = "";_feedInfo = new AtomFeed();_defaultEntry = new AtomEntry();_entryIndex = 0;_entries.Clear();_xml.ReadAll();_json.Reset();_totalCount = 0;_encodeResourcePath = true;SetRequestedVersion(3);base.SetTimeout8(60);}
public int GetEntryCount() {return _entries.Count;}
public string GetETag() {return CurrentEntry().GetEtag();}
public void SetETag(string value) {CurrentEntry().SetEtag(value);}
public int GetSelectedEntryIndex() {return _entryIndex;}
/// <summary>
/// -1 empties _entries and replaces _defaultEntry with a new entry, leaving _resourcePath
/// untouched. Any other out-of-range index raises ErrorInvalidIndex.
/// </summary>
public void SelectEntry(int index) {if(index==-1) {_entryIndex = 0;_entries.Clear();_defaultEntry = new AtomEntry();return;}if(index<0||index>=GetEntryCount()) {throw new MailException(ErrorInvalidIndex,"Invalid index (out of bounds).");}SetEntryIndex(index);}
/// <summary>
/// Copies the entry's edit link into _resourcePath. With no entries CurrentEntry falls back to
/// _defaultEntry, so the path becomes that entry's edit link.
/// </summary>
private void SetEntryIndex(int index) {_entryIndex = index;_resourcePath = CurrentEntry().GetEditLink();}
/// <summary>
/// Falls back to _defaultEntry for any out-of-range cursor, so callers need no null check.
/// </summary>
private AtomEntry CurrentEntry() {if(_entryIndex<0||_entryIndex>=GetEntryCount()) {return _defaultEntry;}return (AtomEntry)_entries[_entryIndex];}
public Common.ObjectList GetEntryAssociations() {return CurrentEntry().GetLinks();}
public Common.ObjectList GetEntryNavigationLinks() {return CurrentEntry().GetProperties();}
public string GetEntryTitle() {return CurrentEntry().ReadSummary();}
public void SetEntryTitle(string value) {CurrentEntry().SetSummary(value);}
public string GetEntrySummary() {return CurrentEntry().ReadTitle();}
public void SetEntrySummary(string value) {CurrentEntry().SetTitle(value);}
public string GetEntryUpdated() {return CurrentEntry().ReadCategoryTerm();}
public void SetEntryUpdated(string value) {CurrentEntry().SetCategoryTerm(value);}
public string GetEntryAuthor() {return CurrentEntry().ReadUpdated();}
public string GetEntryLink() {return CurrentEntry().GetXml();}
public void SetEntryLink(string value) {CurrentEntry().LoadXml(value);}

/// <summary>
/// Maps a server version string to a Protocol constant by its prefix: "4.0" gives 2, "3.0" gives 1,
/// "2.0" and "1.0" give 0, and "auto" in any case gives 3. "4.01" also gives 2. Unknown, null or
/// empty strings keep _version. A change is logged at level 1 before it takes effect, and
/// _requestedVersion is not touched.
/// </summary>
private async System.Threading.Tasks.Task SetVersionAsync(string version) {if(!StringUtil.IsNullOrEmpty(version)) {int newVersion = _version;if(version.StartsWith("4.0",StringComparison.Ordinal)) {newVersion = 2;}else if(version.StartsWith("3.0",StringComparison.Ordinal)) {newVersion = 1;}else if(version.StartsWith("2.0",StringComparison.Ordinal)) {newVersion = 0;}else if(version.StartsWith("1.0",StringComparison.Ordinal)) {newVersion = 0;}else if(StringUtil.EqualsNoCase(version,"auto")) {newVersion = 3;}if(newVersion!=_version) {await ExchangeAsync(1,"Changing OData Version to "+version,"Info",GetCancellationToken()).ConfigureAwait(false);_version = newVersion;}}}
/// <summary>
/// Chooses the list passed to SetContentEncoding. The Atom/XML types are used when _version is
/// below 2 or the Atom format is requested. Full-metadata JSON is used for version 2 with JSON
/// format, and verbose JSON for higher versions (auto) with JSON format. _version 3 with
/// _requestFormat 0 gives "application/json;odata=verbose". A _requestFormat other than 0 or 1 with
/// _version 2 or higher sets nothing.
/// </summary>
private void ApplyAcceptHeader() {if(_version<2||_requestFormat==1) {SetContentEncoding("application/atom+xml,application/atomsvc+xml,application/xml");}else if(_version==2&&_requestFormat==0) {SetContentEncoding("application/json;odata.metadata=full");}else if(_requestFormat==0) {SetContentEncoding("application/json;odata=verbose");}}
/// <summary>
/// Version 2 sends OData-MaxVersion 4.0. Versions 1 and 0 set both DataServiceVersion bounds to
/// Http30Version or Http20Version. Auto and any other value send both maximum headers. AddHeader
/// skips any header that is already present.
/// </summary>
private void ApplyVersionHeaders() {switch(_version) {case 2:AddHeader("OData-MaxVersion","4.0");break;case 1:AddHeader("MinDataServiceVersion",Http30Version);AddHeader("MaxDataServiceVersion",Http30Version);break;case 0:AddHeader("MinDataServiceVersion",Http20Version);AddHeader("MaxDataServiceVersion",Http20Version);break;default:AddHeader("OData-MaxVersion","4.0");AddHeader("MaxDataServiceVersion",Http30Version);break;}}
/// <summary>
/// Puts "name: value" and LineBreak in front of the base header text, so the line is cleared
/// together with that text after the next request. The presence check is HasHeader's substring
/// match.
/// </summary>
private void AddHeader(string name,string value) {if(!HasHeader(name)) {string headers = name+": "+value+LineBreak+base.GetCookieValue();base.SetCookieValue(headers);}}
public int GetTotalCount() {return _totalCount;}
public bool GetEncodeResourcePath() {return _encodeResourcePath;}
public void SetEncodeResourcePath(bool value) {_encodeResourcePath = value;}
/// <summary>
/// JSON bodies and PATCH property updates are used only for version 2 with JSON format. Every other
/// combination, including auto, writes Atom XML.
/// </summary>
private bool UseJson() {return _version==2&&_requestFormat==0;}
/// <summary>
/// The parsers set this from a next link, and ExecuteQueryAsync reads it. Neither reset routine
/// clears it, so a stored token keeps being sent until it is replaced or set to empty.
/// </summary>
public void SetSkipToken(string value) {_skipToken = value;}
public string GetSkipToken() {return _skipToken;}
public AtomFeed GetFeedInfo() {return _feedInfo;}
public void SetFeedInfo(AtomFeed value) {_feedInfo = value;}
/// <summary>
/// In auto mode it fetches metadata first, so that version headers in that reply can settle
/// _version before the headers and body format are chosen. It sends the selected entry with verb
/// code 2, the code SendRawRequestAsync uses for POST. The body is JSON from SerializeToBytes or
/// Atom written with the loader's namespaces. No If-Match header is added here.
/// </summary>
public async System.Threading.Tasks.Task SaveChangesAsync() {if(_version==ProtocolAuto) {await LoadMetadataAsync().ConfigureAwait(false);}AtomEntry entry = CurrentEntry();string url = _serviceRootUri;url = CombinePath(url,_resourcePath,GetEncodeResourcePath());url = AppendQuery(url,_queryOptions);ApplyAcceptHeader();ApplyVersionHeaders();if(UseJson()) {SetUserAgent("application/json");await SendBytesAsync(2,url,entry.SerializeToBytes()).ConfigureAwait(false);}else {SetUserAgent("application/atom+xml");string requestUrl = url;byte[] body = await entry.WriteFeedAsync(_xml.GetNamespaceList(),false,_version).ConfigureAwait(false);await SendBytesAsync(2,requestUrl,body).ConfigureAwait(false);}}

/// <summary>
/// FindEntry locates the entry, GetEntryPath turns the xpath into a path inside that entry, and the
/// text at that path is read. A missing entry or an empty path raises error 207.
/// </summary>
public async System.Threading.Tasks.Task<string> GetValueAsync(string xpath) {AtomEntry entry = FindEntry(xpath);string path = GetEntryPath(xpath,entry);if(entry!=null&&!IsEmptyString(path)) {return entry.ReadPathText(path);}throw new MailException(207,"Invalid xPath, please check if xPath is correct.");}
public string GetValue(string xpath) {AtomEntry entry = FindEntry(xpath);string path = GetEntryPath(xpath,entry);if(entry!=null&&!IsEmptyString(path)) {return entry.ReadPathText(path);}throw new MailException(207,"Invalid xPath, please check if xPath is correct.");}

/// <summary>
/// Changes only the local entry and sends nothing. UpdatePropertyAsync calls this after its request
/// so the local copy matches the server.
/// </summary>
public async System.Threading.Tasks.Task SetValueAsync(string xpath,string value) {AtomEntry entry = FindEntry(xpath);string path = GetEntryPath(xpath,entry);if(entry!=null&&!IsEmptyString(path)) {entry.SetPathText(path,value);}else {throw new MailException(207,"Invalid xPath, please check if xPath is correct.");}}

public void SetValue(string xpath,string value) {AtomEntry entry = FindEntry(xpath);string path = GetEntryPath(xpath,entry);if(entry!=null&&!IsEmptyString(path)) {entry.SetPathText(path,value);}else {throw new MailException(207,"Invalid xPath, please check if xPath is correct.");}}
/// <summary>
/// Matching is done on a lower-cased copy. "entry[n]/" is 1-based, so entry[2] gives _entries[1];
/// "/json/value/[n]/" is 1-based as well. The offsets 6 and 13 are the lengths of
/// "entry[" and "/json/value/[", and the index ends at the first "]/" in the path. A non-numeric or
/// out-of-range index gives null. Without an index, "entry/" or "json/" picks the first entry, or
/// the default entry when there are none. A relative path uses the selected entry, and any other
/// absolute path gives null.
/// </summary>
private AtomEntry FindEntry(string xpath) {if(IsEmptyString(xpath)) {return null;}xpath = xpath.ToLower(System.Globalization.CultureInfo.InvariantCulture);bool isJson = false;int start = xpath.IndexOf("entry[",StringComparison.Ordinal);if(start<0) {start = xpath.IndexOf("/json/value/[",StringComparison.Ordinal);isJson = true;}else {isJson = false;}if(start>=0) {int end = xpath.IndexOf("]/",StringComparison.Ordinal);if(end!=-1) {string indexText;if(isJson) {indexText = StringUtil.Substring(xpath,start+13,end);}else {indexText = StringUtil.Substring(xpath,start+6,end);}int index = 0;try {index = int.Parse(indexText);}catch(System.Exception) {return null;}if(isJson&&index>0&&index<=GetEntryCount()) {return (AtomEntry)_entries[index-1];}if(!isJson&&index>0&&index<=GetEntryCount()) {return (AtomEntry)_entries[index-1];}return null;}}else if(xpath.IndexOf("entry/",StringComparison.Ordinal)>=0||xpath.IndexOf("json/",StringComparison.Ordinal)>=0) {if(GetEntryCount()>0) {return (AtomEntry)_entries[0];}return _defaultEntry;}else if(xpath[0]!='/') {return CurrentEntry();}return null;}
/// <summary>
/// Turns a caller xpath into a path inside one entry. Matching here is case-sensitive on the
/// caller's text, unlike FindEntry. For JSON entries, an "entry[n]/" or "json/value/[n]/" prefix is
/// cut after its "]/", and "entry/" or "json/" is cut by fixed length, which assumes the path
/// starts with it. For Atom entries the result starts at "content/properties/" if present, else at
/// "properties/". A bare name gets the first property's annotation prefix, up to and including
/// "properties/", and is resolved again. With no properties the result is empty.
/// </summary>
private string GetEntryPath(string xpath,AtomEntry entry) {if(IsEmptyString(xpath)) {return "";}int start,end;if(entry!=null&&entry.IsJson()) {end = xpath.IndexOf("entry[",StringComparison.Ordinal);if(end>=0) {return StringUtil.SubstringFrom(xpath,xpath.IndexOf("]/",end,StringComparison.Ordinal)+2);}else if(xpath.IndexOf("entry/",StringComparison.Ordinal)>=0) {return StringUtil.SubstringFrom(xpath,6);}else if(xpath.IndexOf("json/value/[",StringComparison.Ordinal)>=0) {end = xpath.IndexOf("]/",12,StringComparison.Ordinal);if(end<0) {return "";}return StringUtil.SubstringFrom(xpath,end+2);}else if(xpath.IndexOf("json/",StringComparison.Ordinal)>=0) {return StringUtil.SubstringFrom(xpath,5);}return xpath;}start = xpath.IndexOf("properties/",StringComparison.Ordinal);if(start>=0) {if(xpath.IndexOf("content/properties/",StringComparison.Ordinal)>=0) {start = xpath.IndexOf("content/properties/",StringComparison.Ordinal);}return StringUtil.SubstringFrom(xpath,start);}string annotation = null;if(entry!=null&&entry.GetProperties().Count!=0) {annotation = ((ScalarProperty)entry.GetProperties()[0]).GetAnnotation();}if(annotation!=null) {int propertiesIndex = annotation.IndexOf("properties/",StringComparison.Ordinal);xpath = StringUtil.Substring(annotation,0,propertiesIndex+11)+xpath;return GetEntryPath(xpath,entry);}return "";}
/// <summary>
/// Handles component configuration entries. For most keys, when IsFlag is true the current value is
/// returned; otherwise the entry's value is stored. ReadFile and ReadJSONFile read a local file in
/// 16384-byte chunks, raise 305 on an IOException and close the stream in finally. The text goes to
/// the same XML or JSON parser used for replies, so entries or schema change just as after a
/// request. GenerateEntryXML returns the selected entry written with the loader's namespaces.
/// Unknown keys go to the base class.
/// </summary>
protected internal override async System.Threading.Tasks.Task<string> HandleRequestAsync(ConfigEntry entry) {string result;ByteBuffer buffer = new ByteBuffer();Common.StreamAdapter stream = null;if(entry.KeyEquals("TransferredHeaders")) {if(entry.IsFlag()) {return GetRawData();}else {return "";}}else if((entry.KeyEquals("ReadFile")||entry.KeyEquals("ReadJSONFile"))&&!entry.IsFlag()) {buffer = new ByteBuffer();stream = null;try {stream = Common.StreamAdapter.Wrap(new Common.ReadAheadStream(Common.StreamAdapter.GetStream(new Common.FileReadAdapter(entry.GetValue()))));byte[] chunk = new byte[16384];int read;while((read = await stream.ReadAsyncRange(chunk,0,chunk.Length).ConfigureAwait(false))>0) {buffer.AppendRange(chunk,0,read);}chunk = null;}catch(System.IO.IOException) {throw new MailException(305,"Can't read file \""+entry.GetValue()+"\".");}finally {if(stream!=null) {try {stream.Close();}catch(System.IO.IOException) {}}}if(entry.KeyEquals("ReadJSONFile")) {ParseJson(buffer.ToStringDefault(),"");}else {await ParseResponseAsync(buffer.ToStringDefault()).ConfigureAwait(false);}buffer = null;stream = null;return "";}else if(entry.KeyEquals("NameAndEmailFormat")) {int format;if(entry.IsFlag()) {format = GetNameFormat();result = format.ToString() ?? "";return result;}else {SetNameFormat(entry.GetInt());return "";}}else if(entry.KeyEquals("GenerateEntryXML")&&entry.IsFlag()) {byte[] entryXml = await CurrentEntry().WriteFeedAsync(_xml.GetNamespaceList(),true,_version).ConfigureAwait(false);result = StringUtil.BytesToString(entryXml);return result;}else if(entry.KeyEquals("EncodeResourcePath")) {if(entry.IsFlag()) {bool encode = GetEncodeResourcePath();result = encode.ToString() ?? "";return result;}else {SetEncodeResourcePath(entry.GetBool());return "";}}else if(entry.KeyEquals("RequestFormat")) {if(entry.IsFlag()) {result = _requestFormat.ToString() ?? "";return result;}else {_requestFormat = entry.GetInt();return "";}}result = await base.HandleRequestAsync(entry).ConfigureAwait(false);return result;}

private void ParseJson(string json,string contentType) {_json.Reset();_json.SetBuildDom(true);_json.SetValidate(true);_json.Parse(json);_json.SetXPath("/");int metadataLevel = AtomEntry.DetectMetadataLevel(contentType);if(_json.TryXPath("/json/@odata.context")) {string context = _json.GetNodeText();if(_json.TryXPath("/json/value")) {if(_json.GetNodeType()==1) {_entries.Clear();for(int i = 1;_json.TryXPath("/json/["+i.ToString()+"]");i++) {string name = _json.GetNodeName();if(EqualsIgnoreCase("value",name)) {for(int item = 1;_json.TryXPath((item==1?"":"../")+"["+item.ToString()+"]");item++) {AtomEntry entry = new AtomEntry(_json.CurrentNode,item,_json.GetXPath(),"/json/value/["+(_entries.Count+1).ToString()+"]/",metadataLevel,context,_resourcePath);_entries.Add(entry);Common.SyncExtensions.WaitSync(RaiseEntryAsync(entry));}}else if(EqualsIgnoreCase("@odata.nextLink",name)) {String nextLink = _json.GetNodeText();int index = nextLink.IndexOf("$skiptoken=",StringComparison.Ordinal);if(index>=0) {index+=11;_skipToken = StringUtil.Substring(nextLink,index,nextLink.Length);}}}}SetEntryIndex(0);}else {_entries.Clear();_json.SetXPath("/json");AtomEntry entry = new AtomEntry(_json.RootNode,1,_json.GetXPath(),"/json/",metadataLevel,context,_resourcePath);if(_json.TryXPath("/json/@odata.etag")) {string etag = _json.GetNodeText();if(!IsEmptyString(etag)) {entry.SetEtag(etag);}}_entries.Add(entry);Common.SyncExtensions.WaitSync(RaiseEntryAsync(entry));SetEntryIndex(0);}}else if(_json.TryXPath("/json/error")) {string message = "";if(_json.TryXPath("/json/error/code")) {message+="Code: "+_json.GetNodeText();}if(_json.TryXPath("/json/error/message")&&!IsEmptyString(_json.GetNodeText())) {if(!IsEmptyString(message)) {message+=", ";}message+="Message: "+_json.GetNodeText();}throw new MailException(ErrorServerResponse,message);}}

/// <summary>
/// Loads the reply into the XML loader with entity expansion off and branches on the root name.
/// "edmx" goes to ParseEdmxAsync. "feed" replaces _entries with one entry per entry child, with the
/// 1-based path "/feed/entry[k]". It also takes a skip token from a rel="next" link's href and
/// fills _totalCount from a count element, or 0 if that fails. "entry" gives one entry whose ETag
/// comes from an etag attribute or, failing that, the ETag response header. "error" throws
/// ErrorServerResponse, and any other root leaves the state as it was.
/// </summary>
private async System.Threading.Tasks.Task ParseResponseAsync(string response) {await _xml.ReadAllAsync().ConfigureAwait(false);_xml.SetExpandEntities(false);_xml.SetBuildDom(true);await _xml.WriteStringAsync(response).ConfigureAwait(false);_xml.ValidateXPath("/");string rootName = _xml.GetNodeQualifiedName();if(EqualsIgnoreCase(rootName,"edmx")) {await ParseEdmxAsync().ConfigureAwait(false);}else if(EqualsIgnoreCase(rootName,"feed")) {_entries.Clear();_xml.ValidateXPath("/feed");_feedInfo.SetRoot(_xml.RootNode);XmlNode node = _xml.RootNode.GetFirstChild();for(int position = 0;node!=null;position++) {if(EqualsIgnoreCase("entry",node.GetName5())) {AtomEntry entry = new AtomEntry(node,_xml.RootNode,position,"","/feed/entry["+(_entries.Count+1).ToString()+"]");_entries.Add(entry);await RaiseEntryAsync(entry).ConfigureAwait(false);}else if(EqualsIgnoreCase("link",node.GetName5())&&node.HasAttribute("rel","next")) {for(int i = 0;i<node.attributes.Count;i++) {AttributeEntry2 attribute = (AttributeEntry2)node.attributes[i];if(EqualsIgnoreCase(attribute.GetLocalName(),"href")) {string href = attribute.GetValue();int index = href.IndexOf("$skiptoken=",StringComparison.Ordinal);if(index<0) {break;}index+="$skiptoken=".Length;_skipToken = StringUtil.Substring(href,index,href.Length);break;}}}else if(EqualsIgnoreCase("count",node.GetName5())) {try {_totalCount = StringUtil.ParseInt(_xml.GetNodeInnerText());}catch(System.Exception) {_totalCount = 0;}}node = node.GetNextSibling();}SetEntryIndex(0);node = null;}else if(EqualsIgnoreCase(rootName,"entry")) {_entries.Clear();_xml.ValidateXPath("/entry");AtomEntry entry = new AtomEntry(_xml.RootNode,_xml.RootNode,0,"","/entry");string etag = _xml.GetAttributeValueByName("etag");if(IsEmptyString(etag)) {etag = GetETagHeader();}if(!IsEmptyString(etag)) {entry.SetEtag(etag);}_entries.Add(entry);await RaiseEntryAsync(entry).ConfigureAwait(false);SetEntryIndex(0);}else if(EqualsIgnoreCase(rootName,"error")) {string message = "";if(_xml.HasXPathMatch("/error/code")&&!IsEmptyString(_xml.GetNodeInnerText())) {message+="Code: "+_xml.GetNodeInnerText();}if(_xml.HasXPathMatch("/error/message")&&!IsEmptyString(_xml.GetNodeInnerText())) {if(!IsEmptyString(message)) {message+=", ";}message+="Message: "+_xml.GetNodeInnerText();}throw new MailException(ErrorServerResponse,message);}}

/// <summary>
/// Returns the value of the first response header named ETag in any case, or "" when there is none.
/// </summary>
private string GetETagHeader() {for(int i = 0; i<ResponseCookies.Count; i++) {Directive header = (Directive)ResponseCookies[i];if(EqualsIgnoreCase(header.GetName11(),"etag")) {return header.GetValue();}}return "";}
/// <summary>
/// Returns 2 only for the exact OASIS edmx URI together with Version "4.0". Anything else,
/// including "4.01", gives 1, which turns on the Association handling in ParseEdmxAsync.
/// </summary>
private static int GetSchemaVersion(string namespaceUri,string version) {if(namespaceUri.Equals("http://docs.oasis-open.org/odata/ns/edmx")&&version.Equals("4.0")) {return 2;}return 1;}

/// <summary>
/// Rebuilds all schema lists from the loaded EDMX and resets every cursor. Children of each Schema
/// are visited by position, with the count taken from GetNodeDepth. Entity sets in an
/// EntityContainer fire an entity event before they are added, and entity and complex types are
/// stored under the schema's Namespace. For schema version 1, each navigation property is filled
/// from its Association and the from-role and to-role ends. A missing one raises
/// ErrorEntityTypeNotFound, and a non-zero to-end delete action overrides the from-end's. Selecting
/// set 0 at the end throws ErrorInvalidIndex if there are no entity sets.
/// </summary>
private async System.Threading.Tasks.Task ParseEdmxAsync() {Common.ObjectList associations = new Common.ObjectList();_entitySets.Clear();_entityTypes.Clear();_complexTypes.Clear();_complexPropertyIndex = _associationIndex = _complexTypeIndex = _propertyIndex = _entitySetIndex = 0;_xml.ValidateXPath("/Edmx");int schemaVersion = GetSchemaVersion(_xml.GetNodeLocalName(),_xml.GetAttributeValueByName("Version"));_xml.ValidateXPath("/Edmx/DataServices");for(int schema = 1;_xml.TrySelectXPath("/Edmx/DataServices/Schema["+schema.ToString()+"]");schema++) {string schemaNamespace = _xml.GetAttributeValueByName("Namespace");for(int childCount = _xml.GetNodeDepth(),child = 1;child<=childCount;child++) {String childPath = "/Edmx/DataServices/Schema["+schema.ToString()+"]/["+child.ToString()+"]";_xml.ValidateXPath(childPath);if(EqualsIgnoreCase(_xml.GetNodeQualifiedName(),"EntityContainer")) {for(int set = 1;_xml.TrySelectXPath(childPath+"/EntitySet["+set.ToString()+"]");set++) {EntitySetEnd entitySet = new EntitySetEnd(schemaNamespace,_xml,schemaVersion);await FireEntityAsync(entitySet.GetName4()).ConfigureAwait(false);_entitySets.Add(entitySet);}continue;}else if(EqualsIgnoreCase(_xml.GetNodeQualifiedName(),"EntityType")) {_entityTypes.Add(new EntityType(schemaNamespace,_xml,schemaVersion));}else if(EqualsIgnoreCase(_xml.GetNodeQualifiedName(),"ComplexType")) {_complexTypes.Add(new ComplexType(schemaNamespace,_xml,schemaVersion));}else if(schemaVersion<2&&EqualsIgnoreCase(_xml.GetNodeQualifiedName(),"Association")) {associations.Add(new Association(schemaNamespace,_xml));}}}if(schemaVersion<2) {for(int t = 0;t<_entityTypes.Count;t++) {EntityType entityType = (EntityType)_entityTypes[t];for(int n = 0;n<entityType.GetNavigationProperties().Count;n++) {AssociationType navigation = (AssociationType)entityType.GetNavigationProperties()[n];int index = FindSchemaItem(associations,navigation.GetRelationship(),true);if(index<0) {throw new MailException(ErrorEntityTypeNotFound,"Cannot find relationship: "+navigation.GetRelationship()+".");}Association association = (Association)associations[index];navigation.SetLongDescription(association.GetLongDescription());navigation.SetSummary(association.GetSummary());AssociationEnd fromEnd = association.FindEnd(navigation.GetFromRole());if(fromEnd==null) {throw new MailException(ErrorEntityTypeNotFound,"Cannot find from role: "+navigation.GetFromRole()+".");}navigation.SetMultiplicity(fromEnd.GetLongDescription());navigation.SetAlias(fromEnd.GetTypeName());navigation.SetDepth(fromEnd.GetMultiplicity());navigation.SetTarget(fromEnd.GetSummary());if(fromEnd.GetDeleteAction()!=0) {navigation.SetDeleteAction(fromEnd.GetDeleteAction());}AssociationEnd toEnd = association.FindEnd(navigation.GetToRole());if(toEnd==null) {throw new MailException(ErrorEntityTypeNotFound,"Cannot find to role: "+navigation.GetToRole()+".");}navigation.SetOwner(toEnd.GetLongDescription());navigation.SetDescription(toEnd.GetTypeName());navigation.SetSequence(toEnd.GetMultiplicity());navigation.SetScope(toEnd.GetSummary());if(toEnd.GetDeleteAction()!=0) {navigation.SetDeleteAction(toEnd.GetDeleteAction());}}}}SelectEntitySetByIndex(0);associations = null;}
/// <summary>
/// Returns the first match, or -1. With qualified true the name is compared with "Schema.Name":
/// "NS.Person" matches type Person in schema NS, but "Person" does not. Case is ignored, and an
/// empty name never matches.
/// </summary>
private int FindSchemaItem(Common.ObjectList items,string name,bool qualified) {if(IsEmptyString(name)) {return -1;}for(int i = 0; i<items.Count; i++) {SchemaItem item = (SchemaItem)items[i];if(EqualsIgnoreCase(name,(qualified?item.GetSchemaName()+".":"")+item.GetName4())) {return i;}}return -1;}

/// <summary>
/// Searches only the XML loader, which holds the last Atom or EDMX reply; JSON replies are not
/// searched.
/// </summary>
public async System.Threading.Tasks.Task<bool> ExistsAsync(string xpath) {return _xml.HasElement(xpath);}
public bool Exists(string xpath) {return _xml.HasElement(xpath);}
/// <summary>
/// Sends the given method to url exactly as passed, without accept or version headers. GET, DELETE,
/// HEAD, POST and PUT map to verb codes 1, 6, 3, 2 and 5. MERGE is set by name through SetVerb with
/// code 5, and any other name through SetVerb with code 1. A null or empty method means GET. The
/// name set through SetVerb is cleared in finally, even when the request throws.
/// </summary>
public async System.Threading.Tasks.Task SendRawRequestAsync(string method,string url,string body) {if(IsEmptyString(method)) {method = "GET";}method = method.ToUpper(System.Globalization.CultureInfo.InvariantCulture);int verb = 1;bool verbSet = false;if(EqualsIgnoreCase(method,"GET")) {verb = 1;}else if(EqualsIgnoreCase(method,"DELETE")) {verb = 6;}else if(EqualsIgnoreCase(method,"HEAD")) {verb = 3;}else if(EqualsIgnoreCase(method,"POST")) {verb = 2;}else if(EqualsIgnoreCase(method,"PUT")) {verb = 5;}else if(EqualsIgnoreCase(method,"MERGE")) {SetVerb(method);verbSet = true;verb = 5;}else {SetVerb(method);verbSet = true;}try {await ExecuteRequestAsync(verb,url,body).ConfigureAwait(false);}finally {if(verbSet) {SetVerb("");}}}

/// <summary>
/// Sends DELETE (code 6) and, unless the header text already mentions If-Match, puts an If-Match
/// line with the entry's ETag in front. The entry is then removed locally, and if the cursor points
/// past the end it moves to the last entry: deleting index 2 of 3 selects index 1 and its edit
/// link. Deleting the only entry calls SelectEntry(-1), which empties the list.
/// </summary>
public async System.Threading.Tasks.Task DeleteEntryAsync() {if(!IsEmptyString(GetETag())&&!HasHeader("If-Match")) {base.SetCookieValue("If-Match:"+GetETag()+"\r\n"+base.GetCookieValue());}string url = _serviceRootUri;url = CombinePath(url,_resourcePath,GetEncodeResourcePath());url = AppendQuery(url,_queryOptions);await ExecuteRequestAsync(6,url,"").ConfigureAwait(false);if(_entryIndex<_entries.Count) {_entries.RemoveAt(_entryIndex);}if(_entryIndex>=_entries.Count) {SelectEntry(_entries.Count-1);}}
/// <summary>
/// Searches the base header text plus _cookieValue for the name as a case-insensitive substring, so
/// the name counts as present even when it appears inside another header's value.
/// </summary>
private bool HasHeader(string name) {string headers = base.GetCookieValue()+_cookieValue;if(IsEmptyString(headers)) {return false;}headers = headers.ToLower(System.Globalization.CultureInfo.InvariantCulture);return headers.IndexOf(name.ToLower(System.Globalization.CultureInfo.InvariantCulture),StringComparison.Ordinal)>=0;}
/// <summary>
/// Raises ErrorServiceRootNotSet when there is no service root. "$metadata" is appended unencoded
/// unless the root already contains it; that check is case-sensitive. An EDMX reply that is parsed
/// as XML reaches ParseEdmxAsync through ParseResponseAsync.
/// </summary>
public async System.Threading.Tasks.Task LoadMetadataAsync() {if(IsEmptyString(_serviceRootUri)) {throw new MailException(ErrorServiceRootNotSet,"The ServiceRootURI must be set before get schema.");}string url = _serviceRootUri;if(url.IndexOf("$metadata",StringComparison.Ordinal)<0) {url = CombinePath(url,"$metadata",false);}await ExecuteRequestAsync(1,url,"").ConfigureAwait(false);}
public async System.Threading.Tasks.Task ExecuteQueryAsync() {if(IsEmptyString(_serviceRootUri)) {throw new MailException(ErrorServiceRootNotSet,"The ServiceRootURI must be set before do action.");}string url = _serviceRootUri;url = CombinePath(url,_resourcePath,GetEncodeResourcePath());url = AppendQuery(url,_queryOptions);if(!IsEmptyString(_filter)) {url = AppendQuery(url,"$filter="+ResolveUrl(_filter,true));}if(!IsEmptyString(_orderBy)) {url = AppendQuery(url,"$orderby="+ResolveUrl(_orderBy,true));}if(!IsEmptyString(_select)) {url = AppendQuery(url,"$select="+ResolveUrl(_select,true));}if(!IsEmptyString(_skip)) {url = AppendQuery(url,"$skip="+ResolveUrl(_skip,true));}if(!IsEmptyString(_top)) {url = AppendQuery(url,"$top="+ResolveUrl(_top,true));}if(!IsEmptyString(_skipToken)) {url = AppendQuery(url,"$skiptoken="+ResolveUrl(_skipToken,true));}ApplyAcceptHeader();ApplyVersionHeaders();await ExecuteRequestAsync(1,url,"").ConfigureAwait(false);}
/// <summary>
/// Clears the parsed state and held headers, then calls the base ReceiveAsync.
/// </summary>
public override async System.Threading.Tasks.Task InterruptAsync() {await ClearAsync().ConfigureAwait(false);await base.ReceiveAsync().ConfigureAwait(false);}
/// <summary>
/// Finds the set by its bare name, ignoring case; no match raises ErrorInvalidIndex. Selecting the
/// set fires the property events described at ApplyEntitySet.
/// </summary>
public async System.Threading.Tasks.Task SelectEntitySetAsync(string name) {int index = FindSchemaItem(_entitySets,name,false);if(index<0) {throw new MailException(ErrorInvalidIndex,"Could not find schema entity: "+name+".");}SelectEntitySetByIndex(index);}
public void SelectEntitySet(string name) {int index = FindSchemaItem(_entitySets,name,false);if(index<0) {throw new MailException(ErrorInvalidIndex,"Could not find schema entity: "+name+".");}SelectEntitySetByIndex(index);}
/// <summary>
/// A missing entity type and an unknown property name both raise ErrorInvalidIndex. A type name
/// that cannot be resolved raises ErrorEntityTypeNotFound from GetSelectedEntityType instead.
/// </summary>
public async System.Threading.Tasks.Task SelectPropertyAsync(string name) {EntityType entityType = GetSelectedEntityType();if(entityType==null) {throw new MailException(ErrorInvalidIndex,"Could not find schema property: "+name+".");}int index = FindSchemaItem(entityType.GetProperties(),name,false);if(index<0) {throw new MailException(ErrorInvalidIndex,"Could not find schema property: "+name+".");}SelectPropertyByIndex(index);}
public void SelectProperty(string name) {EntityType entityType = GetSelectedEntityType();if(entityType==null) {throw new MailException(ErrorInvalidIndex,"Could not find schema property: "+name+".");}int index = FindSchemaItem(entityType.GetProperties(),name,false);if(index<0) {throw new MailException(ErrorInvalidIndex,"Could not find schema property: "+name+".");}SelectPropertyByIndex(index);}
/// <summary>
/// The complex-type cursor is set before property 0 is selected. A complex type with no properties
/// therefore keeps the new cursor but raises ErrorInvalidIndex.
/// </summary>
public async System.Threading.Tasks.Task SelectComplexTypeAsync(string name) {int index = FindSchemaItem(_complexTypes,name,false);if(index<0) {throw new MailException(ErrorInvalidIndex,"Could not find schema complex type: "+name+".");}_complexTypeIndex = index;SelectComplexPropertyByIndex(0);}
public void SelectComplexType(string name) {int index = FindSchemaItem(_complexTypes,name,false);if(index<0) {throw new MailException(ErrorInvalidIndex,"Could not find schema complex type: "+name+".");}_complexTypeIndex = index;SelectComplexPropertyByIndex(0);}

/// <summary>
/// Sends the selected entry with verb code 5, the code SendRawRequestAsync uses for PUT, and adds
/// If-Match from its ETag unless that header is present. It does not load metadata in auto mode, so
/// the format follows the current _version.
/// </summary>
public async System.Threading.Tasks.Task UpdateEntryAsync() {AtomEntry entry = CurrentEntry();if(!IsEmptyString(GetETag())&&!HasHeader("If-Match")) {base.SetCookieValue("If-Match:"+GetETag()+"\r\n"+base.GetCookieValue());}string url = _serviceRootUri;url = CombinePath(url,_resourcePath,GetEncodeResourcePath());url = AppendQuery(url,_queryOptions);ApplyAcceptHeader();ApplyVersionHeaders();if(UseJson()) {SetUserAgent("application/json");await SendBytesAsync(5,url,entry.SerializeToBytes()).ConfigureAwait(false);}else {SetUserAgent("application/atom+xml");string requestUrl = url;byte[] body = await entry.WriteFeedAsync(_xml.GetNamespaceList(),false,_version).ConfigureAwait(false);await SendBytesAsync(5,requestUrl,body).ConfigureAwait(false);}}
public async System.Threading.Tasks.Task UpdatePropertyAsync(string xpath,string value) {byte[] body = null;bool updateLocal = true;string verb = "";if(_version==ProtocolAuto) {await LoadMetadataAsync().ConfigureAwait(false);}if(UseJson()) {int valueType;if(_json.TryXPath(xpath)) {valueType = _json.GetNodeType();}else {valueType = 2;updateLocal = false;}string typeName = GetEntryUpdated();if(!StringUtil.IsNullOrEmpty(typeName)&&typeName[0]!='#') {typeName = "#"+typeName;}Common.ObjectList properties = new Common.ObjectList();if(!StringUtil.IsNullOrEmpty(typeName)) {properties.Add(new PropertyEntry("@odata.type",typeName,2));}properties.Add(new PropertyEntry(xpath,value,valueType));body = new JsonPayloadWriter().SerializeProperties(properties);verb = "PATCH";SetUserAgent("application/json");}else {_xml.ValidateXPath(xpath);XmlNode node = _xml.CurrentNode;AsyncXmlWriter writer = new AsyncXmlWriter(null,Context);writer.SetIndentChars(" ");await writer.WriteXmlDeclarationAsync("1.0",true,true).ConfigureAwait(false);await writer.WriteStartElementAsync(node.GetName5(),node.GetValue()).ConfigureAwait(false);for(int i = 0;i<_xml.GetNamespaceList().Count;i++) {XmlNamespace xmlNamespace = (XmlNamespace)_xml.GetNamespaceList()[i];string attributeName = "xmlns";if(!IsEmptyString(xmlNamespace.GetPrefix())) {attributeName = attributeName+":"+xmlNamespace.GetPrefix();}await writer.WriteAttributeStringAsync(attributeName,"",xmlNamespace.GetUri()).ConfigureAwait(false);}for(int i = 0;i<node.attributes.Count;i++) {AttributeEntry2 attribute = (AttributeEntry2)node.attributes[i];string attributeName = attribute.GetPrefix();if(!IsEmptyString(attributeName)) {attributeName+=":";}attributeName+=attribute.GetLocalName();await writer.WriteAttributeStringAsync(attributeName,attribute.GetNamespaceUri(),attribute.GetValue()).ConfigureAwait(false);}await writer.WriteStringAsync(value).ConfigureAwait(false);await writer.WriteEndElementAsync().ConfigureAwait(false);body = writer.GetBufferBytes();SetUserAgent("application/xml");}if(!IsEmptyString(GetETag())&&!HasHeader("If-Match")) {base.SetCookieValue("If-Match:"+GetETag()+"\r\n"+base.GetCookieValue());}string url = _serviceRootUri;url = CombinePath(url,_resourcePath,GetEncodeResourcePath());url = AppendQuery(url,_queryOptions);if(!StringUtil.IsNullOrEmpty(verb)) {SetVerb(verb);}try {await SendBytesAsync(5,url,body).ConfigureAwait(false);}finally {if(!StringUtil.IsNullOrEmpty(verb)) {SetVerb("");}}if(updateLocal) {await SetValueAsync(xpath,value).ConfigureAwait(false);}string etag = GetETagHeader();if(!IsEmptyString(etag)) {SetETag(etag);}}

/// <summary>
/// These event forwarders do nothing when there is no sink. Synchronous callers wait on them with
/// WaitSync.
/// </summary>
public virtual async System.Threading.Tasks.Task FireEntityAsync(string name) {if(_events!=null) {await _events.FireEntity(name,GetCancellationToken()).ConfigureAwait(false);}}
/// <summary>
/// Passes the entry's id, title, summary and ETag to FireEntryAsync.
/// </summary>
private async System.Threading.Tasks.Task RaiseEntryAsync(AtomEntry entry) {await FireEntryAsync(entry.ReadId(),entry.ReadTitle(),entry.ReadSummary(),entry.GetEtag()).ConfigureAwait(false);}
public virtual async System.Threading.Tasks.Task FireEntryAsync(string id,string title,string summary,string etag) {if(_events!=null) {await _events.FireEntry(id,title,summary,etag,GetCancellationToken()).ConfigureAwait(false);}}
public virtual async System.Threading.Tasks.Task FirePropertyAsync(string name,string typeName,bool nullable) {if(_events!=null) {await _events.FireProperty(name,typeName,nullable,GetCancellationToken()).ConfigureAwait(false);}}
public override async System.Threading.Tasks.Task ReportStatusAsync(int statusCode,string description) {if(_events!=null) {await _events.FireConnected(statusCode,description,GetCancellationToken()).ConfigureAwait(false);}}
/// <summary>
/// Lets the base class finish before reporting the disconnect.
/// </summary>
public override async System.Threading.Tasks.Task SendResponseAsync(int statusCode,string description) {await base.SendResponseAsync(statusCode,description).ConfigureAwait(false);if(_events!=null) {await _events.FireDisconnected(statusCode,description,GetCancellationToken()).ConfigureAwait(false);}}
/// <summary>
/// A version header from the server changes _version before the header event fires, so later
/// requests use the new format.
/// </summary>
public override async System.Threading.Tasks.Task ApplyCredentialsAsync(string field,string value,System.Threading.CancellationToken cancellationToken) {if(StringUtil.EqualsNoCase(field,"OData-Version")||StringUtil.EqualsNoCase(field,"DataServiceVersion")) {await SetVersionAsync(value).ConfigureAwait(false);}if(_events!=null) {await _events.FireHeader(field,value,cancellationToken).ConfigureAwait(false);}}
public override async System.Threading.Tasks.Task OpenConnectionAsync(string name,string value,string expires,string domain,string path,bool secure,System.Threading.CancellationToken cancellationToken) {if(_events!=null) {await _events.FireSetCookie(name,value,expires,domain,path,secure,cancellationToken).ConfigureAwait(false);}}
/// <summary>
/// This method and the next two forward transfer events only for direction 1.
/// </summary>
public override async System.Threading.Tasks.Task WaitForReplyAsync(int direction,System.Threading.CancellationToken cancellationToken) {if(direction==1&&_events!=null) {await _events.FireStartTransfer(direction,cancellationToken).ConfigureAwait(false);}}
public override async System.Threading.Tasks.Task WriteBlockAsync(int direction,long bytesTransferred,int percentDone,byte[] text,System.Threading.CancellationToken cancellationToken) {if(direction==1&&_events!=null) {await _events.FireTransfer(direction,bytesTransferred,percentDone,text,cancellationToken).ConfigureAwait(false);}}
public override async System.Threading.Tasks.Task ReadHeaderAsync(int direction,System.Threading.CancellationToken cancellationToken) {if(direction==1&&_events!=null) {await _events.FireEndTransfer(direction,cancellationToken).ConfigureAwait(false);}}
public override async System.Threading.Tasks.Task FireErrorAsync(int errorCode,string description,System.Threading.CancellationToken cancellationToken) {if(_events!=null) {await _events.FireError(errorCode,description,cancellationToken).ConfigureAwait(false);}}
/// <summary>
/// Blocks on the asynchronous sink call with WaitSync so it can be used from synchronous code.
/// </summary>
public override void RaiseError(int errorCode,string description) {if(_events!=null) {Common.SyncExtensions.WaitSync(_events.FireError(errorCode,description,GetCancellationToken()));}}
public override async System.Threading.Tasks.Task ExecuteCommandAsync(string httpVersion,int statusCode,string description,System.Threading.CancellationToken cancellationToken) {if(_events!=null) {await _events.FireStatus(httpVersion,statusCode,description,cancellationToken).ConfigureAwait(false);}}
public override async System.Threading.Tasks.Task ExchangeAsync(int logLevel,string message,string logType,System.Threading.CancellationToken cancellationToken) {if(_events!=null) {await _events.FireLog(logLevel,message,logType,cancellationToken).ConfigureAwait(false);}}
/// <summary>
/// Synchronous logging that blocks on the sink with WaitSync.
/// </summary>
public override void RaiseLog(int logLevel,string message,string logType) {if(_events!=null) {Common.SyncExtensions.WaitSync(_events.FireLog(logLevel,message,logType,GetCancellationToken()));}}
}
#pragma warning restore CS1591

}
