/*
 * Wraps a WebDAV client and its HTTPS transport behind a component that an owner object drives
 * with URL and string calls. Results go back to the owner through IWebDAVClientEvents callbacks.
 * Initialize builds the HTTPS client, attaches it to the WebDAV client and hooks its error and
 * progress events. Each operation then checks its arguments, usually requires a connection and
 * resets error state, calls the hook U with a fixed key, runs the library call and forwards any
 * per-resource errors to the owner. Locks are kept as a list that D and R turn to and from one XML
 * string per line. Property requests use a line format that FormatProperties writes and
 * ParseProperties reads.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
namespace velsaNo {
/// <summary>
/// The class keeps one WebDAV client and one HTTPS client; Initialize replaces both with new
/// instances, so settings applied to the old instances don't carry over after xN runs.
/// </summary>
[aU("WebDAVClient", 2049, "")]
public class Jdb : Jfw {
/// <summary>
/// Null when the owner given to the constructor doesn't implement IWebDAVClientEvents; every Fire
/// call below is then skipped.
/// </summary>
protected IWebDAVClientEvents ownerComponent;
protected SBWebDAVClient.TElWebDAVClient webDavClient;
protected SBHTTPSWebDAVClient.TElHTTPSWebDAVClient httpsClient;
/// <summary>
/// Entry built for the latest listed item; after FireListEntry it is replaced with whatever aT.j
/// returns, and L hands out its current value.
/// </summary>
protected JdH currentEntry;
/// <summary>
/// Set by HandleClientError: origin is 1 for remote and 0 for local, severity is 2 for fatal and 1
/// otherwise. Both can also be read and written by name through EQ and S.
/// </summary>
protected int errorOrigin;
protected int errorSeverity;
protected bool reservedFlag;
protected string reservedText;
protected string reservedText2;
protected string tempPath;
/// <summary>
/// ToLockScope maps 0 to exclusive and 1 to shared; ToDepth takes 0, 1 or 2 for lockDepth. Other
/// values reach aT.Ed in those converters when Lock runs.
/// </summary>
protected int lockScope;
protected int lockDepth;
/// <summary>
/// Passed unchanged to the library Lock call; Initialize sets it to 1000000.
/// </summary>
protected int lockTimeout;
/// <summary>
/// Null means no locks. R replaces this list and D serializes it. Upload, delete, make-dir, rename,
/// copy, move and property changes all pass it to the library.
/// </summary>
protected SBWebDAVClient.TElWebDAVLockList locks;
/// <summary>
/// Flags handed straight to the library: moveToRename to Rename, overwriteOnCopy to CopyObject and
/// overwriteOnMove to MoveObject.
/// </summary>
protected bool overwriteOnMove;
protected bool overwriteOnCopy;
protected bool moveToRename;
/// <summary>
/// httpsClient has to exist before webDavClient so that it can be set as its transport, and the
/// handlers are attached to the new instance only. Old instances are passed through aT.j first when
/// present. The remaining fields are reset to their defaults: no locks, scope 0, depth 0, no
/// overwrite on copy or move, and move used for rename.
/// </summary>
private void Initialize() {
Jdb self = this;
object disposed;
if (httpsClient != null) {
disposed = httpsClient;
aT.j(ref disposed);
httpsClient = (SBHTTPSWebDAVClient.TElHTTPSWebDAVClient)disposed;
};
httpsClient = new SBHTTPSWebDAVClient.TElHTTPSWebDAVClient();
if (webDavClient != null) {
disposed = webDavClient;
aT.j(ref disposed);
webDavClient = (SBWebDAVClient.TElWebDAVClient)disposed;
};
webDavClient = new SBWebDAVClient.TElWebDAVClient();
webDavClient.HTTPSWebDAVClient = httpsClient;
// Hands the new transport to the base class's M before the event handlers are attached.
self.M((SBHTTPSClient.TElHTTPSClient)httpsClient);
httpsClient.OnError += new SBUtils.TSBErrorEvent(HandleClientError);
httpsClient.OnProgress += new SBTypes.TSBProgressEvent(HandleClientProgress);
reservedFlag = false;
locks = null;
lockScope = 0;
lockDepth = 0;
lockTimeout = 1000000;
moveToRename = true;
overwriteOnCopy = false;
overwriteOnMove = false;
reservedText = "";
reservedText2 = "";
tempPath = "";
}

/// <summary>
/// The connection state comes only from httpsClient.Active, which Connect (lk) requires to be false
/// and Disconnect (kc) checks before closing.
/// </summary>
protected void CheckConnected() {
if (!httpsClient.Active) {
aT.Ed(1048579, "The client is not connected");
}
}

/// <summary>
/// Runs right before each operation's request, so fbh, fbd and whatever e() touches start over for
/// every call.
/// </summary>
protected void ResetErrorState() {
Jdb self = this;
fbh = 0;
fbd.Clear();
self.e();
}

/// <summary>
/// The TLS overrides from r through i each forward their arguments unchanged to the owner's
/// matching Fire method and do nothing without an owner.
/// </summary>
protected override void r(string first, string second, string third, string data, string[] result) {
if (ownerComponent != null) {
ownerComponent.FireExternalSign(first, second, third, data, result);
}
}

protected override void m(string first, string second, bool[] accept) {
if (ownerComponent != null) {
ownerComponent.FireTLSCertValidate(first, second, accept);
}
}

protected override void Q(string first, string second) {
if (ownerComponent != null) {
ownerComponent.FireTLSCertNeeded(first, second);
}
}

protected override void l(string first, string second) {
if (ownerComponent != null) {
ownerComponent.FireTLSPSK(first, second);
}
}

protected override void F(string first, bool[] result) {
if (ownerComponent != null) {
ownerComponent.FireTLSHandshake(first, result);
}
}

protected override void O(string first, string second, string third, byte[] data, bool[] result) {
if (ownerComponent != null) {
ownerComponent.FireTLSEstablished(first, second, third, data, result);
}
}

protected override void El(string value) {
if (ownerComponent != null) {
ownerComponent.FireTLSShutdown(value);
}
}

/// <summary>
/// Joins the two values with a semicolon under a fixed notification name; for example "a" and "b"
/// become "a;b".
/// </summary>
protected override void i(string first, string second) {
if (ownerComponent != null) {
ownerComponent.FireNotification("TLSExtensions.CertificateStatus", first + ";" + second);
}
}

/// <summary>
/// Stores the library flags as the numeric codes in errorSeverity and errorOrigin before notifying
/// the owner, so a FireError handler can already read them through EQ. For a fatal remote error,
/// severity becomes 2 and origin becomes 1.
/// </summary>
protected void HandleClientError(object sender, int errorCode, bool fatal, bool remote) {
if (fatal) {
errorSeverity = 2;
} else {
errorSeverity = 1;
}
if (remote) {
errorOrigin = 1;
} else {
errorOrigin = 0;
}
if (ownerComponent != null) {
ownerComponent.FireError(errorCode, "");
}
}

/// <summary>
/// The owner's handler gets cancel inside a bool array built by aT.qg. After it returns, aT.qm of
/// that same array is written back into cancel, which is the ref result the library sees.
/// </summary>
protected void HandleClientProgress(object sender, long total, long current, ref bool cancel) {
if (ownerComponent != null) {
bool[] cancelFlag = aT.qg(cancel);
ownerComponent.FireProgress(total, current, cancelFlag);
cancel = aT.qm(cancelFlag);
}
}

/// <summary>
/// A null list fires nothing. Otherwise one FireOperationError goes out per entry, in list order,
/// with its URL, status, error and description.
/// </summary>
protected void FireOperationErrors(SBWebDAVClient.TElWebDAVErrorList errors) {
if (errors != null) {

{
// Counting loop over 0..Count-1. With Count 3, last starts at 2 and is bumped to 3, so the body
// runs for indexes 0, 1 and 2. With Count 0 the guard skips the body entirely. The other loops in
// this class use the same shape.
int last = errors.Count - 1;
int index = 0;
if (index <= last) {
last++;
do {
if (ownerComponent != null) {
ownerComponent.FireOperationError(errors[index].URL, errors[index].Status, errors[index].Error, errors[index].Description);
}
index++;
} while (index != last);
}
};
}
}

/// <summary>
/// Parses one lock's XML text inside a temporary DOM document and builds the lock from the parsed
/// element. The document goes through aT.j in the finally block only after LoadFromXML has
/// returned.
/// </summary>
protected SBWebDAVCommon.TElWebDAVLock ParseLock(string lockXml) {
SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument();
try {
{
SBXMLCore.TElXMLDOMElement element = SBXMLUtils.__Global.ParseElementFromXMLString(lockXml, document);
return SBWebDAVCommon.TElWebDAVLock.LoadFromXML(element);
};
} finally {
{
object disposed;
disposed = document;
aT.j(ref disposed);
document = (SBXMLCore.TElXMLDOMDocument)disposed;
};
}
}

/// <summary>
/// Shared body of ListDir and ListDirRecursive. Returns the full URLs of the kept objects joined by
/// CRLF with no trailing separator, and also raises FireListEntry for each kept object when an
/// owner exists. Exceptions from the hook, the request or the loop go to zq.Ep, and the object list
/// passes through aT.j either way.
/// </summary>
protected string ListDirectory(string url, bool recursive, bool includeFiles, bool includeDirs) {
Jdb self = this;
string result = "";
self.CheckConnected();
self.ResetErrorState();
SBWebDAVClient.TElWebDAVObjectList objects = new SBWebDAVClient.TElWebDAVObjectList();
try {
try {
self.U(0, "WebDAVClient.BeforeListDirectory.WebDAVClient", (object)webDavClient);
SBWebDAVCommon.TSBWebDAVDepth depth;
if (recursive) {
depth = SBWebDAVCommon.TSBWebDAVDepth.wddInfinity;
} else {
depth = SBWebDAVCommon.TSBWebDAVDepth.wddOne;
};
webDavClient.List(url, objects, depth);
{
int last = objects.Count - 1;
int index = 0;
if (index <= last) {
last++;
do {
SBWebDAVClient.TElWebDAVStorageObject item = objects[index];
// Collections are kept only when includeDirs is true, and other objects only when includeFiles is
// true; with both false the result stays empty.
bool skip = item.Collection ? !includeDirs : !includeFiles;
if (!skip) {
// Adds the separator before every entry except the first, so two kept items a and b yield a\r\nb.
if (result.Length > 0) {
result = result + "\r\n";
};
result = result + item.FullURL;
if (ownerComponent != null) {
{
// The last-modified time is formatted once and given for all three date arguments of the entry.
string modified = SBDateUtils.__Global.DateTimeToUTCTime(item.LastModified, false);
currentEntry = new JdH(item.DisplayName, modified, modified, modified, item.ContentType, item.Collection, item.ETag, item.FullURL, item.ParentURL, item.ContentLength, item.SupportsExclusiveLock, item.SupportsSharedLock, item.URL);
try {
ownerComponent.FireListEntry(currentEntry.R());
} finally {
{
object disposed;
disposed = currentEntry;
aT.j(ref disposed);
currentEntry = (JdH)disposed;
};
}
};
};
};
index++;
} while (index != last);
}
};
} catch (Exception ex) {
{
zq.Ep(ex, "Failed to enumerate directory");
};
};
} finally {
{
object disposed;
disposed = objects;
aT.j(ref disposed);
objects = (SBWebDAVClient.TElWebDAVObjectList)disposed;
};
}
return result;
}

/// <summary>
/// Maps 0, 1 and 2 to depth zero, one and infinity. Any other value first assigns zero, which keeps
/// the local assigned on every path, and then calls aT.Ed with "Invalid value".
/// </summary>
protected SBWebDAVCommon.TSBWebDAVDepth ToDepth(int value) {
SBWebDAVCommon.TSBWebDAVDepth depth;
if (value == 0) {
depth = SBWebDAVCommon.TSBWebDAVDepth.wddZero;
} else if (value == 1) {
depth = SBWebDAVCommon.TSBWebDAVDepth.wddOne;
} else if (value == 2) {
depth = SBWebDAVCommon.TSBWebDAVDepth.wddInfinity;
} else {
depth = SBWebDAVCommon.TSBWebDAVDepth.wddZero;
aT.Ed(1048577, "Invalid value");
}
return depth;
}

/// <summary>
/// 0 gives exclusive and 1 gives shared. Other values are handled as in ToDepth, with exclusive as
/// the assigned default.
/// </summary>
protected SBWebDAVCommon.TSBWebDAVLockScope ToLockScope(int value) {
SBWebDAVCommon.TSBWebDAVLockScope scope;
if (value == 0) {
scope = SBWebDAVCommon.TSBWebDAVLockScope.wlsExclusive;
} else if (value == 1) {
scope = SBWebDAVCommon.TSBWebDAVLockScope.wlsShared;
} else {
scope = SBWebDAVCommon.TSBWebDAVLockScope.wlsExclusive;
aT.Ed(1048577, "Invalid value");
}
return scope;
}

/// <summary>
/// Writes one CRLF-terminated line per property in the ns/name/value/status tag form.
/// ParseProperties reads lines of this shape but takes only ns, name and value. An empty list
/// returns the aT.e() value unchanged.
/// </summary>
protected string FormatProperties(SBWebDAVCommon.TElWebDAVPropertyInfoList properties) {
string result = aT.e();
{
int last = properties.Count - 1;
int index = 0;
if (index <= last) {
last++;
do {
result = result + aT.EB("<ns>{0}</ns><name>{1}</name><value>{2}</value><status>{3}</status>", new object[] { properties[index].NS, properties[index].Name, properties[index].Value, properties[index].Status }) + "\r\n";
index++;
} while (index != last);
}
};
return result;
}

/// <summary>
/// Builds a list for a read request. Since no remove list is passed, lines marked for removal also
/// land in this list.
/// </summary>
protected SBWebDAVCommon.TElWebDAVPropertyInfoList ParsePropertyList(string text) {
Jdb self = this;
SBWebDAVCommon.TElWebDAVPropertyInfoList properties = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
self.ParseProperties(text, properties, null);
return properties;
}

/// <summary>
/// Reads one property per line of text. Each line is wrapped in a prop element so the fragments
/// become children of one root, e.g.
/// &lt;ns&gt;urn:x&lt;/ns&gt;&lt;name&gt;color&lt;/name&gt;&lt;value&gt;red&lt;/value&gt;. A
/// missing child gives aT.e(); an empty name or namespace leads to aT.Ed with "Wrong input data
/// format". One DOM document is reused for every line and, like the line list, goes through aT.j in
/// a finally block.
/// </summary>
protected void ParseProperties(string text, SBWebDAVCommon.TElWebDAVPropertyInfoList setList, SBWebDAVCommon.TElWebDAVPropertyInfoList removeList) {
SBStringList.TElStringList lines = new SBStringList.TElStringList();
try {
SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument();
try {
lines.Text = text;
{
int last = lines.Count - 1;
int index = 0;
if (index <= last) {
last++;
do {
string line = lines[index];
// A line counts as a removal when aT.EZ(line, "-") equals aT.f(); such a line is shortened with
// aT.xJ before it is parsed.
bool remove = aT.EZ(line, "-") == aT.f();
if (remove) {
line = aT.xJ(line, aT.f() + 1);
};
SBXMLCore.TElXMLDOMElement element = SBXMLUtils.__Global.ParseElementFromXMLString("<prop>" + line + "</prop>", document);
SBXMLCore.TElXMLDOMElement child = SBXMLUtils.__Global.FindChildElementByLocalName(element, "ns");
string ns;
if (child != null) {
ns = child.TextContent;
} else {
ns = aT.e();
};
child = SBXMLUtils.__Global.FindChildElementByLocalName(element, "name");
string name;
if (child != null) {
name = child.TextContent;
} else {
name = aT.e();
};
child = SBXMLUtils.__Global.FindChildElementByLocalName(element, "value");
string value;
if (child != null) {
value = child.TextContent;
} else {
value = aT.e();
};
// True when name is empty, and otherwise when ns is empty, so both must be present.
if (!SBStrUtils.__Global.StringIsEmpty(name) ? SBStrUtils.__Global.StringIsEmpty(ns) : true) {
aT.Ed(1048577, "Wrong input data format");
};
SBWebDAVCommon.TElWebDAVPropertyInfo property = new SBWebDAVCommon.TElWebDAVPropertyInfo(ns, name, value);
// Removals go to removeList only when one was supplied; with a null removeList they are added to
// setList like any other line.
if (remove ? removeList != null : false) {
removeList.Add(property);
} else {
setList.Add(property);
};
index++;
} while (index != last);
}
};
} finally {
{
object disposed;
disposed = document;
aT.j(ref disposed);
document = (SBXMLCore.TElXMLDOMDocument)disposed;
};
};
} finally {
{
object disposed;
disposed = lines;
aT.j(ref disposed);
lines = (SBStringList.TElStringList)disposed;
};
}
}

/// <summary>
/// Empty data requests all properties. Otherwise only the properties listed in data are requested,
/// and their returned values and statuses are formatted. The list goes through aT.j in the finally
/// block, after formatting.
/// </summary>
protected string ReadProperties(string url, string data) {
Jdb self = this;
SBWebDAVCommon.TElWebDAVPropertyInfoList properties = default(SBWebDAVCommon.TElWebDAVPropertyInfoList);
try {
if (SBStrUtils.__Global.StringIsEmpty(data)) {
properties = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
webDavClient.ReadAllProperties(url, properties);
} else {
properties = self.ParsePropertyList(data);
webDavClient.ReadProperties(url, properties);
};
return self.FormatProperties(properties);
} finally {
{
object disposed;
disposed = properties;
aT.j(ref disposed);
properties = (SBWebDAVCommon.TElWebDAVPropertyInfoList)disposed;
};
}
}

/// <summary>
/// Splits data into set and remove lists in a single pass and sends both, with the current locks,
/// in one request. The returned string is the aT.e() value set at the start.
/// </summary>
protected string ChangeProperties(string url, string data) {
Jdb self = this;
string result = aT.e();
SBWebDAVCommon.TElWebDAVPropertyInfoList setList = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
try {
SBWebDAVCommon.TElWebDAVPropertyInfoList removeList = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
try {
self.ParseProperties(data, setList, removeList);
webDavClient.ChangeProperties(url, setList, removeList, locks);
} finally {
{
object disposed;
disposed = removeList;
aT.j(ref disposed);
removeList = (SBWebDAVCommon.TElWebDAVPropertyInfoList)disposed;
};
};
} finally {
{
object disposed;
disposed = setList;
aT.j(ref disposed);
setList = (SBWebDAVCommon.TElWebDAVPropertyInfoList)disposed;
};
}
return result;
}

/// <summary>
/// When fax.k is 3, the tunnel response headers and body of httpsClient are passed to fax. The
/// connection info is passed to fbf.kN in every case.
/// </summary>
protected void UpdateConnectionInfo() {
if (fax.k == 3) {
fax.D(httpsClient.WebTunnelResponseHeaders.Text);
fax.z(httpsClient.WebTunnelResponseBody);
};
fbf.kN(httpsClient.ConnectionInfo);
}

/// <summary>
/// Credentials are read and written on the request parameters of the transport attached to
/// webDavClient, which is the instance Initialize created last.
/// </summary>
public string M() {
return webDavClient.HTTPSWebDAVClient.RequestParameters.Username;
}

public void M(string userName) {
webDavClient.HTTPSWebDAVClient.RequestParameters.Username = userName;
}

public string c() {
return webDavClient.HTTPSWebDAVClient.RequestParameters.Password;
}

public void G(string password) {
webDavClient.HTTPSWebDAVClient.RequestParameters.Password = password;
}

public string P() {
return webDavClient.Owner;
}

public void a(string owner) {
webDavClient.Owner = owner;
}

public string j() {
return webDavClient.BaseURL;
}

public int U() {
return lockScope;
}

public int v() {
return lockDepth;
}

public int Y() {
return lockTimeout;
}

public void X(int timeout) {
lockTimeout = timeout;
}

/// <summary>
/// Serializes the lock list as one XML string per lock, joined by CRLF with nothing after the last
/// one. A null list gives an empty string. R reads this format back.
/// </summary>
public string D() {
string result = "";
if (locks == null) {
return result;
};

{
int last = locks.Count - 1;
int index = 0;
if (index <= last) {
last++;
do {
string lockXml = locks[index].ToXML(true, "", true, webDavClient.AllowHashSignInURL);
result = result + lockXml;
if (index < locks.Count - 1) {
result = result + "\r\n";
};
index++;
} while (index != last);
}
};
return result;
}

/// <summary>
/// The old list goes through aT.j first, so an empty input or one with no lines leaves locks as
/// aT.j returned it rather than as the previous list. Otherwise each line is parsed as one lock and
/// added to a new list.
/// </summary>
public void R(string locksText) {
Jdb self = this;
{
object disposed;
disposed = locks;
aT.j(ref disposed);
locks = (SBWebDAVClient.TElWebDAVLockList)disposed;
};
if (aT.a(locksText)) {
return;
};
SBStringList.TElStringList lines = new SBStringList.TElStringList(locksText);
try {
if (lines.Count == 0) {
return;
};
locks = new SBWebDAVClient.TElWebDAVLockList();

{
int last = lines.Count - 1;
int index = 0;
if (index <= last) {
last++;
do {
SBWebDAVCommon.TElWebDAVLock davLock = self.ParseLock(lines[index]);
locks.Add(davLock);
index++;
} while (index != last);
}
};
} finally {
{
object disposed;
disposed = lines;
aT.j(ref disposed);
lines = (SBStringList.TElStringList)disposed;
};
}
}

public JdH L() {
return currentEntry;
}

public bool z() {
return webDavClient.HTTPSWebDAVClient.Active;
}

public bool kI() {
return webDavClient.EncodeURL;
}

public void w(bool encode) {
webDavClient.EncodeURL = encode;
}

public bool ka() {
return moveToRename;
}

public void b(bool value) {
moveToRename = value;
}

public bool kX() {
return overwriteOnCopy;
}

public void lp(bool value) {
overwriteOnCopy = value;
}

public bool kw() {
return overwriteOnMove;
}

public void ll(bool value) {
overwriteOnMove = value;
}

/// <summary>
/// Builds a bit set in which 1 is always present, 2 means digest, 4 NTLM, 8 Kerberos and 16 OAuth2.
/// With digest and NTLM on, the result is 1|2|4 = 7.
/// </summary>
public int kM() {
int methods = 1;
if (webDavClient.HTTPSWebDAVClient.UseDigestAuth) {
methods = methods | 2;
};
if (webDavClient.HTTPSWebDAVClient.UseNTLMAuth) {
methods = methods | 4;
};
if (webDavClient.HTTPSWebDAVClient.UseKerberosAuth) {
methods = methods | 8;
};
if (webDavClient.HTTPSWebDAVClient.UseOAuth2) {
methods = methods | 16;
};
return methods;
}

/// <summary>
/// Each flag follows its own bit and bit 1 is not read, so 7 turns digest and NTLM on and Kerberos
/// and OAuth2 off.
/// </summary>
public void le(int methods) {
webDavClient.HTTPSWebDAVClient.UseDigestAuth = (methods & 2) == 2;
webDavClient.HTTPSWebDAVClient.UseNTLMAuth = (methods & 4) == 4;
webDavClient.HTTPSWebDAVClient.UseKerberosAuth = (methods & 8) == 8;
webDavClient.HTTPSWebDAVClient.UseOAuth2 = (methods & 16) == 16;
}

/// <summary>
/// Matches name against a fixed set of keys with aT.EW and formats the matching field through the
/// object xT() returns; other names go to base.EQ.
/// </summary>
protected override string EQ(string name) {
if (aT.EW(name, "ErrorOrigin")) {
return xT().xA(errorOrigin);
} else if (aT.EW(name, "ErrorSeverity")) {
return xT().xA(errorSeverity);
} else if (aT.EW(name, "TempPath")) {
return xT().xA(tempPath);
} else if (aT.EW(name, "MoveToRename")) {
return xT().xA(moveToRename);
} else if (aT.EW(name, "OverwriteOnCopy")) {
return xT().xA(overwriteOnCopy);
} else if (aT.EW(name, "OverwriteOnMove")) {
return xT().xA(overwriteOnMove);
} else if (aT.EW(name, "UseOptionsForExistenceCheck")) {
return xT().xA(webDavClient.UseOptionsForExistenceCheck);
} else {
return base.EQ(name);
};
}

/// <summary>
/// Mirror of EQ for writing. ErrorOrigin and ErrorSeverity are converted through K, TempPath
/// through L and MoveToRename through q. The two overwrite flags and UseOptionsForExistenceCheck go
/// through e with false as its second argument.
/// </summary>
protected override void S(string name, string value) {
if (aT.EW(name, "ErrorOrigin")) {
errorOrigin = xT().K(value);
} else if (aT.EW(name, "ErrorSeverity")) {
errorSeverity = xT().K(value);
} else if (aT.EW(name, "TempPath")) {
tempPath = xT().L(value);
} else if (aT.EW(name, "MoveToRename")) {
moveToRename = xT().q(value);
} else if (aT.EW(name, "OverwriteOnCopy")) {
overwriteOnCopy = xT().e(value, false);
} else if (aT.EW(name, "OverwriteOnMove")) {
overwriteOnMove = xT().e(value, false);
} else if (aT.EW(name, "UseOptionsForExistenceCheck")) {
webDavClient.UseOptionsForExistenceCheck = xT().e(value, false);
} else {
base.S(name, value);
};
}

/// <summary>
/// Base state is handled first; then Initialize replaces both clients and resets every option
/// field.
/// </summary>
protected override void xN() {
Jdb self = this;
base.xN();
self.Initialize();
}

/// <summary>
/// Both client fields are set to null before Initialize, so its checks find nothing to pass to
/// aT.j.
/// </summary>
public Jdb(object owner, object context) : base(owner, context) {
Jdb self = this;
if (owner is IWebDAVClientEvents) {
ownerComponent = (IWebDAVClientEvents)owner;
};
httpsClient = null;
webDavClient = null;
self.Initialize();
}

/// <summary>
/// webDavClient goes through aT.j before the httpsClient it uses, then the lock list, and only
/// after that base.xC.
/// </summary>
public override void xC() {
{
object disposed;
disposed = webDavClient;
aT.j(ref disposed);
webDavClient = (SBWebDAVClient.TElWebDAVClient)disposed;
};
{
object disposed;
disposed = httpsClient;
aT.j(ref disposed);
httpsClient = (SBHTTPSWebDAVClient.TElHTTPSWebDAVClient)disposed;
};
{
object disposed;
disposed = locks;
aT.j(ref disposed);
locks = (SBWebDAVClient.TElWebDAVLockList)disposed;
};
base.xC();
}

/// <summary>
/// Requires a non-empty URL and an inactive transport, then stores the URL as BaseURL after the
/// hook. The tunnel headers and body are passed to fax in the finally block, even after zq.Ep has
/// run.
/// </summary>
[ae("Connect")]
public void lk(string url) {
Jdb self = this;
if (aT.a(url)) {
aT.Ed(1048577, "The URL is empty");
};
if (httpsClient.Active) {
aT.Ed(1048579, "The component is already connected");
};
// Hands the transport to the base class's f and calls e() before the attempt.
self.f((SBHTTPSClient.TElHTTPSClient)httpsClient);
self.e();
try {
try {
self.U(0, "WebDAVClient.BeforeOpenConnection.WebDAVClient", (object)webDavClient);
webDavClient.BaseURL = url;
self.UpdateConnectionInfo();
// fbd is cleared only after the hook, BaseURL and UpdateConnectionInfo have all completed.
fbd.Clear();
} catch (Exception ex) {
zq.Ep(ex, "Connection failed");
};
} finally {
if (fax.k == 3) {
fax.D(httpsClient.WebTunnelResponseHeaders.Text);
fax.z(httpsClient.WebTunnelResponseBody);
};
};
}

/// <summary>
/// When the transport isn't active this returns at once, yet the finally block still calls s().
/// Otherwise the pending request is cancelled before the connection closes.
/// </summary>
[ae("Disconnect")]
public void kc() {
Jdb self = this;
try {
if (!httpsClient.Active) {
return;
};
try {
webDavClient.CancelRequest();
httpsClient.Close(true);
} catch (Exception ex) {
zq.Ep(ex, "Disconnect failed");
};
} finally {
self.s();
}
}

/// <summary>
/// Argument checks, CheckConnected and ResetErrorState run outside the try. The hook, the upload
/// with the lock list and the forwarding of per-resource errors run inside it, and their exceptions
/// go to zq.Ep.
/// </summary>
[ae("UploadFile")]
public void X(string localFile, string url) {
Jdb self = this;
if (aT.a(localFile)) {
aT.Ed(1048577, "Local filename is empty");
};
if (aT.a(url)) {
aT.Ed(1048577, "The URL is empty");
};
self.CheckConnected();
self.ResetErrorState();
try {
self.U(0, "WebDAVClient.BeforeUploadFile.WebDAVClient", (object)webDavClient);
SBWebDAVClient.TElWebDAVErrorList errors = new SBWebDAVClient.TElWebDAVErrorList();
try {
webDavClient.UploadFile(localFile, url, locks, errors);
self.FireOperationErrors(errors);
} finally {
{
object disposed;
disposed = errors;
aT.j(ref disposed);
errors = (SBWebDAVClient.TElWebDAVErrorList)disposed;
};
};
} catch (Exception ex) {
zq.Ep(ex, "Failed to upload the file");
};
}

[ae("UploadStream")]
public void w(Stream stream, string url) {
Jdb self = this;
if (stream == null) {
aT.Ed(1048577, "No local stream has been provided");
};
if (aT.a(url)) {
aT.Ed(1048577, "The URL is empty");
};
self.CheckConnected();
self.ResetErrorState();
try {
try {
self.U(0, "WebDAVClient.BeforeUploadStream.WebDAVClient", (object)webDavClient);
SBWebDAVClient.TElWebDAVErrorList errors = new SBWebDAVClient.TElWebDAVErrorList();
try {
// The stream upload always uses overwrite mode.
webDavClient.UploadStream(stream, url, SBTypes.TSBFileTransferMode.ftmOverwrite, -1, locks, errors);
self.FireOperationErrors(errors);
} finally {
{
object disposed;
disposed = errors;
aT.j(ref disposed);
errors = (SBWebDAVClient.TElWebDAVErrorList)disposed;
};
};
} catch (Exception ex) {
zq.Ep(ex, "Failed to upload the file");
};
} finally {
}
}

/// <summary>
/// Downloads take no lock list and report no per-resource errors.
/// </summary>
[ae("DownloadFile")]
public void M(string url, string localFile) {
Jdb self = this;
if (aT.a(localFile)) {
aT.Ed(1048577, "Local filename is empty");
};
if (aT.a(url)) {
aT.Ed(1048577, "The URL is empty");
};
self.CheckConnected();
self.ResetErrorState();
try {
self.U(0, "WebDAVClient.BeforeDownloadFile.WebDAVClient", (object)webDavClient);
webDavClient.DownloadFile(url, localFile);
} catch (Exception ex) {
zq.Ep(ex, "Failed to download the file");
};
}

[ae("DownloadStream")]
public void c(string url, Stream stream) {
Jdb self = this;
if (stream == null) {
aT.Ed(1048577, "No local stream has been provided");
};
if (aT.a(url)) {
aT.Ed(1048577, "The URL is empty");
};
self.CheckConnected();
self.ResetErrorState();
try {
try {
// Uses the same hook key as DownloadFile.
self.U(0, "WebDAVClient.BeforeDownloadFile.WebDAVClient", (object)webDavClient);
webDavClient.DownloadStream(url, stream, SBTypes.TSBFileTransferMode.ftmOverwrite, -1);
} catch (Exception ex) {
zq.Ep(ex, "Failed to download the file");
};
} finally {
}
}

/// <summary>
/// DeleteFile and DeleteDir make the same DeleteObject call and differ only in their hook key.
/// </summary>
[ae("DeleteFile")]
public void lo(string url) {
Jdb self = this;
if (aT.a(url)) {
aT.Ed(1048577, "The URL is empty");
};
self.CheckConnected();
self.ResetErrorState();
try {
self.U(0, "WebDAVClient.BeforeDeleteFile.WebDAVClient", (object)webDavClient);
SBWebDAVClient.TElWebDAVErrorList errors = new SBWebDAVClient.TElWebDAVErrorList();
try {
webDavClient.DeleteObject(url, locks, errors);
self.FireOperationErrors(errors);
} finally {
{
object disposed;
disposed = errors;
aT.j(ref disposed);
errors = (SBWebDAVClient.TElWebDAVErrorList)disposed;
};
};
} catch (Exception ex) {
zq.Ep(ex, "Operation failed");
};
}

[ae("DeleteDir")]
public void lI(string url) {
Jdb self = this;
if (aT.a(url)) {
aT.Ed(1048577, "The URL is empty");
};
self.CheckConnected();
self.ResetErrorState();
try {
self.U(0, "WebDAVClient.BeforeDeleteDir.WebDAVClient", (object)webDavClient);
SBWebDAVClient.TElWebDAVErrorList errors = new SBWebDAVClient.TElWebDAVErrorList();
try {
webDavClient.DeleteObject(url, locks, errors);
self.FireOperationErrors(errors);
} finally {
{
object disposed;
disposed = errors;
aT.j(ref disposed);
errors = (SBWebDAVClient.TElWebDAVErrorList)disposed;
};
};
} catch (Exception ex) {
zq.Ep(ex, "Operation failed");
};
}

/// <summary>
/// After a failure, zq.Ep is called and false is returned if control comes back.
/// </summary>
[ae("DirExists")]
public bool lj(string url) {
Jdb self = this;
if (aT.a(url)) {
aT.Ed(1048577, "The URL is empty");
};
self.CheckConnected();
self.ResetErrorState();
try {
self.U(0, "WebDAVClient.BeforeDirExists.WebDAVClient", (object)webDavClient);
return webDavClient.DirectoryExists(url);
} catch (Exception ex) {
zq.Ep(ex, "Operation failed");
return false;
};
}

[ae("FileExists")]
public bool lS(string url) {
Jdb self = this;
if (aT.a(url)) {
aT.Ed(1048577, "The URL is empty");
};
self.CheckConnected();
self.ResetErrorState();
try {
self.U(0, "WebDAVClient.BeforeFileExists.WebDAVClient", (object)webDavClient);
return webDavClient.FileExists(url);
} catch (Exception ex) {
zq.Ep(ex, "Operation failed");
return false;
};
}

/// <summary>
/// -1 is the result when zq.Ep returns after a failure.
/// </summary>
[ae("GetFileSize")]
public long lq(string url) {
Jdb self = this;
if (aT.a(url)) {
aT.Ed(1048577, "The URL is empty");
};
self.CheckConnected();
self.ResetErrorState();
try {
self.U(0, "WebDAVClient.BeforeGetFileSize.WebDAVClient", (object)webDavClient);
return webDavClient.GetFileSize(url);
} catch (Exception ex) {
zq.Ep(ex, "Operation failed");
return -1;
};
}

[ae("ListDir")]
public string b(string url, bool includeFiles, bool includeDirs) {
Jdb self = this;
return self.ListDirectory(url, false, includeFiles, includeDirs);
}

[ae("ListDirRecursive")]
public string o(string url, bool includeFiles, bool includeDirs) {
Jdb self = this;
return self.ListDirectory(url, true, includeFiles, includeDirs);
}

/// <summary>
/// Creates the collection with the current lock list.
/// </summary>
[ae("MakeDir")]
public void ld(string url) {
Jdb self = this;
if (aT.a(url)) {
aT.Ed(1048577, "The URL is empty");
};
self.CheckConnected();
self.ResetErrorState();
try {
self.U(0, "WebDAVClient.BeforeMakeDir.WebDAVClient", (object)webDavClient);
webDavClient.CreateCollection(url, locks);
} catch (Exception ex) {
zq.Ep(ex, "Operation failed");
};
}

/// <summary>
/// Neither Rename nor Copy calls CheckConnected; only ResetErrorState runs before the hook.
/// </summary>
[ae("Rename")]
public void P(string sourceUrl, string destinationUrl) {
Jdb self = this;
if (aT.a(sourceUrl)) {
aT.Ed(1048577, "The source URL is empty");
};
if (aT.a(destinationUrl)) {
aT.Ed(1048577, "The destination URL is not set");
};
self.ResetErrorState();
try {
self.U(0, "WebDAVClient.BeforeRenameFile.WebDAVClient", (object)webDavClient);
// moveToRename is passed through as the library's flag for this call.
webDavClient.Rename(sourceUrl, destinationUrl, moveToRename, locks);
} catch (Exception ex) {
zq.Ep(ex, "Operation failed");
};
}

/// <summary>
/// Reuses the rename hook key and passes overwriteOnCopy.
/// </summary>
[ae("Copy")]
public void j(string sourceUrl, string destinationUrl) {
Jdb self = this;
if (aT.a(sourceUrl)) {
aT.Ed(1048577, "The source URL is empty");
};
if (aT.a(destinationUrl)) {
aT.Ed(1048577, "The destination URL is not set");
};
self.ResetErrorState();
try {
self.U(0, "WebDAVClient.BeforeRenameFile.WebDAVClient", (object)webDavClient);
SBWebDAVClient.TElWebDAVErrorList errors = new SBWebDAVClient.TElWebDAVErrorList();
try {
webDavClient.CopyObject(sourceUrl, destinationUrl, overwriteOnCopy, locks, errors);
self.FireOperationErrors(errors);
} finally {
{
object disposed;
disposed = errors;
aT.j(ref disposed);
errors = (SBWebDAVClient.TElWebDAVErrorList)disposed;
};
};
} catch (Exception ex) {
zq.Ep(ex, "Operation failed");
};
}

/// <summary>
/// Passes overwriteOnMove and, unlike Rename and Copy, requires a connection.
/// </summary>
[ae("Move")]
public void U(string sourceUrl, string destinationUrl) {
Jdb self = this;
if (aT.a(sourceUrl)) {
aT.Ed(1048577, "The source URL is empty");
};
if (aT.a(destinationUrl)) {
aT.Ed(1048577, "The destination URL is not set");
};
self.CheckConnected();
self.ResetErrorState();
try {
self.U(0, "WebDAVClient.BeforeRenameFile.WebDAVClient", (object)webDavClient);
SBWebDAVClient.TElWebDAVErrorList errors = new SBWebDAVClient.TElWebDAVErrorList();
try {
webDavClient.MoveObject(sourceUrl, destinationUrl, overwriteOnMove, locks, errors);
self.FireOperationErrors(errors);
} finally {
{
object disposed;
disposed = errors;
aT.j(ref disposed);
errors = (SBWebDAVClient.TElWebDAVErrorList)disposed;
};
};
} catch (Exception ex) {
zq.Ep(ex, "Operation failed");
};
}

/// <summary>
/// Locks with the client's Owner, the scope from lockScope, the depth from lockDepth and
/// lockTimeout. It returns the lock as XML in the form Unlock and RefreshLock take back. The lock
/// isn't added to the lock list, and the string stays empty when zq.Ep returns after a failure.
/// </summary>
[ae("Lock")]
public string ly(string url) {
Jdb self = this;
string result = "";
if (aT.a(url)) {
aT.Ed(1048577, "The URL is empty");
};
self.CheckConnected();
self.ResetErrorState();
try {
self.U(0, "WebDAVClient.BeforeDownloadFile.Lock", (object)webDavClient);
SBWebDAVCommon.TElWebDAVLock davLock = webDavClient.Lock(url, webDavClient.Owner, self.ToLockScope(lockScope), self.ToDepth(lockDepth), lockTimeout);
try {
result = davLock.ToXML(true, "", true, webDavClient.AllowHashSignInURL);
} finally {
{
object disposed;
disposed = davLock;
aT.j(ref disposed);
davLock = (SBWebDAVCommon.TElWebDAVLock)disposed;
};
};
} catch (Exception ex) {
zq.Ep(ex, "Operation failed");
};
return result;
}

/// <summary>
/// Rebuilds the lock from its XML with ParseLock, sends the unlock and forwards per-resource
/// errors. The error list and then the lock go through aT.j.
/// </summary>
[ae("Unlock")]
public void v(string url, string lockText) {
Jdb self = this;
if (aT.a(url)) {
aT.Ed(1048577, "The URL is empty");
};
if (aT.a(lockText)) {
aT.Ed(1048577, "No lock string specified");
};
self.CheckConnected();
self.ResetErrorState();
try {
self.U(0, "WebDAVClient.BeforeDownloadFile.Unlock", (object)webDavClient);
SBWebDAVCommon.TElWebDAVLock davLock = self.ParseLock(lockText);
try {
SBWebDAVClient.TElWebDAVErrorList errors = new SBWebDAVClient.TElWebDAVErrorList();
try {
webDavClient.Unlock(url, davLock, errors);
self.FireOperationErrors(errors);
} finally {
{
object disposed;
disposed = errors;
aT.j(ref disposed);
errors = (SBWebDAVClient.TElWebDAVErrorList)disposed;
};
};
} finally {
{
object disposed;
disposed = davLock;
aT.j(ref disposed);
davLock = (SBWebDAVCommon.TElWebDAVLock)disposed;
};
};
} catch (Exception ex) {
zq.Ep(ex, "Operation failed");
};
}

/// <summary>
/// Parses the lock as Unlock does, but the refresh call returns no error list.
/// </summary>
[ae("RefreshLock")]
public void Y(string url, string lockText) {
Jdb self = this;
if (aT.a(url)) {
aT.Ed(1048577, "The URL is empty");
};
if (aT.a(lockText)) {
aT.Ed(1048577, "No lock string specified");
};
self.CheckConnected();
self.ResetErrorState();
try {
self.U(0, "WebDAVClient.BeforeDownloadFile.RefreshLock", (object)webDavClient);
SBWebDAVCommon.TElWebDAVLock davLock = self.ParseLock(lockText);
try {
webDavClient.RefreshLock(url, davLock);
} finally {
{
object disposed;
disposed = davLock;
aT.j(ref disposed);
davLock = (SBWebDAVCommon.TElWebDAVLock)disposed;
};
};
} catch (Exception ex) {
zq.Ep(ex, "Operation failed");
};
}

/// <summary>
/// Only PROPFIND and PROPPATCH are handled; ReadProperties and ChangeProperties define the data
/// format. Any other method leads to aT.Ed with "No input data" and leaves the result null.
/// </summary>
[ae("CustomRequest")]
public string e(string url, string method, string data) {
Jdb self = this;
string result = null;
if (SBStrUtils.__Global.StringEquals("PROPFIND", method, true)) {
result = self.ReadProperties(url, data);
} else if (SBStrUtils.__Global.StringEquals("PROPPATCH", method, true)) {
result = self.ChangeProperties(url, data);
} else {
aT.Ed(1048577, "No input data");
}
return result;
}

/// <summary>
/// Returns the shared sT instance that EQ and S use.
/// </summary>
public override aN.sd xT() {
return Jdb.sT.Instance;
}

/// <summary>
/// Descriptor for the class: xH reports the type, p creates a new instance for a given owner and
/// context, and the static constructor creates the single Instance.
/// </summary>
public class sT : Jfw.sV {
internal static readonly Jdb.sT Instance;
public sT() {
}

public override Type xH() {
return typeof(Jdb);
}
static sT() {
Instance = new Jdb.sT();
}

public override object p(object owner, object context) {
return new Jdb(owner, context);
}

public override void xd() {
base.xd();
}

public override void xS() {
base.xS();
}
}
}
}
