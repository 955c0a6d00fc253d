/*
 * Runs WebDAV requests on top of HttpConnection. Public methods such as LockAsync,
 * FindPropertiesAsync and CopyAsync build extra header text and an XML body from the depth, lock
 * fields, property list and namespace list. They send it through the base RespondToChallengeAsync,
 * then check the status code read from the status line. Before sending, each request calls
 * ResetPreservingState, which resets the base via ResetForReuse but keeps connection settings,
 * credentials and cookies. Multistatus replies stream through WriteChunkAsync into a
 * MultistatusParser while responseMode is 1, and directory entries arrive through
 * NotifyDirListAsync. Base-class hooks are passed on to an optional IWebDavEvents sink.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Threading;
using System.Threading.Tasks;

using Common;

namespace TlsHandshake {
	internal class WebDavResource : HttpConnection {
/// <summary>
/// Error codes 471 to 477 and 9999 are the codes carried by the MailException instances this class
/// throws, for example 471 when a MKCOL, DELETE, COPY or MOVE reply has status 207.
/// </summary>
public const int ServerErrorCode = 471;

public const int PropertyNotFoundCode = 472;

public const int InvalidRequestCode = 473;

public const int ConflictCode = 474;

public const int ForbiddenCode = 475;

public const int LockTokenMissingCode = 476;

public const int PatchEmptyCode = 477;

public const int UnknownResponseCode = 9999;

/// <summary>
/// BuildPropertyUpdateBody compares each property's GetOrder value against StatusIdle, so 0 means
/// the property takes no part in a PROPPATCH.
/// </summary>
public const int StatusIdle = 0;

public const int StatusBusy = 1;

public const int StatusDone = 2;
protected internal const string XmlDeclaration = 
    "<?xml version=\"1.0\" encoding=\"utf-8\"?>";

private const string PropfindElement = "propfind";

private const string PropertyUpdateElement = "propertyupdate";

private const string PropElement = "prop";

private const string LockInfoElement = "lockinfo";

private const string LockScopeElement = "lockscope";

private const string LockTypeElement = "locktype";

private const string OwnerElement = "owner";

private const string HrefElement = "href";

private const string PropNameElement = "propname";

private const string AllPropElement = "allprop";

protected internal const string DavNamespace = 
    "DAV:";

private const string XmlnsPrefix = "xmlns";

private const string ExclusiveScope = "exclusive";

private const string SharedScope = "shared";

private const string WriteLockType = "write";

/// <summary>
/// Indexed by DavProperty.GetOrder in BuildPropertyUpdateBody: 1 writes a set element, 2 writes a
/// remove element, and the empty entry at 0 is never written because order 0 is skipped.
/// </summary>
private static string[] OperationNames = new string[] {
    "", "set", "remove"
  };

/// <summary>
/// Match the literal 0 and 1 stored in responseMode; 1 is set only for the length of SendXmlAsync.
/// </summary>
private const int ResponseModeNone = 0;

private const int ResponseModeMultistatus = 1;

/// <summary>
/// True only while LoadResourcesAsync runs; the finally block clears it even when the request
/// throws.
/// </summary>
public bool IsLoading;

/// <summary>
/// Stays null when the constructor's first argument does not implement IWebDavEvents, and then
/// every event-forwarding override does nothing.
/// </summary>
private IWebDavEvents events;

/// <summary>
/// Holds 0 to 3. AppendDepthHeader turns 1, 2 and 3 into the Depth header values 0, 1 and infinity,
/// and sends no Depth header for 0 or any other value.
/// </summary>
private int depth;

private int responseMode;

/// <summary>
/// Header text set through the SetCookieValue override. CreateRequest uses it as the start of each
/// request's extra headers.
/// </summary>
private string otherHeaders = "";

private string transferBody = "";

private string lockToken = "";

private string lockScope = "";

/// <summary>
/// Reset, which the constructor calls, sets this to "", so the "write" initializer does not survive
/// construction.
/// </summary>
private string lockType = "write";

private string lockOwner = "";

/// <summary>
/// Stored in header form, "Second-N", "Infinite" or "", so LockAsync can copy it straight into a
/// Timeout header.
/// </summary>
private string lockTimeout = "";

/// <summary>
/// Used both for the namespaces sent in request bodies and for those read from replies.
/// SendXmlAsync clears it before each PROPFIND or PROPPATCH.
/// </summary>
protected internal Common.ObjectList xmlNamespaces = new Common.ObjectList();

private MultistatusParser multistatusParser;

private Common.ObjectList properties = new Common.ObjectList();

private Common.ObjectList resources = new Common.ObjectList();

private DocumentLoader documentLoader;

public StringList queryNames = new StringList();

private bool overwrite;

/// <summary>
/// -1 means no limit on stored directory entries, 0 stores none, and a positive value caps the
/// count; see NotifyDirListAsync.
/// </summary>
private int maxResources = -1;

private string dirListContentLength = "";

protected internal string requestBody = "";

/// <summary>
/// Holds the body for PostAsync2 and PutAsync2, and is overwritten with the reply body by GetAsync.
/// </summary>
protected internal byte[] requestContent = LicenseChecker.Empty;

private string username = "";

private string password = "";

/// <summary>
/// Reset runs before the parser and loader are created. It touches only lists and scalar fields, so
/// it does not need them.
/// </summary>
public WebDavResource(object e, object o) : base(e, o) {
if (e is IWebDavEvents)
{
events = (IWebDavEvents)e;
}
Reset();
SetRangeOffset(0);
multistatusParser = new MultistatusParser(this, o);
documentLoader = new DocumentLoader(e, o);
}

public override void Dispose3(bool e) {
if (multistatusParser != null)
{
multistatusParser.Dispose();
}
base.Dispose3(e);
}

/// <summary>
/// Stores into otherHeaders, not the base value. SetRequestTargetBase is the path to the base
/// setter.
/// </summary>
public override void SetCookieValue(string e) {
otherHeaders = StringUtil._cKE(e);
}

protected internal void SetRequestTargetBase(string e) {
base.SetCookieValue(e);
}

public override string GetCookieValue() {
return otherHeaders;
}

public void SetDepth(int e) {
depth = e;
}

public int GetDepth() {
return depth;
}

/// <summary>
/// Example: SetDepth(2) appends "Depth: 1\r\n", and depth 0 appends nothing, so the server default
/// applies.
/// </summary>
private void AppendDepthHeader(Common.TextBuilder e) {
switch (depth) {
case 1:
e.AppendString(
"Depth: 0\r\n");
break;
case 2:
e.AppendString(
"Depth: 1\r\n");
break;
case 3:
e.AppendString(
"Depth: infinity\r\n");
break;
}
}

public override string GetUsername() {
return username;
}

/// <summary>
/// Kept locally and pushed into the base by ResetPreservingState before each request.
/// </summary>
public override void SetUsername(string e) {
username = StringUtil._qkC(e);
}

public override string GetPassword() {
return password;
}

public override void SetPassword(string e) {
password = StringUtil._qkC(e);
}

public override string GetRequestBody2() {
return requestBody;
}

public override void SetRequestBody(string e) {
// Guarded by _pMe, the same lock OnLogAsync and HandleRedirectAsync take when they clear
// requestBody.
lock (_pMe) {
requestBody = StringUtil._qkC(e);
}
}

public byte[] GetContent() {
return requestContent;
}

public void SetContent(byte[] e) {
requestContent = e;
}

/// <summary>
/// Once the base call has run with a non-null adapter, requestBody is cleared so the same body is
/// not sent again on a later request.
/// </summary>
public override async Task OnLogAsync(Common.StreamAdapter e) {
await base.OnLogAsync(e).ConfigureAwait(false);
if (e != null)
{
lock (_pMe)
{
requestBody = "";
}
}
}

public override void OnTrace(Common.StreamAdapter e) {
base.OnTrace(e);
if (e != null)
{
requestBody = "";
}
}

/// <summary>
/// Clears requestBody only when _V8C is non-null after the base handler has run.
/// </summary>
public override async Task HandleRedirectAsync(Common.StreamAdapter e) {
await base.HandleRedirectAsync(e).ConfigureAwait(false);
if (_V8C != null)
{
lock (_pMe)
{
requestBody = "";
}
}
}

public override void OnLog(Common.StreamAdapter e) {
base.OnLog(e);
if (_V8C != null)
{
requestBody = "";
}
}

public void SetLockToken(string e) {
lockToken = e != null ? e : "";
}

public string GetLockToken() {
return lockToken;
}

public void SetLockScope(string e) {
lockScope = e != null ? e : "";
}

public string GetLockScope() {
return lockScope;
}

public void SetLockType(string e) {
lockType = e != null ? e : "";
}

public string GetLockType() {
return lockType;
}

public void SetLockOwner(string e) {
lockOwner = e != null ? e : "";
}

public string GetLockOwner() {
return lockOwner;
}

/// <summary>
/// Example: 300 becomes "Second-300", -1 becomes "Infinite", and 0 becomes "", which leaves out the
/// Timeout header.
/// </summary>
public void SetLockTimeout(int e) {
lockTimeout = e == 0 ? "" :
       e == -1 ? "Infinite" :
       "Second-" + e;
}

/// <summary>
/// Reverses SetLockTimeout without regard to case. For "Second-300", the text after the
/// seven-character prefix, from StringUtil._05G, is parsed as a long and cast to int to give 300.
/// "Infinite" gives -1, and anything else gives 0.
/// </summary>
public int GetLockTimeout() {
if (lockTimeout.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("second-", StringComparison.Ordinal))
{
return (int)long.Parse(StringUtil._05G(lockTimeout, "second-".Length));
}
else
if (lockTimeout.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("infinite"))
{
return -1;
}
else
{
return 0;
}
}

public Common.ObjectList GetXmlNamespaces() {
return xmlNamespaces;
}

public int CountXmlNamespaces() {
return xmlNamespaces.Count;
}

public void AddXmlNamespace(XmlNamespace e) {
xmlNamespaces.Add(e);
}

/// <summary>
/// Compares each prefix with a case-sensitive string Equals and removes matches by index during a
/// forward scan.
/// </summary>
public void RemoveXmlNamespace(string e) {
for (int o = 0; o < xmlNamespaces.Count; o++)
{
if (((XmlNamespace)xmlNamespaces[o]).GetPrefix().Equals(e))
{
xmlNamespaces.RemoveAt(o);
}
}
}

/// <summary>
/// Adds the DAV: namespace with the "xmlns" prefix only when no entry already has the DAV: URI. An
/// existing DAV: entry with a named prefix is therefore kept, and GetNamespacePrefix uses it.
/// </summary>
virtual protected internal void EnsureDavNamespace() {
for (int e = 0; e < xmlNamespaces.Count; e++)
{
XmlNamespace o = (XmlNamespace)xmlNamespaces[e];
if (DavNamespace.Equals(o.GetUri()))
{
return;
}
}
xmlNamespaces.Add(new XmlNamespace(DavNamespace, XmlnsPrefix));
}

/// <summary>
/// Calls EnsureDavNamespace first, so building any body may add an entry to xmlNamespaces. A
/// MailException while formatting is swallowed, and the attributes appended before it are returned.
/// </summary>
protected internal string BuildXmlnsAttributes() {
Common.TextBuilder e = new Common.TextBuilder();
EnsureDavNamespace();
try {
for (int o = 0; o < xmlNamespaces.Count; o++)
{
XmlNamespace @as = (XmlNamespace)xmlNamespaces[o];
e.AppendString(" " + @as.ToString());
}
}
catch (MailException)
{
}
return e.ToText();
}

public DavProperty GetPropertyAt(int e) {
EnsurePropertyAt(e);
return (DavProperty)properties[e];
}

/// <summary>
/// Out-of-range indexes throw MailException 202. A null slot inside the range is filled with a new
/// DavProperty, so callers never get null back.
/// </summary>
internal void EnsurePropertyAt(int e) {
if (e < 0 || e >= properties.Count)
{
throw new MailException(202,
  "Invalid DAVPropertyIndex.");
}
if (properties[e] == null)
{
properties._Vig(new DavProperty(), e);
}
}

internal void ClearProperties() {
properties.Clear();
}

public Common.ObjectList GetPropertyList() {
return properties;
}

public int CountProperties() {
return properties.Count;
}

/// <summary>
/// Shrinks through _o3f when the new size is not larger, and otherwise appends fresh DavProperty
/// objects until Count equals e.
/// </summary>
internal void ResizeProperties(int e) {
if (e <= properties.Count)
{
properties._o3f(e);
}
else
{
for (int o = properties.Count; o < e; o++)
{
properties.Add(new DavProperty());
}
}
}

public void AddProperty(DavProperty e) {
properties.Add(e);
}

public void RemovePropertyAt(int e) {
properties.RemoveAt(e);
}

public LockInfo GetResourceAt(int e) {
EnsureResourceAt(e);
return (LockInfo)resources[e];
}

/// <summary>
/// Same contract as EnsurePropertyAt, with LockInfo slots and the DAVResourceIndex message.
/// </summary>
private void EnsureResourceAt(int e) {
if (e < 0 || e >= CountResources())
{
throw new MailException(202,
  "Invalid DAVResourceIndex.");
}
if (resources[e] == null)
{
resources._Vig(new LockInfo(), e);
}
}

public Common.ObjectList GetResourceList() {
return resources;
}

public int CountResources() {
return resources.Count;
}

/// <summary>
/// For each key, IsFlag true means the value is read and returned, and false means it is written
/// and "" is returned. Keys matched by nothing here fall through to the base handler.
/// </summary>
protected internal override async Task<string> HandleRequestAsync(ConfigEntry e) {
if (e.KeyEquals("MaxResources")) {
if (e.IsFlag())
{
return maxResources.ToString();
}
maxResources = e.GetInt();
return "";
}
else
if (e.KeyEquals("IsDir") && e.IsFlag()) {
int @do = e.GetIndex();
EnsureResourceAt(@do);
// The IsDir value read here comes from the entry's IsExclusiveLock.
bool id = ((LockInfo)resources[@do]).IsExclusiveLock();
return id.ToString();
}
else
if (e.KeyEquals("QueryPropertyNames")) {
if (!e.IsFlag())
{
// Writing replaces the whole list. The raw value is split on commas by StringUtil._Xud, so
// "a:x,b:y" stores two names, and reading joins them back with commas.
queryNames._aeD();
string[] on = StringUtil._Xud(e.GetRawValue(),
                  ",", true);
for (int or = 0; or < on.Length; or++)
{
queryNames._QGg(on[or]);
}
return "";
}
else
{
StringBuilder @is = new StringBuilder();
if (queryNames._4F() > 0)
{
@is.Append(queryNames._XwH(0));
for (int @if = 1; @if < queryNames._4F(); @if++)
{
@is.Append(",");
@is.Append(queryNames._XwH(@if));
}
}
return @is.ToString();
}
}
else
if (e.KeyEquals("XChildCount")) {
if (!e.IsFlag())
{
return "";
}
// The X* keys read the DOM loaded into documentLoader by ExecuteAsync2. Writes to them are
// ignored, except XPath, which moves the current node.
int @in = documentLoader.GetNodeDepth();
return @in.ToString();
}
else
if (e.KeyEquals("XChildName")) {
if (!e.IsFlag())
{
return "";
}
int iq = e.GetIndex();
// An index outside 0 to GetNodeDepth()-1 returns "" rather than throwing.
if (iq < 0 || iq >= documentLoader.GetNodeDepth())
{
return "";
}
else
{
return ((PathNode)documentLoader.GetElements()[iq]).GetName7();
}
}
else
if (e.KeyEquals("XChildXText")) {
if (!e.IsFlag())
{
return "";
}
int ce = e.GetIndex();
if (ce < 0 || ce >= documentLoader.GetNodeDepth())
{
return "";
}
else
{
return ((PathNode)documentLoader.GetElements()[ce]).GetRawName();
}
}
else
if (e.KeyEquals("XElement")) {
if (!e.IsFlag())
{
return "";
}
return documentLoader.GetNodeValue();
}
else
if (e.KeyEquals("XParent")) {
if (!e.IsFlag())
{
return "";
}
return documentLoader.GetParentValue();
}
else
if (e.KeyEquals("XPath")) {
if (e.IsFlag())
{
return documentLoader.GetCurrentXPath();
}
else
{
documentLoader.ValidateXPath(e.GetValue());
return "";
}
}
else
if (e.KeyEquals("XSubTree")) {
if (!e.IsFlag())
{
return "";
}
return documentLoader.GetNodeRawValue();
}
else
if (e.KeyEquals("XText")) {
if (!e.IsFlag())
{
return "";
}
return documentLoader.GetNodeInnerText();
}
else
if (e.KeyEquals("TransferredDataLimit")) {
if (e.IsFlag())
{
// TransferredDataLimit is stored as the base range offset, which the constructor sets to 0.
long dn = GetRangeOffset();
return dn.ToString();
}
else
{
SetRangeOffset(e.GetLong());
return "";
}
}
else
if (e.KeyEquals("DirListContentLength") && e.IsFlag()) {
// DirListContentLength holds the size text from the most recent NotifyDirListAsync call.
return dirListContentLength;
}
return await base.HandleRequestAsync(e).ConfigureAwait(false);
}

/// <summary>
/// Returns the first index whose local name matches under StringUtil._f4b, or -1. Null slots are
/// filled along the way by GetPropertyAt.
/// </summary>
public int FindPropertyIndex(string e) {
for (int o = 0; o < properties.Count; o++)
{
if (StringUtil._f4b(e, GetPropertyAt(o).GetLocalName()))
{
return o;
}
}
return -1;
}

public int FindEmptyPropertyIndex() {
for (int e = 0; e < properties.Count; e++)
{
if (StringUtil._f4b("", GetPropertyAt(e).GetLocalName()))
{
return e;
}
}
return -1;
}

/// <summary>
/// Updates the entry with the same local name. If there is none, it reuses the first entry whose
/// local name and reference are both empty. Only after that does it append a DAV: property with
/// order 0. So calling ("displayname", "x") twice leaves one entry.
/// </summary>
public async Task SetPropertyAsync(string e,
 string o) {
int @as = FindPropertyIndex(e);
if (@as == -1) {
for (int by = 0; by < properties.Count; by++) {
if (StringUtil._f4b("", GetPropertyAt(by).GetLocalName()) && GetPropertyAt(by).GetReference().Equals(""))
{
@as = by;
break;
}
}
}
if (@as == -1)
{
properties.Add(new DavProperty(DavNamespace,
e, 0, "", o, ""));
}
else
{
GetPropertyAt(@as).SetLocalName(e);
GetPropertyAt(@as).SetReference(o);
}
}

public async Task AddNamespaceAsync(string e, string o) {
xmlNamespaces.Add(new XmlNamespace(o, e));
}

/// <summary>
/// Unlike FindPropertyIndex, this matches local names with a plain case-sensitive Equals. It throws
/// PropertyNotFoundCode (472) when nothing matches.
/// </summary>
public async Task<string> GetPropertyValueAsync(string e) {
for (int o = 0; o < properties.Count; o++) {
if (GetPropertyAt(o).GetLocalName().Equals(e))
{
return GetPropertyAt(o).GetReference();
}
}
throw new MailException(PropertyNotFoundCode,
  "No such property: " + e + ".");
}

public override async Task InterruptAsync() {
await base.InterruptAsync().ConfigureAwait(false);
Reset();
}

/// <summary>
/// Called from the constructor and after InterruptAsync. It leaves resources, maxResources,
/// requestContent and the stored credentials untouched.
/// </summary>
protected internal void Reset() {
base.ResetForReuse();
base._2(60);
otherHeaders = transferBody = lockToken = lockScope = lockType = lockOwner = lockTimeout = "";
requestBody = "";
depth = 0;
overwrite = false;
properties.Clear();
xmlNamespaces.Clear();
queryNames._aeD();
dirListContentLength = "";
}

public void SetOverwrite(bool e) {
overwrite = e;
}

public bool GetOverwrite() {
return overwrite;
}

/// <summary>
/// With no lockToken, this sends a new LOCK carrying a lockinfo body. With a token, it sends only
/// an If header holding that token and no body. Headers are built before ResetPreservingState and
/// applied after it.
/// </summary>
public async Task LockAsync(string e) {
Common.TextBuilder o = CreateRequest();
AppendDepthHeader(o);
if (lockTimeout.Length > 0)
{
o.AppendString("Timeout: ").AppendString(lockTimeout).AppendString("\r\n");
}
if (lockToken.Length > 0)
{
o.AppendString("If: (<").AppendString(lockToken).AppendString(">)\r\n");
}
ResetPreservingState();
base.NavigateTo(e);
SetVerb("LOCK");
base.SetCookieValue(o.ToText());
if (lockToken.Length == 0)
{
SetBody(StringUtil._vKG(BuildLockBody()));
}
try {
await base.RespondToChallengeAsync(2).ConfigureAwait(false);
}
finally {
SetVerb("");
SetBody(LicenseChecker.Empty);
}
// Only 200 and 201 are accepted. Any other code, including other 2xx codes, throws
// UnknownResponseCode with the raw status line.
if (!ParseStatusLine(GetStatusLine()).Equals("200")
  && !ParseStatusLine(GetStatusLine()).Equals("201"))
{
throw new MailException(UnknownResponseCode,
  "Unknown server response: " + GetStatusLine() + ".");
}
// The reply body is parsed into a separate DocumentLoader, so the documentLoader used by the X*
// keys is left as it was.
DocumentLoader lockResponse = new DocumentLoader(null, _pMe);
await lockResponse.WriteElementAsync(_IqG._LzA(GetRequestBody()), true).ConfigureAwait(false);
// Each lock field is overwritten from the reply or set to "" when its path is missing, so earlier
// values never carry over.
if (lockResponse.HasXPathMatch("/prop/lockdiscovery/activelock/locktype/[1]"))
{
lockResponse.ValidateXPath("/prop/lockdiscovery/activelock/locktype/[1]");
lockType = lockResponse.GetNodeQualifiedName();
}
else
{
lockType = "";
}
if (lockResponse.HasXPathMatch("/prop/lockdiscovery/activelock/lockscope/[1]"))
{
lockResponse.ValidateXPath("/prop/lockdiscovery/activelock/lockscope/[1]");
lockScope = lockResponse.GetNodeQualifiedName();
}
else
{
lockScope = "";
}
if (lockResponse.HasXPathMatch("/prop/lockdiscovery/activelock/owner/href"))
{
lockResponse.ValidateXPath("/prop/lockdiscovery/activelock/owner/href");
lockOwner = lockResponse.GetNodeInnerText();
}
else
{
lockOwner = "";
}
if (lockResponse.HasXPathMatch("/prop/lockdiscovery/activelock/timeout"))
{
lockResponse.ValidateXPath("/prop/lockdiscovery/activelock/timeout");
lockTimeout = lockResponse.GetNodeInnerText();
}
else
{
lockTimeout = "";
}
// The token is required. Without it the call throws LockTokenMissingCode (476), after the other
// lock fields have already been updated.
if (lockResponse.HasXPathMatch("/prop/lockdiscovery/activelock/locktoken/href"))
{
lockResponse.ValidateXPath("/prop/lockdiscovery/activelock/locktoken/href");
lockToken = lockResponse.GetNodeInnerText();
}
else
{
throw new MailException(LockTokenMissingCode,
  "Server did not return a locktoken value.");
}
}

public async Task UnlockAsync(string e) {
Common.TextBuilder o = CreateRequest();
if (lockToken.Length > 0)
{
o.AppendString("Lock-Token: <").AppendString(lockToken).AppendString(">\r\n");
}
ResetPreservingState();
base.SetCookieValue(o.ToText());
base.NavigateTo(e);
SetVerb("UNLOCK");
try {
await base.RespondToChallengeAsync(2).ConfigureAwait(false);
}
finally {
SetVerb("");
}
// Cleared only when the request returns normally. If the request throws, the token is kept so
// UNLOCK can be retried.
lockToken = "";
}

public async Task MakeCollectionAsync(string e) {
ResetPreservingState();
base.SetCookieValue(CreateRequest().ToText());
base.NavigateTo(e);
SetVerb("MKCOL");
try {
await base.RespondToChallengeAsync(2).ConfigureAwait(false);
}
finally {
SetVerb("");
}
// A 207 multistatus reply means part of the operation failed, so it is raised as ServerErrorCode
// (471). Other codes are left to the base request.
if (ParseStatusLine(GetStatusLine()).Equals("207"))
{
throw new MailException(ServerErrorCode,
  "Server error: " + GetStatusLine());
}
}

/// <summary>
/// Sends requestBody through the base request body. It then stores the reply body in
/// requestContent, which replaces any content set for uploads.
/// </summary>
public async Task GetAsync(string e) {
try {
ResetPreservingState();
base.SetRequestBody(requestBody);
base.SetCookieValue(CreateRequest().ToText());
base.NavigateTo(e);
await base.RespondToChallengeAsync(1).ConfigureAwait(false);
requestContent = GetRequestBody();
}
finally {
base.SetRequestBody("");
}
}

/// <summary>
/// Sends requestContent as the body through base.PutAsync. The finally block resets the body to
/// LicenseChecker.Empty even on failure.
/// </summary>
public async Task PostAsync2(string e) {
ResetPreservingState();
SetBody(requestContent);
base.SetCookieValue(CreateRequest().ToText());
try {
await base.PutAsync(e).ConfigureAwait(false);
}
finally {
SetBody(LicenseChecker.Empty);
}
}

/// <summary>
/// Passes requestBody to _YND and requestContent as the body, then calls base.DeleteAsync. Both are
/// reset in the finally block.
/// </summary>
public async Task PutAsync2(string e) {
try {
ResetPreservingState();
_YND(requestBody);
SetBody(requestContent);
base.SetCookieValue(CreateRequest().ToText());
await base.DeleteAsync(e).ConfigureAwait(false);
}
finally {
_YND("");
SetBody(LicenseChecker.Empty);
}
}

public async Task CopyAsync(string e, string o) {
await SendCopyMoveAsync("COPY", e,
             o).ConfigureAwait(false);
}

public async Task MoveAsync(string e, string o) {
await SendCopyMoveAsync("MOVE", e,
             o).ConfigureAwait(false);
}

public async Task DeleteAsync2(string e) {
ResetPreservingState();
base.SetCookieValue(CreateRequest().ToText());
base.NavigateTo(e);
SetVerb("DELETE");
try {
await base.RespondToChallengeAsync(2).ConfigureAwait(false);
}
finally {
SetVerb("");
}
if (ParseStatusLine(GetStatusLine()).Equals("207"))
{
throw new MailException(ServerErrorCode,
  "Server error: " + GetStatusLine());
}
}

public async Task GetPropertyNamesAsync(string e) {
// Example: with a DAV: namespace using prefix "D", this produces <D:propfind
// xmlns...><D:propname/></D:propfind>.
string o = GetNamespacePrefix();
string @as = XmlDeclaration + "<" + o + PropfindElement + BuildXmlnsAttributes() + "><" + o + "propname/></" + o + "propfind>";
await SendXmlAsync(e, "PROPFIND", @as).ConfigureAwait(false);
}

public async Task FindPropertiesAsync(string e) {
await SendXmlAsync(e, "PROPFIND",
                   BuildPropfindBody()).ConfigureAwait(false);
}

public async Task PatchPropertiesAsync(string e) {
await SendXmlAsync(e, "PROPPATCH",
             BuildPropertyUpdateBody()).ConfigureAwait(false);
}

public async Task LoadResourcesAsync(string e) {
// IsLoading is raised and the resources list is emptied before the request, so entries from
// NotifyDirListAsync during this call replace earlier results.
IsLoading = true;
resources.Clear();
string o = "";
// With no query names the body stays "", and the PROPFIND is sent without a body. Otherwise
// allprop is followed by each query name as an empty element, written exactly as given.
if (queryNames._4F() > 0) {
Common.TextBuilder @as = new Common.TextBuilder();
@as.AppendString(XmlDeclaration);
string by = GetNamespacePrefix();
@as.AppendString("<" + by + 
  PropfindElement + BuildXmlnsAttributes() + ">").AppendString(
  "<" + by + "allprop/>")
  ;
for (int ce = 0; ce < queryNames._4F(); ce++) {
@as.AppendString("<").AppendString(
  queryNames._XwH(ce)).AppendString(
  "/>");
}
@as.AppendString("</" + by + "propfind>");
o = @as.ToText();
}
try {
await SendXmlAsync(e, "PROPFIND",
               o).ConfigureAwait(false);
}
finally {
IsLoading = false;
}
}

public async Task<bool> ExistsAsync(string e) {
ResetPreservingState();
base.SetCookieValue(CreateRequest().ToText());
base.NavigateTo(e);
SetVerb("HEAD");
try {
// A 404 reached through a MailException returns false, provided StringUtil._Hch does not hold for
// the status line. Every other exception is rethrown.
await base.RespondToChallengeAsync(3).ConfigureAwait(false);
}
catch (MailException tr) {
if (!StringUtil._Hch(GetStatusLine()) && ParseStatusLine(GetStatusLine()).Equals(
    "404"))
{
return false;
}
else
{
throw tr;
}
}
finally {
SetVerb("");
}
// Only an exact 200 counts as existing.
return ParseStatusLine(GetStatusLine()).Equals("200");
}

/// <summary>
/// Sends an arbitrary verb to o with optional body text. When the Accept value names an XML type,
/// the reply body is loaded into documentLoader as a DOM for the X* keys.
/// </summary>
public virtual async Task ExecuteAsync2(string e,
 string o, string @as) {
try {
ResetPreservingState();
SetVerb(e);
_YND(requestBody);
base.SetCookieValue(CreateRequest().ToText());
base.NavigateTo(o);
if (@as.Length > 0)
{
SetBody(_IqG._ysG(@as));
}
await base.RespondToChallengeAsync(2).ConfigureAwait(false);
await documentLoader.ReadAllAsync().ConfigureAwait(false);
if (GetAccept().Contains("text/xml") || GetAccept().Contains("application/xml"))
{
TextBuffer ce = new TextBuffer();
ce._kFd(_IqG._LzA(GetRequestBody()));
// An empty reply body returns early. The finally block still resets _YND, the verb and the body.
if (ce._0gC() == 0)
{
return;
}
documentLoader.SetBuildDom(true);
await documentLoader.WriteTagAsync(ce._3aF()).ConfigureAwait(false);
}
}
finally {
_YND("");
SetVerb("");
SetBody(LicenseChecker.Empty);
}
}

/// <summary>
/// Adds "Cache-Control: no-cache" only when a proxy host is set, on top of the user-supplied
/// otherHeaders.
/// </summary>
protected internal Common.TextBuilder CreateRequest() {
Common.TextBuilder e = new Common.TextBuilder(otherHeaders);
if (GetProxyState().GetHost().Length > 0)
{
e.AppendString("Cache-Control: no-cache\r\n");
}
return e;
}

private async Task SendCopyMoveAsync(string e, string o, string @as) {
Common.TextBuilder by = CreateRequest();
by.AppendString("Destination: ").AppendString(GetFollowRedirects() ? StringUtil._LRG(
    @as) : @as).AppendString("\r\n")
  ;
AppendDepthHeader(by);
// Overwrite: T is written only when overwrite is set. When it is false, no Overwrite header is
// sent at all.
if (overwrite)
{
by.AppendString("Overwrite: ").AppendString("T").AppendString("\r\n");
}
if (lockToken.Length > 0)
{
by.AppendString("If: (<").AppendString(lockToken).AppendString(">)\r\n");
}
if (transferBody.Length > 0)
{
SetBody(StringUtil._vKG(transferBody));
}
ResetPreservingState();
SetVerb(e);
base.NavigateTo(o);
base.SetCookieValue(by.ToText());
try {
await base.RespondToChallengeAsync(2).ConfigureAwait(false);
}
finally {
SetVerb("");
}
if (ParseStatusLine(GetStatusLine()).Equals("207"))
{
throw new MailException(ServerErrorCode,
  "Server error: " + GetStatusLine());
}
}

/// <summary>
/// The caller builds the body before this runs, because arguments are evaluated first. That order
/// lets this method empty properties and xmlNamespaces, so they can be refilled from the
/// multistatus reply.
/// </summary>
protected internal async Task SendXmlAsync(string e,
 string o, string @as) {
ResetPreservingState();
Common.TextBuilder by = CreateRequest();
AppendDepthHeader(by);
base.SetCookieValue(by.ToText());
// Despite its name, SetUserAgent is given the XML content-type value used for these bodies.
SetUserAgent("text/xml; charset=\"utf-8\"");
SetVerb(o);
base.NavigateTo(e);
SetBody(StringUtil._SE(@as));
// While responseMode is 1, WriteChunkAsync feeds reply chunks into multistatusParser.
// ParseNextAsync runs before the request so the parser is ready for the first chunk.
responseMode = 1;
properties._o3f(0);
xmlNamespaces.Clear();
await multistatusParser.ParseNextAsync().ConfigureAwait(false);
try {
await base.RespondToChallengeAsync(2).ConfigureAwait(false);
}
finally {
SetBody(LicenseChecker.Empty);
SetVerb("");
responseMode = 0;
}
}

private void FeedMultistatus(string e) {
multistatusParser.WriteRaw(e);
}

public void SetProperty(string e, string o) {
int @as = FindPropertyIndex(e);
if (@as == -1) {
for (int by = 0; by < properties.Count; by++) {
if (StringUtil._f4b("", GetPropertyAt(by).GetLocalName()) && GetPropertyAt(by).GetReference().Equals(""))
{
@as = by;
break;
}
}
}
if (@as == -1)
{
properties.Add(new DavProperty(DavNamespace,
e, 0, "", o, ""));
}
else
{
GetPropertyAt(@as).SetLocalName(e);
GetPropertyAt(@as).SetReference(o);
}
}

public void AddNamespace(string e, string o) {
xmlNamespaces.Add(new XmlNamespace(o, e));
}

public string GetPropertyValue(string e) {
for (int o = 0; o < properties.Count; o++) {
if (GetPropertyAt(o).GetLocalName().Equals(e))
{
return GetPropertyAt(o).GetReference();
}
}
throw new MailException(PropertyNotFoundCode,
  "No such property: " + e + ".");
}

/// <summary>
/// Scope and type get the namespace prefix only for the known values exclusive, shared and write;
/// any other value is written unchanged as the element name. Example: prefix "D:" and scope
/// "exclusive" give &lt;D:lockscope&gt;&lt;D:exclusive/&gt;&lt;/D:lockscope&gt;. The owner element
/// is always written, even when lockOwner is empty.
/// </summary>
private string BuildLockBody() {
Common.TextBuilder e = new Common.TextBuilder();
string o = GetNamespacePrefix();
e.AppendString(
    XmlDeclaration).AppendString(
    "<" + o + LockInfoElement + BuildXmlnsAttributes() + ">");
if (lockScope.Length > 0) {
string @as = lockScope;
if (@as.Equals(ExclusiveScope) ||
    @as.Equals(SharedScope))
{
@as = o + @as;
}
e.AppendString(
    "<" + o + "lockscope>").AppendString(
    "<").AppendString(@as).AppendString(
    "/>").AppendString(
    "</" + o + "lockscope>");
}
if (lockType.Length > 0) {
string by = lockType;
if (by.Equals(WriteLockType))
{
by = o + by;
}
e.AppendString(
    "<" + o + "locktype>").AppendString(
    "<").AppendString(by).AppendString(
    "/>").AppendString(
    "</" + o + "locktype>");
}
e.AppendString(
    "<" + o + "owner>").AppendString(
    "<" + o + "href>").AppendString(
    lockOwner).AppendString(
    "</" + o + "href>").AppendString(
    "</" + o + "owner>")
    ;
e.AppendString("</" + o + "lockinfo>");
return e.ToText();
}

/// <summary>
/// Returns the prefix plus ":" from the last DAV: entry whose prefix is neither empty nor "xmlns".
/// If there is none it returns "", so with only the default DAV: entry the elements are unprefixed.
/// </summary>
virtual protected internal string GetNamespacePrefix() {
string e = "";
for (int o = 0; o < xmlNamespaces.Count; o++) {
XmlNamespace @as = (XmlNamespace)xmlNamespaces[o];
if (@as.GetUri().Equals(
    DavNamespace)
    && @as.GetPrefix()
    .Length > 0 &&
    !@as.GetPrefix().Equals(
      XmlnsPrefix))
{
e = ((XmlNamespace)xmlNamespaces[o]).GetPrefix() + ":";
}
}
return e;
}

private string BuildPropfindBody() {
Common.TextBuilder e = new Common.TextBuilder();
e.AppendString(
   XmlDeclaration);
string o = GetNamespacePrefix();
e.AppendString(
    "<" + o + PropfindElement + BuildXmlnsAttributes() + ">")
    ;
// An empty property list asks for every property with allprop. Otherwise each property is named
// with the prefix of its own namespace URI, or the DAV prefix when the URI is empty.
if (properties.Count == 0) {
e.AppendString(
    "<" + o + "allprop/>");
}
else {
e.AppendString(
    "<" + o + "prop>");
for (int @as = 0; @as < properties.Count; @as++) {
DavProperty by = GetPropertyAt(@as);
e.AppendString("<").AppendString(by.GetNamespaceUri().Length > 0 ? FindPrefixForUri(by.GetNamespaceUri()) : o).AppendString(by.GetLocalName() + "/>");
}
e.AppendString(
    "</" + o + "prop>");
}
e.AppendString("</" + o + "propfind>");
return e.ToText();
}

/// <summary>
/// Returns the first non-"xmlns" prefix registered for the URI, plus ":", or "" when the URI is
/// only a default namespace or not registered.
/// </summary>
private string FindPrefixForUri(string e) {
for (int o = 0; o < xmlNamespaces.Count; o++) {
XmlNamespace @as = (XmlNamespace)xmlNamespaces[o];
if (@as.GetUri().Equals(e) && !@as.GetPrefix().Equals(XmlnsPrefix))
{
return @as.GetPrefix() + ":";
}
}
return "";
}

private string BuildPropertyUpdateBody() {
Common.TextBuilder e = new Common.TextBuilder();
string o = GetNamespacePrefix();
e.AppendString(
    XmlDeclaration);
e.AppendString(
    "<" + o + PropertyUpdateElement + BuildXmlnsAttributes() + ">")
    ;
bool @as = false;
for (int by = 0; by < properties.Count; by++) {
// Each property with a nonzero order gets its own set or remove wrapper. Example: order 1 with
// reference "x" gives <set><prop><name>x</name></prop></set>, and an empty reference gives a
// self-closing element.
int ce = GetPropertyAt(by).GetOrder();
if (ce != StatusIdle) {
@as = true;
DavProperty dn = GetPropertyAt(by);
e.AppendString("<" + o + OperationNames[ce] + ">").AppendString(
  "<" + o + "prop>").AppendString(
  "<").AppendString(dn.GetNamespaceUri()
  .Length > 0 ? FindPrefixForUri(dn.GetNamespaceUri
  ()) : o)
  .AppendString(dn.GetLocalName());
if (dn.GetReference().Length > 0) {
e.AppendString(
    ">" + dn.GetReference() + "</").AppendString(
    dn.GetNamespaceUri().Length > 0 ? FindPrefixForUri(dn
    .GetNamespaceUri()) : o)
    .AppendString(dn.GetLocalName() + ">");
}
else {
e.AppendString(
    "/>");
}
e.AppendString(
    "</" + o +
    "prop>").AppendString(
    "</" + o + OperationNames[ce] + ">")
    ;
}
}
// Throws PatchEmptyCode (477) when every property has order 0, so a PROPPATCH with nothing to
// change is never sent.
if (!@as)
{
throw new MailException(PatchEmptyCode,
  "PatchProperties cannot be performed when no property operations are specified.")
  ;
}
e.AppendString("</" + o + "propertyupdate>");
return e.ToText();
}

/// <summary>
/// Captures authorization, a clone of the proxy state, port, base URL, path, user agent and
/// cookies, then runs ResetForReuse and restores them along with this class's username and
/// password. If cloning the proxy throws, the proxy state is not restored.
/// </summary>
protected internal void ResetPreservingState() {
ProxySettings e = null;
string o = GetAuthorization();
try {
e = (ProxySettings)GetProxyState()
    .Clone();
}
catch (System.Exception)
{
}
int @as = GetPort();
string by = GetBaseUrl();
string ce = GetPath();
string dn = base.GetUserAgent();
Common.ObjectList @do =
    new Common.ObjectList();
@do.AddRange(GetCookies());
base.ResetForReuse();
SetAuthorization2(o);
base.SetUsername(username);
base.SetPassword(password);
SetPort(@as);
SetBaseUrl(by);
SetPath(ce);
base.SetUserAgent2(dn);
SetCookies(@do);
if (e != null)
{
SetProxyState(e);
}
}

/// <summary>
/// Every chunk is first reported as a transfer event. After that, only chunks with e equal to 1,
/// during a multistatus request, with a 2xx status, are converted to text and passed to the parser.
/// </summary>
public override async Task WriteChunkAsync(int e, long o, byte[] @as, CancellationToken by) {
if (events != null) {
await events.FireTransfer(e, o,
    _7GJ[e]._zxe(o), @as, by).ConfigureAwait(false);
}
try {
if (e == 1 && responseMode == 1 &&
    ParseStatusLine(GetStatusLine()).
    StartsWith(
      "2", StringComparison.Ordinal)) {
try {
string id =
        StringUtil._JM(@as);
FeedMultistatus(id);
}
catch (MailException ney) {
// Parser errors go to _waf rather than ending the transfer. Any MailException raised outside that
// inner handler is swallowed by the outer catch.
await _waf(ney).ConfigureAwait(false);
}
}
}
catch (MailException) {
}
}

/// <summary>
/// Each override from here down only forwards its arguments to the matching IWebDavEvents call when
/// a sink exists; the base-hook names do not match the event names.
/// </summary>
public override async Task SendRequestAsync(string e, int o, string @as, string by, CancellationToken ce) {
if (events != null) {
await events.FireConnectionStatus(e, o, @as, ce).ConfigureAwait(false);
}
}

public override async Task ReportStatusAsync(int e, string o) {
if (events != null) {
await events.FireConnected(e, o,
    _NRH()).ConfigureAwait(false);
}
}

public override async Task SendResponseAsync(int e, string o) {
await base.SendResponseAsync(e, o).ConfigureAwait(false);
if (events != null) {
await events.FireDisconnected(e, o, _NRH()).ConfigureAwait(false);
}
}

public override async Task ApplyCredentialsAsync(string e, string o, CancellationToken @as) {
// Fires only when _1TB is null as well as when a sink exists. OpenConnectionAsync applies the same
// condition.
if (events != null && _1TB == null) {
await events.FireHeader(e, o, @as).ConfigureAwait(false);
}
}

public override async Task SendFlagsAsync(string e, bool[] o, CancellationToken @as) {
if (events != null) {
await events.FireRedirect(e, o, @as).ConfigureAwait(false);
}
}

public override void RaiseLog(int e, string o, string @as) {
if (events != null) {
// RaiseLog and RaiseError are synchronous, so they block on the async event with WaitSync.
Common.SyncExtensions.WaitSync(
                         events.FireLog(e, o, @as,
    _NRH()));
}
}

public override async Task OpenConnectionAsync(string e, string o, string @as, string by, string ce, bool dn, CancellationToken @do) {
if (events != null && _1TB == null) {
await events.FireSetCookie(e, o,
      @as, by, ce, dn, @do).ConfigureAwait(false);
}
}

public override async Task ExchangeAsync(int e, string o, string @as, CancellationToken by) {
if (events != null) {
await events.FireLog(e, o, @as, by).ConfigureAwait(false);
}
}

public override async Task NotifyErrorAsync(int e, string o, CancellationToken @as) {
if (events != null) {
await events.FireError(e, o, @as).ConfigureAwait(false);
}
}

public override void RaiseError(int e, string o) {
if (events != null) {
Common.SyncExtensions.WaitSync(
                         events.FireError(e, o, _NRH()));
}
}

public override async Task ExecuteCommandAsync(string e, int o, string @as, CancellationToken by) {
if (events != null) {
await events.FireStatus(e, o, @as, by).ConfigureAwait(false);
}
}

public override async Task WaitForReplyAsync(int e, CancellationToken o) {
if (events != null) {
await events.FireStartTransfer(e, o).ConfigureAwait(false);
}
}

public override async Task ReadHeaderAsync(int e, CancellationToken o) {
if (events != null) {
await events.FireEndTransfer(e, o).ConfigureAwait(false);
}
}

public async Task NotifyResourcePropertiesAsync(string e, string o) {
if (events != null) {
await events.FireResourceProperties(e, o, _NRH()).ConfigureAwait(false);
}
}

public virtual async Task NotifyDirListAsync(string e, string o, string @as, long by, string ce, string dn, bool @do) {
// Example: with maxResources 2, the third entry is not stored, yet dirListContentLength is still
// updated and the event still fires for it.
if (maxResources == -1 ||
    maxResources > 0 &&
    resources.Count < maxResources) {
LockInfo id = new LockInfo(e, o,
  @as, by,
  ce, dn,
  @do);
resources.Add(id);
}
dirListContentLength = by.ToString();
if (events != null) {
await events.FireDirList(e, o,
    @as, by, ce,
    dn, _NRH()).ConfigureAwait(false);
}
}
	}
}
