/*
 * Runs an FTP client, with optional TLS, on top of the Moo base. Public calls either store
 * settings or map to numbered actions that PerformAction runs one at a time under the xtx lock,
 * tracked by currentAction. Commands go out through SendCommand, and replies are read and
 * classified by ReadReply and w(). OpenControlConnection and SendLogin handle the banner, AUTH,
 * HOST and login, while transfers and listings use a second connection in dataChannel set up by
 * OpenDataConnection with PASV, EPSV, PORT or EPRT. Listing lines are parsed by A() into
 * dirEntries and DirList events, and events raised off the thread in Q are queued on eventSync.
 */
namespace ipw240P {
	internal sealed class MBP : Moo {
/// <summary>
/// These defaults match what ResetSettings restores; InitializeState resets the connection-related
/// flags such as passive, overwrite, useEpsv and useEprt.
/// </summary>
bool useClearCommandChannel = false;
bool useClearDataChannel = false;
bool useAuthSsl = false;
bool useProtWhenImplicit = true;
bool stopSslBeforeDisconnecting = false;
bool disconnectDataWhenSslComplete = false;
bool reuseSslSessionInData = true;
bool reuseCommandSslSessionInData = true;
string customCommand = "";
MBW dataChannel = null;
/// <summary>
/// Number of the action PerformAction is running; 0 means idle, and Sa and PerformAction refuse new
/// work while it is non-zero.
/// </summary>
int currentAction = 0;
/// <summary>
/// Transfer type: Sb stores 1 or 2, which the connect action and actions 14 and 15 send as TYPE A
/// and TYPE I.
/// </summary>
internal int vdv = 0;
/// <summary>
/// StartByte as text; PerformAction parses it to a long before every action, and it is sent with
/// REST whenever it is not "0".
/// </summary>
string startByteText = "0";
string[] ignoredEntries = new string[0];
string[] ignorableErrors = new string[0];
bool multilineBanner = false;
bool passive = false;
string user = "";
string proxyUser = "";
string proxyPassword = "";
int proxyType = 0;
string password = "";
string account = "";
bool loggedIn = false;
string remotePath = "";
string remoteFile = "";
string renameTarget = "";
bool singleLineCommandResponse = false;
/// <summary>
/// Set false by SendCommand and true once ReadReply finishes; PerformAction reads one more reply at
/// its end while this is still false.
/// </summary>
bool responseRead = false;
bool overwrite = true;
bool appendToLocalFile = false;
bool useEpsv = false;
bool useEprt = false;
bool blockConnectOnPasv = false;
bool useRemoteHostForPassive = false;
bool autoSelectDataIp = true;
string activeModePortAddress = "";
/// <summary>
/// -1 stores every listing entry, 0 stores none, and a positive value caps dirEntries at that count
/// (see V).
/// </summary>
int maxDirEntries = -1;
string fileTimeFormat = "M/d/yyyy hh:mm:ss tt";
string activeModeIp = "";
MBT dirEntryFormat = null;
euc dirEntryRegex = null;
string dirEntryPattern = "";
/// <summary>
/// Capture group numbers taken from DirEntryPattern by SW; -1 means that field is not read from the
/// match.
/// </summary>
int patternSizeGroup = -1;
int patternTimeGroup = -1;
int patternNameGroup = -1;
int patternDirGroup = -1;
string patternDirValue = "";
/// <summary>
/// Group 1 is the d, l or - type letter, group 2 the size, group 3 the date text and group 4 the
/// name, as A() reads them.
/// </summary>
euc unixListRegex = new euc("([dl\\-])(?:(?:[r\\-][w\\-][xst\\-]){3})\\s+\\d*\\s+(?:\\S+\\s+){0,2}\\S+\\s+(\\d+)\\s+((?:(?:[ \\d]\\d\\s+[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff])|(?:[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]\\s+[ \\d]\\d)|(?:\\d?\\d\\w\\s+[ \\d]\\d\\w))\\s+(?:(?:\\d\\d\\d\\d\\w?)|(?:\\d{1,2}:\\d\\d(?:\\s+(?:AM|PM))?)))\\s+(.*)", 5);
/// <summary>
/// Groups are the date text, either "&lt;DIR&gt;" or a size, and the name.
/// </summary>
euc dosListRegex = new euc("(\\d\\d-\\d\\d-\\d\\d(?:\\d\\d)?\\s+\\d\\d:\\d\\d(?:AM|PM)?)\\s+(<DIR>|\\d+)\\s+(.*)", 5);
/// <summary>
/// Groups are size, date text and name; A() marks every entry matched here as a file.
/// </summary>
euc ibmListRegex = new euc("[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)\\s+[A]\\s+[^\\s]+\\s+\\d+\\s+(\\d+)\\s+([A-Z][a-z][a-z]\\s?\\d\\d\\s+\\d\\d:\\d\\d)\\s+(.*)", 5);
McF eventTarget = null;
MBk eventSync = null;
bool synchronizeDataEvents = true;
eaa dirEntries = new eaa();
bool calculatePercentDone = true;
bool preserveFileTime = false;
bool useModeZ = false;
int modeZLevel = 7;
bool useMlsd = false;
bool useMlst = false;
bool checkTotalEntry = true;
/// <summary>
/// Lines of a multiline reply between its first and closing line, filled by ReadReply; MLST reads
/// its entry from here.
/// </summary>
string multilineText = "";
string virtualHostName = "";
bool applyFileMaskLocally = false;
int dataLocalPort = 0;
bool keepAlive = false;
int keepAliveSeconds = 30;
/// <summary>
/// Set from eaJ.n() by each SendCommand; WC compares the time elapsed since then with
/// keepAliveSeconds * 1000 to decide on NOOP.
/// </summary>
long lastCommandTime = 0;
public byte[] vfb = euP.xtg;
 /// <summary>
 /// The owner is recorded through WZ before InitializeState builds the data channel and applies the
 /// defaults.
 /// </summary>
 public MBP(object owner, object context) : base((object)owner, (object)context) {
WZ(owner);
InitializeState();
}
public override void WZ(object owner) {
// Only an owner of type McF receives events; otherwise eventTarget stays null and each event
// wrapper below skips the call.
if (owner is McF) {
eventTarget = (McF)owner;
}
base.WZ((object)owner);
}
void InitializeState() {
eventSync = new MBk(this, xtx);
// InitializeState also serves action 24, so a previous data channel is released through WE(true)
// before a new one is made on the same lock object xtx.
if (dataChannel != null) {
dataChannel.WE(true);
dataChannel = null;
}
dataChannel = new MBW(this, xtx);
HC(21);
this.HW(euP.xtk);
vN(true);
Wp(60);
currentAction = 0;
vdv = 0;
passive = false;
overwrite = true;
this.useAuthSsl = false;
useProtWhenImplicit = true;
useEpsv = useEprt = false;
blockConnectOnPasv = false;
autoSelectDataIp = true;
useRemoteHostForPassive = false;
loggedIn = false;
singleLineCommandResponse = false;
xU(true);
// SU("") also passes through the SU override, where ParseUrl rejects the empty text and leaves the
// reset state alone.
ResetSettings();
SU("");
}
public override void WE(bool disposing) {
if (dataChannel != null) {
dataChannel.Dispose();
}
base.WE(disposing);
}
string UrlDecode(string value) {
// Empty input, as judged by euT.JD, returns "" without decoding.
if (euT.JD(value)) return ""; else {
euH decoder = new euH();
decoder.aE(value);
decoder.vf();
return decoder.vT();
}
}
bool ParseUrl(string url) {
bool secure = false;
bool ipv6 = false;
string urlUser = "";
string urlPassword = "";
string host = "";
int port = 21;
string path = "";
string file = "";
string type = "";
int index = 0;
int bracket = 0;
try {
url = url.Trim();
if (url.StartsWith("ftp://", System.StringComparison.Ordinal)) {
url = euT.JC(url, "ftp://".Length);
port = 21;
} else if (url.StartsWith("ftps://", System.StringComparison.Ordinal)) {
url = euT.JC(url, "ftps://".Length);
secure = true;
port = 990;
} else {
return false;
}
// Only the first "@" splits off user info, and more than one ":" inside it rejects the URL.
if (url.Contains("@")) {
index = url.IndexOf("@", System.StringComparison.Ordinal);
string userInfo = euT.Sy(url, 0, index);
url = euT.JC(url, index + 1).Trim();
string[] userParts = euT.Cm(userInfo, ":");
if (userParts.Length != 2 && !(userParts.Length == 1)) return false;
urlUser = userParts[0];
urlPassword = userParts.Length > 1 ? userParts[1] : "";
}
index = url.IndexOf("/", System.StringComparison.Ordinal);
if (index < 0) index = url.Length;
string hostPart = euT.Sy(url, 0, index);
url = euT.JC(url, index);
// A colon counts as a port separator only when it comes after any "]", so the colons inside a
// bracketed IPv6 host are kept.
index = hostPart.LastIndexOf(":", System.StringComparison.Ordinal);
bracket = hostPart.LastIndexOf("]", System.StringComparison.Ordinal);
if (index > 0 && index > bracket) {
string portText = euT.JC(hostPart, index + 1);
hostPart = euT.Sy(hostPart, 0, index);
port = int.Parse(portText);
}
hostPart = hostPart.Trim();
if (hostPart.StartsWith("[", System.StringComparison.Ordinal) && hostPart.EndsWith("]", System.StringComparison.Ordinal)) {
host = euT.Sy(hostPart, 1, hostPart.Length-1);
ipv6 = true;
}
else {
host = hostPart;
}
// Only a "type=" suffix is accepted; anything else after ";" rejects the URL, and text after a "+"
// in the value is dropped.
if (url.Contains(";")) {
index = url.LastIndexOf(";", System.StringComparison.Ordinal);
type = euT.JC(url, index + 1).Trim();
url = euT.Sy(url, 0, index).Trim();
if (type.StartsWith("type", System.StringComparison.Ordinal)) type = euT.JC(type, 4).Trim(); else return false;
if (type.StartsWith("=", System.StringComparison.Ordinal)) type = euT.JC(type, 1).Trim(); else return false;
index = type.IndexOf("+", System.StringComparison.Ordinal);
if (!(index < 0))
type = euT.Sy(type, 0, index);
type = type.ToLower(System.Globalization.CultureInfo.InvariantCulture);
}
// With nothing after the host, both path and file stay empty; a single leading slash gives path
// "/".
index = url.LastIndexOf("/", System.StringComparison.Ordinal);
if (index == 0) {
path = "/";
file = euT.JC(url, 1);
}
else if (index > 0) {
path = euT.Sy(url, 0, index);
file = euT.JC(url, index + 1);
}
}
catch (System.Exception) {
return false;
}
// An empty decoded user or password leaves the existing value in place.
xK(ipv6);
vT(secure);
if (!euT.JD(UrlDecode(urlUser))) this.Sd(UrlDecode(urlUser));
if (!euT.JD(UrlDecode(urlPassword))) this.Sc(UrlDecode(urlPassword));
// base.SU is called directly so the host does not re-enter this class's SU override and ParseUrl.
base.SU((string)(UrlDecode(host)));
HC(port);
// Sa throws while an action is running and, when Wv() is true, changes directory at once through
// action 16.
this.Sa(UrlDecode(path));
SE(UrlDecode(file));
// Only ";type=i" changes the type, to binary; "a" leaves vdv as it was.
if (type.Equals("i")) Sb((int)(2));
return true;
}
public override void SU(string value) {
base.SU((string)(value));
ParseUrl(value);
}
public void k(bool value) 
{
useClearCommandChannel = value;
// Turning the clear command channel on also sets GracefullyShutDownSSL through the string setting
// path; turning it off leaves that setting as it is.
if (value) {
this.WB("GracefullyShutDownSSL=true");
}
}
public bool e() {
return useClearCommandChannel;
}
public void q(bool value) {
useClearDataChannel = value;
}
public bool V() {
return useClearDataChannel;
}
public void P(bool value) {
useAuthSsl = value;
}
public bool q() {
return useAuthSsl;
}
public bool w() {
return disconnectDataWhenSslComplete;
}
public void n(bool value) {
disconnectDataWhenSslComplete = value;
}
public bool i() {
return reuseSslSessionInData;
}
public void d(bool value) {
reuseSslSessionInData = value;
}
public bool X() {
return reuseCommandSslSessionInData;
}
public void c(bool value) {
reuseCommandSslSessionInData = value;
}
public void i(string value) {
this.Sa((string)(value));
}
public string A() {
return kj();
}
public void b(int value) {
this.Sb((int)(value));
}
public long g() {
return this.kL();
}
public string u() {
return kp();
}
public bool t() {
return this.kN();
}
/// <summary>
/// Action 24 reinitializes all state, but PerformAction refuses it with a busy error while Wv() is
/// true.
/// </summary>
public override void TC() {
PerformAction((int)24);
}
/// <summary>
/// Action 1 aborts the running action; it is one of the two actions accepted while another is
/// running.
/// </summary>
public void c() {
PerformAction((int)1);
}
public void R() {
PerformAction((int)12);
}
public void z(string value) {
SE((string)(value));
PerformAction((int)6);
}
public void kO() {
PerformAction((int)4);
}
/// <summary>
/// Tp runs action 0, the other action accepted while busy, which calls base.Tp() and
/// dataChannel.q(false,false) without sending ABOR.
/// </summary>
public override void TB() {
Tp();
}
public void kk() {
PerformAction((int)8);
}
public void kB() {
PerformAction((int)9);
}
public void ke() {
PerformAction((int)3);
}
public void kV() {
PerformAction((int)2);
}
public void SV(string value) {
SE((string)(value));
PerformAction((int)10);
}
public void SS(string value) {
SE((string)(value));
PerformAction((int)11);
}
/// <summary>
/// The current remote file is the rename source and value the target, sent as RNFR and then RNTO.
/// </summary>
public void SX(string value) {
renameTarget = (string)(value);
PerformAction((int)7);
}
public void kf() {
PerformAction((int)13);
}
public void kq() {
PerformAction((int)5);
}
/// <summary>
/// A non-null stream empties base.I, so a stream and a local file path are not both kept; Sj does
/// the reverse for vni.
/// </summary>
public void SL(eax value) {
k(value);
if (value != null) {
base.I = "";
}
}
public void Sk(eax value) {
V(value);
if (value != null) {
base.I = "";
}
}
/// <summary>
/// With an empty command, action 17 sends nothing and only reads a reply.
/// </summary>
public void Sq(string value) {
customCommand = (object)value != null ? (string)(value) : "";
PerformAction((int)17);
}
/// <summary>
/// Unlike action 2, this path only runs OpenControlConnection, so login happens here only on the
/// AUTH TLS path; it does nothing while Wv() is true.
/// </summary>
public override void WC() {
if (!Wv()) {
QT((int)(2), "Connecting to FTP server at " + this.vy() + ":" + ((int)(this.vp())).ToString() + ".");
SO(true);
OpenControlConnection();
}
}
/// <summary>
/// Each branch returns the current value as text when setting.h() is true, and otherwise stores the
/// new value and returns ""; names no branch matches go to base.WB. Some branches accept two names
/// for one setting, such as BlockConnectOnPASV and ConnectDIFirst.
/// </summary>
protected internal override string WB(euk setting) {
if (setting.P("BlockConnectOnPASV") || setting.P("ConnectDIFirst")) {
if (setting.h()) {
return IsBlockConnectOnPasv().ToString() ?? "";
}
SetBlockConnectOnPasv((bool)(setting.J()));
}
else if (setting.P("MultilineBanner")) {
if (setting.h()) {
return multilineBanner.ToString() ?? "";
}
multilineBanner = setting.J();
}
else if (setting.P("FTPProxyType")) {
if (setting.h()) {
return proxyType.ToString() ?? "";
}
proxyType = setting.P();
}
else if (setting.P("FTPProxyUser")) {
if (setting.h()) {
return this.proxyUser;
}
this.proxyUser = (string)(setting.g());
}
else if (setting.P("FTPProxyPassword")) {
if (setting.h()) {
return proxyPassword;
}
proxyPassword = (string)(setting.g());
}
else if (setting.P("PortRange")) {
if (setting.h()) {
return dataChannel.SH() ?? "";
}
dataChannel.k((string)(setting.g()));
}
else if (setting.P("PortRangeLastPort")) {
if (setting.h()) {
return dataChannel.SG().ToString() ?? "";
}
((Mrz)dataChannel).q((int)(setting.P()));
}
else if (setting.P("UseRemoteHostAddressForPassive")) {
if (setting.h()) {
return useRemoteHostForPassive.ToString() ?? "";
}
useRemoteHostForPassive = setting.J();
}
else if (setting.P("ActiveModePORTAddress")) {
if (setting.h()) {
return activeModePortAddress ?? "";
}
activeModePortAddress = (string)(setting.R());
}
else if (setting.P("MaxDirEntries")) {
if (setting.h()) {
return (maxDirEntries).ToString() ?? "";
}
maxDirEntries = setting.P();
}
else if (setting.P("UseClearChannel") || setting.P("UseClearCommandChannel")) {
if (setting.h()) {
return this.e().ToString() ?? "";
}
k(setting.J());
}
else if (setting.P("UseClearDataChannel")) {
if (setting.h()) {
return V().ToString() ?? "";
}
q(setting.J());
}
else if (setting.P("IgnorableErrors")) {
if (setting.h()) {
return euT.JH(ignorableErrors, ",");
}
ignorableErrors = euT.Cm((string)(setting.R()), ",");
}
else if (setting.P("IgnoreDISSLHandshakeErrors")) {
if (setting.h()) {
return (false).ToString() ?? "";
}
}
else if (setting.P("StopSSLBeforeDisconnecting")) {
if (setting.h()) {
return stopSslBeforeDisconnecting.ToString() ?? "";
}
stopSslBeforeDisconnecting = setting.J();
}
else if (setting.P("")) {
if (setting.h()) {
return this.q().ToString() ?? "";
}
this.P((bool)(setting.J()));
}
else if (setting.P("DisconnectDIWhenSSLComplete")) {
if (setting.h()) {
return this.w().ToString() ?? "";
}
this.n((bool)(setting.J()));
}
else if (setting.P("ReuseSSLSessionInDI")) {
if (setting.h()) {
return this.i().ToString() ?? "";
}
this.d((bool)(setting.J()));
}
else if (setting.P("ReusePISSLSessionInDI")) {
if (setting.h()) {
return this.X().ToString() ?? "";
}
this.c((bool)(setting.J()));
}
else if (setting.P("UseProtWhenImplicit")) {
if (setting.h()) {
return useProtWhenImplicit.ToString() ?? "";
}
useProtWhenImplicit = setting.J();
}
else if (setting.P("UseEPSV")) {
if (setting.h()) {
return useEpsv.ToString() ?? "";
}
useEpsv = setting.J();
}
else if (setting.P("UseEPRT")) {
if (setting.h()) {
return useEprt.ToString() ?? "";
}
useEprt = setting.J();
}
else if (setting.P("SingleLineCommandResponse")) {
if (setting.h()) {
return singleLineCommandResponse.ToString() ?? "";
}
singleLineCommandResponse = setting.J();
}
else if (setting.P("DirEntryFormat")) {
if (setting.h()) {
return dirEntryFormat != null ? dirEntryFormat.R() : "";
}
// Each set builds a new MBT from the text; A() consults it only when the DirEntryPattern regex is
// absent or does not match.
dirEntryFormat = new MBT((string)(setting.R()));
}
else if (setting.P("DirEntryPattern")) {
if (setting.h()) {
return this.kM();
}
this.SW((string)(setting.R()));
}
else if (setting.P("IgnoreEntries")) {
if (setting.h()) {
return euT.JH(ignoredEntries, ",");
}
// Stored as prefixes; A() drops any line that starts with one of them, ignoring case.
ignoredEntries = euT.h(setting.R(), ",", true, false);
}
else if (setting.P("CheckTotalEntry")) {
if (setting.h()) return checkTotalEntry ? "True" : "False";
checkTotalEntry = setting.J();
}
else if (setting.P("SynchronizeDIEvents")) {
if (setting.h()) {
return synchronizeDataEvents.ToString() ?? "";
}
synchronizeDataEvents = setting.J();
}
else if (setting.P("CalculatePercentDone")) {
if (setting.h()) {
return kw().ToString() ?? "";
}
this.SH((bool)(setting.J()));
}
else if (setting.P("PreserveFileTime")) {
if (setting.h()) {
return ki().ToString() ?? "";
}
this.Sr((bool)(setting.J()));
}
else if (setting.P("FileTimeFormat")) {
if (setting.h()) {
return fileTimeFormat;
}
fileTimeFormat = (string)(setting.R());
}
else if (setting.P("UseModeZ")) {
if (setting.h()) {
return kZ().ToString() ?? "";
}
this.Sz((bool)(setting.J()));
}
else if (setting.P("ModeZCompressionLevel")) {
if (setting.h()) {
return this.Bk().ToString() ?? "";
}
this.XV((int)(setting.P()));
}
else if (setting.P("DILinger")) {
if (setting.h()) {
return dataChannel.vf().ToString() ?? "";
}
dataChannel.Ha((bool)(setting.J()));
}
else if (setting.P("DILingerTime")) {
if (setting.h()) {
return dataChannel.vI().ToString() ?? "";
}
dataChannel.Hf((int)(setting.P()));
}
else if (setting.P("DIMaxLineLength")) {
if (setting.h()) {
return dataChannel.vG().ToString() ?? "";
}
dataChannel.Hv((int)(setting.P()));
}
else if (setting.P("RealTimeUpload")) {
if (setting.h()) {
return dataChannel.m().ToString() ?? "";
}
dataChannel.P((bool)(setting.J()));
}
else if (setting.P("RealTimeUploadAgeLimit")) {
if (setting.h()) {
return dataChannel.V().ToString() ?? "";
}
dataChannel.n((long)(setting.P()));
}
else if (setting.P("MaxTransferRate")) {
if (setting.h()) {
return dataChannel.HM().ToString() ?? "";
}
dataChannel.GU((string)(setting.k()));
}
else if (setting.P("AppendToLocalFile")) {
if (setting.h()) return this.appendToLocalFile ? "True" : "False";
this.appendToLocalFile = setting.J();
}
else if (setting.P("UseMLSD")) {
if (setting.h()) return useMlsd ? "True" : "False";
useMlsd = setting.J();
}
else if (setting.P("UseMLST")) {
if (setting.h()) return useMlst ? "True" : "False";
useMlst = setting.J();
}
else if (setting.P("ActiveModeIP")) {
if (setting.h()) {
return activeModeIp ?? "";
}
activeModeIp = (string)(setting.R());
}
else if (setting.P("DILocalPort")) {
if (setting.h()) {
return dataLocalPort.ToString() ?? "";
}
dataLocalPort = setting.P();
}
else if (setting.P("VirtualHostName")) {
if (setting.h()) {
return virtualHostName;
}
virtualHostName = (string)(setting.R());
}
else if (setting.P("AutoSelectDataIP")) {
if (setting.h()) return autoSelectDataIp ? "True" : "False";
autoSelectDataIp = setting.J();
}
else if (setting.P("RawDirListData") && setting.h()) {
return euT.JV((byte[])(vfb));
}
else if (setting.P("ApplyFileMaskLocally")) {
if (setting.h()) return applyFileMaskLocally ? "True" : "False";
applyFileMaskLocally = setting.J();
}
else if (setting.P("FTPKeepAlive")) {
if (setting.h()) return keepAlive ? "True" : "False";
keepAlive = setting.J();
}
else if (setting.P("FTPKeepAliveTime")) {
if (setting.h()) return keepAliveSeconds.ToString() ?? "";
keepAliveSeconds = setting.P();
}
else {
return base.WB(setting);
}
return "";
}
/// <summary>
/// A non-empty value empties vni, the upload stream, so the local file path takes its place.
/// </summary>
public override void Sj(string value) {
base.Sj((string)(value));
if (base.I.Length != 0) {
vni = null;
}
}
public bool kw() {
return calculatePercentDone;
}
public void SH(bool value) {
calculatePercentDone = value;
}
public bool ki() {
return preserveFileTime;
}
public void Sr(bool value) {
preserveFileTime = value;
}
bool IsBlockConnectOnPasv() {
return blockConnectOnPasv;
}
void SetBlockConnectOnPasv(bool value) {
blockConnectOnPasv = value;
}
/// <summary>
/// Wp, SM and SN forward the value to both dataChannel and the base while holding xtx.
/// </summary>
public override void Wp(int value) {
lock (xtx) {
if (dataChannel != null) {
dataChannel.Wp((int)(value));
}
base.Wp((int)(value));
}
}
public override void SM(int value) {
lock (xtx) {
base.SM(value);
dataChannel.SM(value);
}
}
public override void SN(int value) {
lock (xtx) {
base.SN(value);
dataChannel.SN(value);
}
}
void ResetSettings() {
// base.I is the local file path that PerformAction opens; it is cleared together with the
// credentials and remote names.
remoteFile = remotePath = base.I = account = password = user = "";
calculatePercentDone = true;
preserveFileTime = false;
useClearCommandChannel = false;
useClearDataChannel = false;
stopSslBeforeDisconnecting = false;
disconnectDataWhenSslComplete = false;
reuseSslSessionInData = true;
reuseCommandSslSessionInData = true;
customCommand = "";
startByteText = "0";
ignoredEntries = new string[0];
ignorableErrors = new string[0];
multilineBanner = false;
proxyUser = "";
proxyPassword = "";
proxyType = 0;
renameTarget = "";
responseRead = false;
appendToLocalFile = false;
activeModePortAddress = "";
maxDirEntries = -1;
fileTimeFormat = "M/d/yyyy hh:mm:ss tt";
activeModeIp = "";
dirEntryFormat = null;
dirEntryRegex = null;
dirEntryPattern = "";
patternSizeGroup = -1;
patternTimeGroup = -1;
patternNameGroup = -1;
patternDirGroup = -1;
patternDirValue = "";
// The listing regexes are rebuilt with the same patterns as their field initializers.
unixListRegex = new euc("([dl\\-])(?:(?:[r\\-][w\\-][xst\\-]){3})\\s+\\d*\\s+(?:\\S+\\s+){0,2}\\S+\\s+(\\d+)\\s+((?:(?:[ \\d]\\d\\s+[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff])|(?:[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]\\s+[ \\d]\\d)|(?:\\d?\\d\\w\\s+[ \\d]\\d\\w))\\s+(?:(?:\\d\\d\\d\\d\\w?)|(?:\\d{1,2}:\\d\\d(?:\\s+(?:AM|PM))?)))\\s+(.*)", 5);
dosListRegex = new euc("(\\d\\d-\\d\\d-\\d\\d(?:\\d\\d)?\\s+\\d\\d:\\d\\d(?:AM|PM)?)\\s+(<DIR>|\\d+)\\s+(.*)", 5);
ibmListRegex = new euc("[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)\\s+[A]\\s+[^\\s]+\\s+\\d+\\s+(\\d+)\\s+([A-Z][a-z][a-z]\\s?\\d\\d\\s+\\d\\d:\\d\\d)\\s+(.*)", 5);
synchronizeDataEvents = true;
dirEntries = new eaa();
useModeZ = false;
modeZLevel = 7;
useMlsd = false;
useMlst = false;
checkTotalEntry = true;
multilineText = "";
virtualHostName = "";
dataLocalPort = 0;
applyFileMaskLocally = false;
keepAlive = false;
keepAliveSeconds = 30;
lastCommandTime = (long)(0);
}
public void SP(bool value) {
overwrite = (bool)(value);
}
public bool kg() {
return overwrite;
}
public string kM() {
return dirEntryPattern;
}
/// <summary>
/// The text is "name,size,time,dir[=value]|regex": the four group numbers come before the first "|"
/// and the regex after it. Example: "3,1,2,4=&lt;DIR&gt;|..." makes group 3 the name, 1 the size
/// and 2 the time, and marks a directory when group 4 equals "&lt;DIR&gt;"; -1 turns a field off,
/// and null or empty disables the pattern.
/// </summary>
public void SW(string pattern) {
if ((object)pattern == null || pattern.Length == 0) {
dirEntryRegex = null;
}
else {
int separator = pattern.IndexOf("|", System.StringComparison.Ordinal);
string[] groups = euT.z(euT.Sy(pattern, 0, separator), ",", true);
patternNameGroup = int.Parse(groups[0]);
patternSizeGroup = int.Parse(groups[1]);
patternTimeGroup = int.Parse(groups[2]);
string[] dirSpec = euT.z(groups[3], "=", true);
patternDirGroup = int.Parse(dirSpec[0]);
patternDirValue = "";
if (dirSpec.Length > 1) {
patternDirValue = (string)(dirSpec[1]);
}
dirEntryRegex = new euc(euT.JC(pattern, separator + 1), 5);
}
dirEntryPattern = pattern;
}
/// <summary>
/// Reports whether listing action 8 yields at least one entry for the current remote file name,
/// connecting first if needed. MaxDirEntries is lifted to -1 for the call and restored afterwards,
/// the entries are cleared, and any exception makes the result false.
/// </summary>
public bool kN() {
if (!Wv()) {
this.kV();
}
int savedMaxEntries = this.maxDirEntries;
maxDirEntries = -1;
try {
try {
this.TQ();
this.kk();
return dirEntries.Count > 0;
}
catch (System.Exception) {
}
}
finally {
this.Sp(null);
dirEntries.Clear();
maxDirEntries = savedMaxEntries;
}
return false;
}
void SendCommand(string command) {
SendCommand(command, (string)(null), false, true);
}
void SendCommand(string command, string argument) {
SendCommand(command, argument, false, true);
}
void SendCommand(string command, string argument, bool acceptPreliminary) {
SendCommand(command, argument, acceptPreliminary, true);
}
/// <summary>
/// With readReply false the caller must read the reply itself, as SendLogin and the ABOR path do.
/// </summary>
void SendCommand(string command, string argument, bool acceptPreliminary, bool readReply) {
string line = command;
if ((object)argument != null && argument.Length > 0) {
line = line + " " + argument;
}
string logged = line;
// When Or() is true the PASS argument is masked in the trail only; the real text is still sent.
if (Or() && command.Equals("PASS")) {
logged = command + " ******";
}
QT((int)(0), logged);
// Cleared before sending, so a reply left unread is noticed by PerformAction at its end.
responseRead = false;
lastCommandTime = eaJ.n();
P(line + "\r\n");
if (readReply) {
this.ReadReply((bool)(acceptPreliminary));
}
}
protected internal override string BH(byte[] buffer, int offset, int length) {
return xts.X((byte[])(buffer), (int)(offset), (int)(length));
}
void ReadReply(bool acceptPreliminary) {
this.ReadReply((bool)(acceptPreliminary), true);
}
/// <summary>
/// Reads lines until a complete reply is found, skipping empty ones. A line with "-" after its code
/// opens a multiline reply; later lines that do not start with the same code and a space go to
/// multilineText, and the closing line is judged by w(). When w() returns false, as for a 1xx line
/// without acceptPreliminary, reading goes on with the next reply.
/// </summary>
void ReadReply(bool acceptPreliminary, bool throwOnError) {
char[] code = new char[5];
bool done = false;
euS error = null;
while (!done) {
do {
this.Sy();
QT((int)(1), this.f);
} while (this.f.Length == 0);
// code[0] of zero means no multiline reply is open.
if (code[0] == 0) {
if (this.f.Length > 3 && this.f[3] == '-') {
code[0] = this.f[0];
code[1] = this.f[1];
code[2] = this.f[2];
code[3] = ' ';
code[4] = '\0';
multilineText = "";
continue;
}
}
else {
if (this.f.Length < 3 || !(code[0] == this.f[0] && code[1] == this.f[1] && code[2] == this.f[2]) || (this.f.Length > 3 && this.f[3] != 0 && !(code[3] == this.f[3]))) {
multilineText = multilineText + this.f + "\r\n";
continue;
}
// The closing line was found, so the saved code is cleared and the next reply starts fresh.
code[0] = '\x0';
}
try {
done = this.w((bool)(acceptPreliminary), (bool)(throwOnError));
}
catch(euS ex) {
// An error from w() ends the loop; responseRead is still set before the error is rethrown.
error = ex;
done = true;
}
}
responseRead = true;
if (throwOnError && error != null) {
throw error;
}
}
/// <summary>
/// Classifies the reply by its first digit. 2xx and 3xx complete it, and 1xx completes it only with
/// acceptPreliminary. 4xx and 5xx drain the data channel and raise error 141 unless the code is in
/// IgnorableErrors or throwOnError is false, and any other first character raises 141 under the
/// same flag. The return value tells whether the reply is complete.
/// </summary>
public bool w(bool acceptPreliminary, bool throwOnError) {
switch (this.f[0]) {
case '1':
// Every 1xx reply reaches dataChannel.X(), even when reading continues afterwards.
dataChannel.X();
if (acceptPreliminary) {
return true;
}
break;
case '2':
case '3':
return true;
case '4':
case '5':
// The data channel is pumped through TQ while vD() holds, before q(false,false) and, when its Wv()
// is false, q(0) are applied.
while (dataChannel.vD()) {
dataChannel.TQ();
}
dataChannel.q((bool)(false), (bool)(false));
if (!dataChannel.Wv())
dataChannel.q((int)(0));
string code = euT.Sy(this.f, 0, 3);
object[] ignorable = ignorableErrors;
if (euT.CP(ignorable, (object)code)) {
throwOnError = false;
}
if (throwOnError) {
throw new euS((int)(141), "FTP protocol error: " + this.f);
}
return true;
default:
if (throwOnError) {
throw new euS((int)(141), "Unexpected server response: " + this.f);
}
return true;
}
return false;
}
public void Sd(string value) {
user = (object)value != null ? (string)(value) : "";
}
public string ku() {
return user;
}
public void Sc(string value) {
password = (object)value != null ? (string)(value) : "";
}
public string ky() {
return password;
}
public void SO(string value) {
account = (object)value != null ? (string)(value) : "";
}
public string kD() {
return account;
}
public void Sa(string value) {
if (currentAction != 0) {
throw new euS((int)(143), "Busy performing current action.");
}
if ((object)value == null) {
value = "";
}
remotePath = (string)(value);
if (Wv()) {
PerformAction((int)16);
}
}
/// <summary>
/// When Wv() is true, sends PWD and returns the text between the first two double quotes of the
/// reply; for example, 257 "/pub" gives /pub. With no quote, both indexes reach the end and the
/// result is empty. Otherwise the stored path is returned.
/// </summary>
public string kj() {
if (Wv()) {
remotePath = "";
SendCommand("PWD");
int start = 0;
while (start < this.f.Length) {
if (this.f[start++] == '"') {
break;
}
}
int end = start;
for (; end < this.f.Length; end++) {
if (this.f[end] == '"') {
break;
}
}
remotePath = euT.Sy(this.f, start, end);
}
return remotePath;
}
public void SE(string value) {
remoteFile = (object)value != null ? (string)(value) : "";
}
public string kt() {
return remoteFile;
}
/// <summary>
/// Expects 14 digits in year, month, day, hour, minute, second order, optionally followed by "."
/// and a fraction. The fraction is padded or cut to three digits of milliseconds, so ".5" gives 500
/// and ".12345" gives 123, and a failed fraction parse leaves 0. The unspecified-kind time is
/// treated as UTC by ToLocalTime before FileTimeFormat is applied.
/// </summary>
string FormatFileTime(string value) {
int milliseconds = 0;
int dot = value.IndexOf('.');
System.DateTime time;
if (dot > 0) {
string fraction = euT.JC(value, dot + 1);
try {
milliseconds = (int)euT.Jw(fraction.PadRight(3, '0').Substring(0, 3));
}
catch(System.Exception) {
}
value = euT.Sy(value, 0, dot);
}
time = new System.DateTime(int.Parse(value.Substring(0, 4)), int.Parse(value.Substring(4, 2)), int.Parse(value.Substring(6, 2)), int.Parse(value.Substring(8, 2)), int.Parse(value.Substring(10, 2)), int.Parse(value.Substring(12)), (int)milliseconds);
return MHL.Y(time.ToLocalTime(), (string)(fileTimeFormat));
}
public string kp() {
try {
return this.kc();
}
catch(System.Exception) {
return "";
}
}
/// <summary>
/// Runs MDTM through action 19 and takes the reply text after its first four characters; an empty
/// FileTimeFormat returns that text unformatted.
/// </summary>
public string kc() {
PerformAction((int)19);
string value = euT.JC(this.f, 4);
if ((object)fileTimeFormat != null && fileTimeFormat.Length > 0) {
return this.FormatFileTime((string)(value));
}
else
return value;
}
public long kL() {
try {
return this.kH();
}
catch(System.Exception) {
return 0;
}
}
/// <summary>
/// Runs SIZE through action 18 and parses the text after the first four characters, so a
/// non-numeric reply throws, which kL turns into 0.
/// </summary>
public long kH() {
PerformAction((int)18);
return long.Parse(euT.JC(this.f, 4));
}
public void Sf(bool value) {
passive = (bool)(value);
}
public bool kS() {
return passive;
}
public void Sb(int value) {
if (Wv()) {
if (value == 1) {
PerformAction((int)14);
}
else if (value == 2) {
PerformAction((int)15);
}
}
vdv = (int)(value);
}
public int kR() {
return vdv;
}
/// <summary>
/// Sends MODE right away only when Wv() is true; either way the flag decides whether action 2 sends
/// MODE Z.
/// </summary>
public void Sz(bool value) {
if (Wv()) {
PerformAction((int)(value ? 20 : 21));
}
useModeZ = (bool)(value);
}
public bool kZ() {
return useModeZ;
}
public void XV(int value) {
modeZLevel = (int)(value);
if (Wv()) {
PerformAction((int)22);
}
}
public int Bk() {
return modeZLevel;
}
public string Be() {
return startByteText;
}
/// <summary>
/// Null or empty becomes "0", so no REST is sent.
/// </summary>
public void XS(string value) {
startByteText = !((object)value != null && value.Length != 0) ? "0" : (string)(value);
}
/// <summary>
/// Runs only when s() is non-empty. The data port is taken from the fourth "|" field of an EPRT
/// argument or from the last two comma fields of a PORT argument. dataChannel then gets a name
/// built from s() with "_port_" and eaJ.n() inserted before the last extension; for example,
/// "data.log" and port 1025 give "data_1025_&lt;n&gt;.log". Unparseable arguments leave dataChannel
/// untouched.
/// </summary>
void ConfigureDataLogFile(int port, string address, bool extended) {
if (s().Length > 0) {
int dot;
if (!euT.JD(address)) {
if (extended) {
string[] parts = euT.h(address, "|", true, true);
if (parts.Length < 4) return;
try {
port = int.Parse(parts[3]);
}
catch(System.FormatException) {
return;
}
}
else {
string[] octets = euT.z(address, ",", true);
if (octets.Length < 6) return ;
try {
for (int i = 0; i < 2; i++) {
port *= 256;
port += int.Parse(octets[4 + i]);
}
}
catch(System.FormatException) {
return ;
}
}
}
dot = s().LastIndexOf(".", System.StringComparison.Ordinal);
if (dot > 0) {
((MQM)dataChannel).k(euT.Sy(s(), 0, dot) + "_" + port.ToString() + "_" + eaJ.n().ToString() + euT.JC(s(), dot));
}
else {
((MQM)dataChannel).k(s() + "_" + port.ToString() + "_" + eaJ.n().ToString());
}
}
}
/// <summary>
/// Called by transfer and listing actions after dataChannel.q has been given the transfer kind and
/// before the command that uses the connection. It waits through TQ until dataChannel.vQ() is true,
/// then copies the SSL-related settings, including SSLSecurityFlags and SSLAlgorithmList, unless
/// xy() is 3 or the data channel is clear. Next it requests a passive address or announces an
/// active one. Any failure applies dataChannel.q(0) and is rethrown as euS.
/// </summary>
void OpenDataConnection() {
dataChannel.HD("");
dataChannel.q((bool)(false), (bool)(false));
while (!dataChannel.vQ()) {
this.TQ();
dataChannel.WC((int)(20));
}
dataChannel.Ty();
if (this.xy() == 3 || useClearDataChannel) {
dataChannel.vC((int)(3));
}
else {
dataChannel.vC((int)(2));
dataChannel.vf((bool)(this.xH()));
dataChannel.vG((int)(this.xv()));
dataChannel.vL((string)(this.xf()));
dataChannel.HU((bool)(this.xK()));
dataChannel.vH((object)(this.xa()));
dataChannel.vK((string)(this.xr()));
dataChannel.vr((string)(this.xx()));
dataChannel.vQ((Moy)(this));
dataChannel.WB("SSLSecurityFlags=" + this.WB("SSLSecurityFlags"));
dataChannel.WB("SSLAlgorithmList=" + this.WB("SSLAlgorithmList"));
dataChannel.xD(this.SK());
dataChannel.xW(this.SL());
dataChannel.xr(this.OW());
dataChannel.xa(this.OS());
dataChannel.xf(this.OO());
dataChannel.xN(this.Sv());
dataChannel.vU(this.Oa());
dataChannel.vj(this.Of());
}
dataChannel.vW((bool)true);
dataChannel.xp(this.Sa());
bool extendedPassive = useEpsv;
bool extendedActive = useEprt;
// When Ov() is true, both passive and active modes use EPSV and EPRT, whatever UseEPSV and UseEPRT
// say.
if (Ov()) {
extendedPassive = extendedActive = (bool)(true);
dataChannel.xK((bool)true);
}
if (!euT.JD(base.Y)) {
dataChannel.Or(SE());
}
dataChannel.o(useModeZ, modeZLevel);
dataChannel.Oa((int)(dataLocalPort));
dataChannel.Wp((int)(((MQM)(this)).b()));
try {
if (passive) {
if (extendedPassive) {
SendCommand("EPSV");
}
else {
SendCommand("PASV");
}
// Only a reply starting with 22 is parsed; any other reply raises an error event and no data
// connection is made.
if (this.f[0] == '2' && this.f[1] == '2') {
int start, end;
string addressText;
int port;
string host;
// voc is copied into the data channel when set; a failed clone is ignored.
if (voc == null) {
dataChannel.HE((MBr)null);
}
else {
try {
dataChannel.HE((MBr)voc.Clone());
}
catch(System.Exception) {
}
}
start = this.f.IndexOf("(", System.StringComparison.Ordinal) + 1;
end = this.f.IndexOf(")", start, System.StringComparison.Ordinal);
// For PASV, a reply without "(" is read from after the code, and the bounds are trimmed to the
// first and last digits.
if (!extendedPassive) {
if (start == 0) {
start = 4;
}
if (end == -1) {
end = this.f.Length;
}
while (start < this.f.Length && !char.IsDigit(this.f[start])) {
start++;
}
while (end > start && !char.IsDigit(this.f[end - 1])) {
end--;
}
}
addressText = euT.Sy(this.f, start, end);
port = 0;
host = "";
if (extendedPassive) {
// The port comes from the fourth "|" field; a non-empty second field makes the third field the
// host, and otherwise the control host vy() is used.
string[] parts = euT.h(addressText, "|", true, true);
if (parts.Length < 4) {
string message = "FTP protocol error: invalid server response to EPSV command.";
throw new euS(141, message);
}
if (parts[1].Length > 0) {
host = parts[2];
}
else {
host = this.vy();
}
try {
port = int.Parse(parts[3]);
}
catch(System.FormatException ex) {
string message = "FTP protocol error: cannot parse port (" + euS.R(ex) + ").";
throw new euS(141, message);
}
}
else {
string[] octets = euT.z(addressText, ",", true);
if (octets.Length < 6) {
string message = "FTP protocol error: invalid server response to PASV command.";
throw new euS(141, message);
}
try {
// The last two numbers form the port with the high byte first: for ...,4,1 the loop gives 0*256+4
// = 4, then 4*256+1 = 1025.
for (int i = 0; i < 2; i++) {
port *= 256;
port += int.Parse(octets[4 + i]);
}
}
catch(System.FormatException ex) {
string message = "FTP protocol error: cannot parse port (" + euS.R(ex) + ").";
throw new euS(141, message);
}
// With AutoSelectDataIP, the announced address is used only when ChooseDataHost finds it public.
// Without it, UseRemoteHostAddressForPassive picks between the control host and the announced
// address.
if (autoSelectDataIp) {
host = ChooseDataHost(vy(), euT.m(".", octets, 0, 4));
}
else {
if (useRemoteHostForPassive) {
host = this.vy();
}
else {
host = euT.m(".", octets, 0, 4);
}
}
}
if (dataChannel.xB() && this.X()) {
if (host.Equals(this.vB()) && !this.vy().Equals(this.vB()))
dataChannel.HD((string)(this.vy()));
}
dataChannel.SU((string)(host));
dataChannel.HC(((int)(port)));
ConfigureDataLogFile((int)(port), (string)(null), (bool)(false));
// If the first connect attempt fails, an error event is raised and the attempt is repeated once
// after Or(""); a second failure propagates.
try {
dataChannel.g();
}
catch(euS ex) {
FireError(ex.b(), "Could not open a connection bound to a specific interface, trying INADDR_ANY.");
dataChannel.Or("");
dataChannel.g();
}
// With BlockConnectOnPASV, the method returns only after dataChannel.Wv() becomes true, pumping TQ
// meanwhile.
if (blockConnectOnPasv) {
while (!dataChannel.Wv()) {
this.TQ();
}
}
}
else {
this.FireError((int)141, "Unexpected server reply.");
}
}
else {
dataChannel.SB((bool)true);
// ActiveModePORTAddress, when set, is sent exactly as given. Otherwise the argument is built from
// the data channel's local port and either ActiveModeIP or the data channel's own address.
string portArgument = activeModePortAddress;
if ((object)portArgument == null || portArgument.Length == 0) {
int localPort = dataChannel.SQ();
string localAddress = euT.JD(activeModeIp) ? dataChannel.SE() : activeModeIp;
if (extendedActive) {
int protocol = 1;
if (Ov()) {
protocol = (int)(2);
// For EPRT protocol 2, any zone suffix after "%" is cut from the address.
int zone = localAddress.IndexOf("%", System.StringComparison.Ordinal);
if (zone > -1) {
localAddress = euT.Sy(localAddress, 0, zone);
}
}
portArgument = "|" + protocol.ToString() + "|" + localAddress + "|" + localPort.ToString() + "|";
}
else {
string[] octets = euT.z(localAddress, ".", true);
// PORT needs the address as comma-separated numbers and the port split in two: local port 1025
// becomes ",4,1", since 1025/256 = 4 and 1025%256 = 1.
portArgument = euT.CX(",", octets) + "," + (localPort / 256).ToString() + "," + (localPort % 256).ToString();
}
}
ConfigureDataLogFile((int)(0), (string)(portArgument), (bool)(extendedActive));
if (extendedActive) {
this.SendCommand("EPRT", portArgument);
}
else {
this.SendCommand("PORT", portArgument);
}
}
}
catch(System.Exception ex) {
dataChannel.q((int)(0));
throw new euS(ex);
}
}
/// <summary>
/// Before waiting, sends NOOP when FTPKeepAlive is on, a command has been sent, Wv() is true and
/// the time elapsed since lastCommandTime reaches keepAliveSeconds * 1000. In the finally block,
/// the thread held in Q calls eventSync.b() whenever eventSync.J() is false; this pairs with the
/// waits in WaitForEventSync on other threads.
/// </summary>
internal override void WC(int timeout) {
try {
if (this.keepAlive && lastCommandTime > 0 && this.Wv()) {
if (!(eaJ.n() - lastCommandTime < keepAliveSeconds * 1000)) {
this.SendCommand("NOOP");
}
}
base.WC(timeout);
}
finally {
if (euI.e() == ((MQM)this).Q && !eventSync.J()) {
eventSync.b();
}
}
}
/// <summary>
/// Polls under xtx in steps of 20 until eventSync.J() is true, with euI.aj on xtx before and after
/// the wait.
/// </summary>
void WaitForEventSync() {
lock (xtx) {
euI.aj((object)xtx);
while (!eventSync.J()) {
euI.V((object)xtx, (int)20);
}
euI.aj((object)xtx);
}
}
/// <summary>
/// Returns the control host when the PASV address equals it or falls in a private range: first
/// octet 10, first octet 172 with a second octet from 16 to 31, or 192 followed by 168. Otherwise
/// the announced address is used; for example, first octets 172 and 40 count as public. The address
/// is split on dots, so IPv4 text is expected.
/// </summary>
string ChooseDataHost(string controlHost, string passiveHost) {
if (controlHost.Equals(passiveHost)) {
return controlHost;
}
else {
string[] octets = euT.z(passiveHost, ".", true);
int first = euT.Cm(octets[0]);
int second = euT.Cm(octets[1]);
bool isPrivate = first == 10 || (first == 172 && second > 15 && second < 32) || (first == 192 && second == 168);
if (isPrivate) {
return controlHost;
}
else {
return passiveHost;
}
}
}
internal override void WT() {
vpr = (int)3;
}
/// <summary>
/// For xy() 2, or 0 with port 21, the banner is read first, AUTH TLS or AUTH SSL is sent and xW()
/// is called. Unless AUTH SSL was used, HOST, login, PBSZ 0 and PROT P follow at once. For xy() 1,
/// or 0 with another port, xW() runs before the banner is read. HOST is sent at most once across
/// both paths.
/// </summary>
void OpenControlConnection() {
Sp();
bool bannerRead = false;
bool hostSent = false;
bool negotiateTls = false;
switch (xy()) {
case 0:
if (vp() == 21) {
negotiateTls = true;
}
else {
this.xW();
}
break;
case 1:
this.xW();
break;
case 2:
negotiateTls = true;
break;
}
if (negotiateTls) {
ReadReply((bool)false);
bannerRead = true;
SendCommand("AUTH", this.useAuthSsl ? "SSL" : "TLS");
this.xW();
// After AUTH SSL, loggedIn stays false, so login and the PROT steps are left to connect action 2.
if (!this.useAuthSsl) {
if (!euT.JD(virtualHostName)) {
SendCommand("HOST", virtualHostName);
hostSent = true;
}
SendLogin();
// With a clear data channel, no PROT is sent here; action 2 later sends PBSZ 0 and PROT C.
if (!useClearDataChannel) {
SendCommand("PBSZ 0");
SendCommand("PROT P");
}
}
}
if (!bannerRead) {
this.ReadReply((bool)false);
}
if (!hostSent && !euT.JD(virtualHostName)) {
SendCommand("HOST", virtualHostName);
}
}
/// <summary>
/// Sends USER only when a user is set and reads its reply by hand. A reply starting with 220- is
/// still banner text, so USER is sent again with FTPProxyUser or the part of the user before "@"
/// ("name@site" becomes "name"). A multiline reply is read out with ReadReply; any other reply is
/// judged by w(), which throws on 4xx or 5xx. PASS follows when a password is set or the reply is
/// 331, then proxy USER and PASS for FTPProxyType 1, and ACCT when an account is set.
/// </summary>
void SendLogin() {
if (user.Length > 0) {
SendCommand("USER", user, false, false);
bool skipLine;
do {
this.Sy();
Of((bool)(false));
QT((int)(1), this.f);
// Empty lines are skipped, and with MultilineBanner so are lines that do not start with a digit.
skipLine = this.f.Length == 0 || (multilineBanner && !char.IsDigit(this.f[0]));
} while (skipLine);
if (this.f.StartsWith("220-", System.StringComparison.Ordinal)) {
string loginUser = proxyUser;
if (loginUser.Length == 0) {
int at = user.IndexOf("@", System.StringComparison.Ordinal);
if (at > -1) {
loginUser = euT.Sy(user, 0, at);
}
else {
loginUser = user;
}
}
SendCommand("USER", loginUser, false, true);
}
else if (this.f[3] == '-') {
ReadReply((bool)false);
}
else {
responseRead = true;
w((bool)(true), (bool)(true));
}
}
if (password.Length > 0 || this.f.StartsWith("331", System.StringComparison.Ordinal)) {
SendCommand("PASS", password);
}
if (proxyType == 1 && proxyUser.Length > 0) {
SendCommand("USER", proxyUser, false, true);
if (proxyPassword.Length > 0) {
SendCommand("PASS", proxyPassword);
}
}
if (account.Length > 0) {
SendCommand("ACCT", account);
}
loggedIn = true;
}
/// <summary>
/// With true, opens the control connection only when Wv() is false; with false, calls base.Sy and
/// then dataChannel.q(false,false).
/// </summary>
public override void Sy(bool connect) {
if (connect) {
if (!Wv()) {
QT((int)(2), "Connecting to FTP server at " + this.vy() + ":" + ((int)(this.vp())).ToString() + ".");
SO((bool)true);
OpenControlConnection();
}
}
else {
base.Sy((bool)(connect));
dataChannel.q((bool)(false), (bool)(false));
}
}
internal override void Tp() {
PerformAction((int)0);
}
public bool BX() {
return currentAction == 0;
}
/// <summary>
/// Runs one numbered action at a time. Under xtx, a busy state accepts only 1 (abort) and 0;
/// otherwise 0 and 1 return at once, 24 reinitializes, and the rest continue after Ty(). The method
/// then connects through action 2 when needed, parses StartByte and runs the command sequence.
/// Whatever the outcome, it releases streams, reads any pending reply and resets currentAction to 0
/// before passing the error, or null, to Sp and calling gf().
/// </summary>
void PerformAction(int action) {
eax uploadStream = null, downloadStream = null;
eaV localFile = null;
// ownsStream starts from K and becomes true when this method opens a stream itself; only owned
// streams are closed at the end.
bool ownsStream = K;
long startOffset = 0;
euS error = null;
lock (xtx) {
if (currentAction != 0) {
if (action != 1 && action != 0) {
throw new euS((int)(143), "Busy performing current action.");
}
bool waitForIdle = (bool)(action == 1);
bool readAbortReply = (bool)false;
// Abort: the bytes in interrupt go through HO, then ABOR is sent without reading its reply. If
// sending fails, the abort falls back to action 0 but still waits for idle.
if (action == 1) {
try {
byte[] interrupt = new byte[]{(byte)(255), (byte)(244), (byte)(255), (byte)(242)};
this.HI((bool)(true));
this.HO((byte[])(interrupt));
this.SendCommand("ABOR", (string)(null), false, false);
readAbortReply = (bool)(true);
}
catch(euS ex) {
FireError((int)(141), "Failed to send ABOR command: " + euS.R(ex));
action = (int)(0);
}
}
if (action == 0) {
base.Tp();
dataChannel.q((bool)(false), (bool)(false));
}
if (waitForIdle) {
euI.aj((object)xtx);
// Waits for the running action to reset currentAction, polling every 20 on xtx, up to base.j *
// base.M when j is positive and 10000 otherwise; passing the limit raises error 201. The ABOR
// reply is read only after the running action has finished.
MHL deadline = new MHL().i(base.j > 0 ? base.j * base.M : 10000);
while (currentAction != 0) {
if (deadline.z(MHL.l()) < 0) {
throw new euS((int)(201), "Timeout.");
}
euI.V((object)xtx, (int)20);
}
}
if (readAbortReply) {
this.ReadReply((bool)false);
}
return;
}
if (action == 0 || action == 1) {
return;
}
// Refused while Wv() is true, so state is only reinitialized between connections.
if (action == 24) {
if (this.Wv()) {
throw new euS((int)(143), "Busy performing current action.");
}
InitializeState();
return;
}
Ty();
}
// Every action except connect (2) and disconnect (3) first runs action 2 recursively when Wv() is
// false.
if (!Wv() && action != 2 && action != 3) {
PerformAction((int)(2));
}
currentAction = (int)(action);
uploadStream = null;
downloadStream = null;
localFile = null;
// A non-empty base.I becomes the local file; otherwise the streams vnk (download) and vni (upload)
// are used.
if (base.I.Length > 0) {
localFile = new eaV(base.I);
}
ownsStream = K;
startOffset = 0;
try {
// A non-numeric StartByte such as "abc" ends the action with error 202 before anything is sent;
// TN() runs and currentAction is reset first.
if ((object)startByteText != null && startByteText.Length > 0) {
startOffset = long.Parse(startByteText);
}
}
catch(System.FormatException ex) {
string message = "Invalid StartByte: " + euS.R(ex);
TN();
currentAction = 0;
throw new euS((int)(202), message);
}
dataChannel.k((long)(startOffset));
error = null;
try {
lock (xtx) {
switch (action) {
case 2:
case 16:
// Action 2 logs in unless OpenControlConnection already did. It then sends PROT C for a clear data
// channel, or PBSZ 0 and PROT P for the implicit cases when UseProtWhenImplicit is on, then CCC
// with xT() for a clear command channel, then TYPE and MODE Z. After that it falls into the
// directory step shared with action 16.
if (action == 2) {
loggedIn = false;
Sy((bool)true);
if (!loggedIn) {
this.SendLogin();
}
if (useClearDataChannel) {
this.SendCommand("PBSZ 0");
this.SendCommand("PROT C");
}
else if (useProtWhenImplicit && (this.xy() == 1 || (this.xy() == 0 && !(vp() == 21)))) {
this.SendCommand("PBSZ 0");
this.SendCommand("PROT P");
}
if (useClearCommandChannel) {
this.SendCommand("CCC");
this.xT();
}
if (vdv == 1) {
SendCommand("TYPE", "A");
}
else if (vdv == 2) {
SendCommand("TYPE", "I");
}
if (useModeZ) {
SendCommand("MODE", "Z");
SendCommand("OPTS MODE Z LEVEL", modeZLevel.ToString());
}
}
// Action 16 always changes directory, while action 2 does so only for a non-empty RemotePath; ".."
// maps to CDUP. Cached entries are cleared because they belong to the old directory.
if (action == 16 || remotePath.Length != 0) {
if (remotePath.Equals("..")) {
SendCommand("CDUP");
}
else {
SendCommand("CWD", remotePath);
}
dirEntries.Clear();
}
break;
case 3:
if (this.Wv()) {
try {
// A failing QUIT is recorded through Sp; the disconnect in the finally block runs either way,
// after xT() when StopSSLBeforeDisconnecting is on and vpp is 3.
try {
SendCommand("QUIT");
}
catch(euS ex) {
if (ex.b() == 301) {
QT((int)(2), "Forcing disconnection from FTP server.");
}
Sp(ex);
}
}
finally {
if (stopSslBeforeDisconnecting && vpp == 3) {
xT();
}
Sy((bool)(false));
}
}
break;
case 4:
// An existing local file blocks the download when Overwrite is false, unless AppendToLocalFile is
// on. A StartByte above zero and AppendToLocalFile both need an existing file, and either one sets
// the second argument of eaL.
if (!overwrite && localFile != null && localFile.X() && !appendToLocalFile) {
throw new euS((int)(148), "LocalFile already exists and Overwrite is False.");
}
if ((object)remoteFile == null || remoteFile.Length == 0) {
throw new euS((int)(146), "Please specify a remote file for download.");
}
if (localFile != null) {
if (startOffset > 0 && !localFile.X()) {
throw new euS((int)(145), "Local file does not exist and StartByte > 0");
}
if (appendToLocalFile && !localFile.X()) {
throw new euS((int)(145), "Local file does not exist and AppendToLocalFile=True");
}
downloadStream = (eax)(System.IO.Stream)(new eay((System.IO.Stream)((eax)(new eaL(localFile, startOffset > 0 || appendToLocalFile)))));
ownsStream = true;
}
else {
downloadStream = vnk;
}
// vnm[1].b holds the expected download size for percent done; a failed SIZE leaves it at 0.
vnm[1].b = 0;
if (calculatePercentDone) {
try {
SendCommand("SIZE", remoteFile);
vnm[1].b = long.Parse(euT.JC(this.f, 4));
}
catch(euS) {
}
}
dataChannel.q((int)(downloadStream != null ? 3 : 1));
OpenDataConnection();
// The stream is attached once the data connection is set up, and REST is sent before RETR so the
// transfer starts at StartByte.
dataChannel.X(downloadStream);
if (startByteText.Length > 0 && !startByteText.Equals("0")) {
SendCommand("REST", startByteText);
}
SendCommand("RETR", remoteFile);
// Pumps TQ until dataChannel.Y() returns 0; the same wait ends every transfer and listing.
while (dataChannel.Y() != 0) {
this.TQ();
}
break;
case 5:
case 12:
case 13:
// STOU (13) may run without a remote file name, while STOR (5) and APPE (12) need one; all three
// need a local file or the vni stream.
if (action != 13 && ((object)remoteFile == null || remoteFile.Length == 0)) {
throw new euS((int)(146), "Please specify a remote file for upload.");
}
if (localFile == null && vni == null) {
throw new euS((int)(145), "Please specify a local file for upload.");
}
uploadStream = vni;
vnm[1].b = 0;
if (uploadStream == null) {
uploadStream = (eax)(System.IO.Stream)(new ear((System.IO.Stream)((eax)(new eag(localFile)))));
ownsStream = (bool)true;
// Percent done uses vnm[0].b, taken from the local file size or from vni.WK(); if WK() throws
// IOException, the earlier value stays.
if (calculatePercentDone) {
vnm[0].b = (long)localFile.k();
}
}
else if (calculatePercentDone) {
try {
vnm[0].b = (long)vni.WK();
}
catch(System.IO.IOException) {
}
}
// A non-zero StartByte moves the upload stream there with xU, matching the REST offset sent below.
if (startOffset != 0) {
uploadStream.xU((long)(startOffset));
}
dataChannel.q((int)(2));
OpenDataConnection();
dataChannel.V(uploadStream);
if (startByteText.Length > 0 && !startByteText.Equals("0")) {
SendCommand("REST", startByteText);
}
switch (action) {
case 5:
SendCommand("STOR", remoteFile);
break;
case 12:
SendCommand("APPE", remoteFile);
break;
case 13:
SendCommand("STOU", remoteFile);
break;
}
while (dataChannel.Y() != 0) {
TQ();
}
break;
case 6:
SendCommand("DELE", remoteFile);
break;
case 7:
SendCommand("RNFR", remoteFile);
SendCommand("RNTO", renameTarget);
break;
case 8:
dirEntries.Clear();
// With UseMLST and not UseMLSD, the entry comes over the control connection: the MLST reply body
// in multilineText, minus its leading space and final CRLF, is parsed by A() as format 6.
// Otherwise a data connection carries NLST (kind 4) or MLSD (kind 6). With ApplyFileMaskLocally,
// the remote file name is not sent and A() filters by it instead.
if (useMlst && !useMlsd) {
SendCommand("MLST", applyFileMaskLocally ? "" : remoteFile);
if (multilineText.Length > 3 && multilineText[0] == ' ') {
A(euT.Sy(multilineText, 1, multilineText.Length - "\r\n".Length), (int)(6));
}
}
else {
dataChannel.q((int)(useMlsd ? 6 : 4));
this.OpenDataConnection();
this.SendCommand(useMlsd ? "MLSD" : "NLST", applyFileMaskLocally ? "" : remoteFile);
while (dataChannel.Y() != 0) {
this.TQ();
}
}
break;
case 9:
dirEntries.Clear();
if (useMlst && !useMlsd) {
SendCommand("MLST", applyFileMaskLocally ? "" : remoteFile);
if (multilineText.Length > 3 && multilineText[0] == ' ') {
A(euT.Sy(multilineText, 1, multilineText.Length - "\r\n".Length), (int)(6));
}
}
else {
// Same flow as action 8, but LIST with kind 5 gives full listings.
dataChannel.q((int)(useMlsd ? 6 : 5));
OpenDataConnection();
SendCommand(useMlsd ? "MLSD" : "LIST", applyFileMaskLocally ? "" : remoteFile);
while (dataChannel.Y() != 0) {
TQ();
}
}
break;
case 10:
SendCommand("MKD", remoteFile);
break;
case 11:
SendCommand("RMD", remoteFile);
break;
case 14:
SendCommand("TYPE", "A");
vdv = (int)1;
break;
case 15:
SendCommand("TYPE", "I");
vdv = (int)2;
break;
case 18:
SendCommand("SIZE", remoteFile);
break;
case 19:
SendCommand("MDTM", remoteFile);
break;
case 20:
SendCommand("MODE", "Z");
break;
case 21:
SendCommand("MODE", "S");
break;
case 22:
SendCommand("OPTS MODE Z LEVEL", modeZLevel.ToString());
break;
case 17:
// singleLineCommandResponse is passed as acceptPreliminary, so a 1xx reply can end the read.
if ((object)customCommand != null && customCommand.Length > 0) {
SendCommand((string)(customCommand), (string)(null), (bool)(singleLineCommandResponse));
}
else {
this.ReadReply((bool)(singleLineCommandResponse));
}
break;
default:
break;
}
}
}
catch(System.IO.IOException ex) {
// Errors are collected rather than thrown so the cleanup below always runs: IOException becomes
// 303, euS is wrapped, and anything else becomes code 0 with "Unknown error".
string message = "Could not open LocalFile: " + euS.R(ex);
error = new euS((int)(303), message);
}
catch(euS ex) {
error = new euS((System.Exception)(ex));
}
catch(System.Exception ex) {
string message = "Unknown error: " + euS.R(ex);
error = new euS((System.Exception)(ex), (int)(0), (string)(message));
}
// With no caught error, z() is asked for one.
if (error == null) {
error = this.z();
}
Sp(null);
try {
try {
lock (xtx) {
// After every action, the data channel is pumped through TQ until vD() is false, then
// q(false,false) and Sa() are applied and TQ is pumped until Y() is 0. A failure here counts only
// when no earlier error exists.
while (dataChannel.vD()) {
this.TQ();
}
dataChannel.q((bool)(false), (bool)(false));
dataChannel.Sa();
while (dataChannel.Y() != 0) {
this.TQ();
}
}
}
catch(System.Exception ex) {
if (error == null) {
error = new euS((System.Exception)(ex));
}
}
}
finally {
// Only streams this method owns are closed with WL; caller streams stay open unless K was true.
if (downloadStream != null & ownsStream) {
try {
downloadStream.WL();
}
catch(System.IO.IOException) {
}
downloadStream = null;
}
try {
if (uploadStream != null & ownsStream) {
uploadStream.WL();
}
uploadStream = null;
}
catch(System.Exception) {
}
// PreserveFileTime: after a download, MDTM's 14-digit time sets the local file time in
// milliseconds from the Unix epoch, plus the parsed fraction. After a STOR upload, the local file
// time is sent with MFMT. Failures raise only error event 142 and do not fail the action.
try {
if (action == 4 && localFile != null && preserveFileTime) {
SendCommand("MDTM", remoteFile);
string stamp = euT.JC(this.f, 4);
int dot = stamp.IndexOf(".", System.StringComparison.Ordinal);
int fraction = 0;
if (dot > 0) {
fraction = int.Parse(euT.JC(stamp, dot + 1));
stamp = euT.Sy(stamp, 0, dot);
}
if (stamp.Length == 14) {
System.DateTime modified = System.DateTime.ParseExact(stamp, "yyyyMMddHHmmss", null);
localFile.J((long)(modified.Subtract(new System.DateTime(1970, 1, 1, 0, 0, 0)).TotalMilliseconds + fraction));
}
}
if (action == 5 && localFile != null && preserveFileTime) {
long modifiedTime = (long)localFile.P();
MHL modified = new MHL(modifiedTime);
string stamp = modified.c("");
SendCommand("MFMT", stamp + " " + remoteFile, true, true);
}
}
catch(System.Exception ex) {
FireError((int)(142), "Failed to preserve file time. Error: " + euS.R(ex));
}
}
if (error != null) {
if (action == 4 && localFile != null && localFile.k() == 0) {
localFile.m();
}
// Error 301 keeps its code but is reworded as "Interrupted." while Wv() is still true and as
// "Timeout." otherwise.
if (error.b() == 301) {
string message = Wv() ? "Interrupted." : "Timeout.";
error = new euS((System.Exception)(error), (int)(error.b()), (string)(message));
}
}
if (error == null) {
error = this.z();
}
this.Sp(null);
try {
try {
// A reply still owed for the last command is read here; it may raise an error only when none has
// been recorded yet.
if (!responseRead && Wv()) {
this.ReadReply((bool)(false), (bool)(error == null));
}
}
catch(System.Exception ex) {
if (error == null) {
error = new euS((System.Exception)(ex));
}
}
}
finally {
TN();
// IgnorableErrors is emptied after every action, so it has to be set again before each action that
// needs it.
ignorableErrors = new string[0];
dataChannel.q((int)(0));
currentAction = (int)0;
}
// A failed connect action calls Sy(false) when Wv() is still true.
if (error != null && action == 2 && this.Wv()) {
Sy((bool)(false));
}
this.Sp(error);
gf();
}
public eaa BA() {
return dirEntries;
}
/// <summary>
/// Parses one listing line into name, directory flag, size and time and passes them to V. Lines
/// matching an IgnoreEntries prefix, or starting with "total" while CheckTotalEntry is on, are
/// dropped. Format 4 keeps the line as the name, and format 6 reads MLSx facts. Other lines are
/// tried against the DirEntryPattern regex, DirEntryFormat, then the Unix, DOS and IBM patterns in
/// that order. A line matching none gets an empty name, and any parse exception reports the whole
/// line as the name with size 0.
/// </summary>
public void A(string line, int format) {
for (int i = 0; i < ignoredEntries.Length; i++) {
if (line.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith(ignoredEntries[i].ToLower(System.Globalization.CultureInfo.InvariantCulture), System.StringComparison.Ordinal)) {
return;
}
}
try {
if (line.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("total", System.StringComparison.Ordinal) && checkTotalEntry) {
return;
}
string name = "";
string time = "";
long size = 0;
bool isDir = false;
eug match = null;
if (format == 4) {
name = line;
}
else if (format == 6) {
string rest = line;
int semicolon = -1;
// Facts are split on ";" until the remaining text starts with a space or has no ";", and the name
// is that text minus its first character. Example: "type=file;size=42; a.txt" gives a file of size
// 42 named a.txt. Keys and values are lower-cased, so type "Dir" also counts as a directory.
do {
semicolon = rest.IndexOf(";", System.StringComparison.Ordinal);
if (semicolon < 0 || rest[0] == ' ') {
name = euT.JC(rest, 1);
break;
}
string fact = euT.Sy(rest, 0, semicolon);
rest = euT.JC(rest, semicolon + 1);
int equals = fact.IndexOf("=", System.StringComparison.Ordinal);
if (equals > 0) {
string key = euT.Sy(fact, 0, equals);
string value = euT.JC(fact, equals + 1);
key = key.ToLower(System.Globalization.CultureInfo.InvariantCulture);
value = value.ToLower(System.Globalization.CultureInfo.InvariantCulture);
if (key.Equals("type")) {
isDir = value.Equals("dir");
}
else if (key.Equals("modify")) {
time = value;
}
else if (key.Equals("size")) {
size = long.Parse(value);
}
}
}
while (!(semicolon < 0));
}
else if (dirEntryRegex != null && (match = dirEntryRegex.g(line)).b()) {
if (!(patternDirGroup == -1)) {
isDir = match.e((int)(patternDirGroup)).Equals(patternDirValue);
}
if (!(patternSizeGroup == -1)) {
string sizeText = match.e((int)(patternSizeGroup));
if ((object)sizeText != null && sizeText.Length > 0) {
// Commas are removed from the size text before parsing, so "1,024" gives 1024.
size = long.Parse(euc.i((string)(sizeText), (string)(","), (string)("")));
}
}
if (!(patternTimeGroup == -1)) {
time = match.e((int)(patternTimeGroup));
}
if (!(patternNameGroup == -1)) {
name = match.e((int)(patternNameGroup));
}
}
else if (dirEntryFormat != null) {
dirEntryFormat.J(line);
isDir = dirEntryFormat.m();
size = dirEntryFormat.V();
time = dirEntryFormat.s();
name = dirEntryFormat.i();
}
else if ((match = unixListRegex.g(line)).b()) {
isDir = euT.JJ(match.e((int)(1)), "d");
size = long.Parse(match.e((int)(2)));
time = match.e((int)(3));
name = match.e((int)(4));
}
else if ((match = dosListRegex.g(line)).b()) {
time = match.e((int)(1));
isDir = euT.JJ(match.e((int)(2)), "<DIR>");
if (!isDir) {
size = long.Parse(euc.i((string)(match.e((int)(2))), (string)(","), (string)("")));
}
name = match.e((int)(3));
}
else if ((match = ibmListRegex.g(line)).b()) {
name = match.e((int)(3));
string sizeText = match.e((int)(1));
if ((object)sizeText != null && sizeText.Length > 0) {
size = long.Parse(euc.i((string)(sizeText), (string)(","), (string)("")));
}
time = match.e((int)(2));
isDir = false;
}
// With ApplyFileMaskLocally, the name must match the remote file mask through eur.k, because the
// mask was not sent to the server.
if (applyFileMaskLocally && !eur.k(name, this.remoteFile, true))
return;
V(line, name, isDir, size, time);
}
catch(System.Exception) {
V(line, line, false, 0L, "");
}
}
public override void NN(string description, int code, string text, string extra) {
if (eventTarget != null) {
eventTarget.FireConnectionStatus((string)(description), (int)(code), (string)(text));
}
}
/// <summary>
/// A data event raised on a thread other than the one in Q is queued on eventSync, and the caller
/// waits in WaitForEventSync. On that thread, or with SynchronizeDIEvents off, the event target is
/// called directly; BT, WW and V follow the same pattern.
/// </summary>
public override void WT(int direction) {
if (synchronizeDataEvents && ((MQM)this).Q != null && !(euI.e() == ((MQM)this).Q)) {
eventSync.b((int)(direction));
WaitForEventSync();
}
else if (eventTarget != null) {
eventTarget.FireStartTransfer((int)(direction));
}
}
public override void BT(int direction, long bytesTransferred, byte[] data) {
if (synchronizeDataEvents && ((MQM)this).Q != null && !(euI.e() == ((MQM)this).Q)) {
eventSync.k((int)(direction), (long)(bytesTransferred), (byte[])(data));
WaitForEventSync();
}
else if (eventTarget != null) {
// Percent done comes from vnm[direction].X, whose totals the download and upload actions fill in;
// with CalculatePercentDone off it is 0.
eventTarget.FireTransfer(direction, bytesTransferred, calculatePercentDone ? vnm[direction].X(bytesTransferred) : 0, data);
}
}
public override void WW(int direction) {
if (synchronizeDataEvents && ((MQM)this).Q != null && !(euI.e() == ((MQM)this).Q)) {
eventSync.J((int)(direction));
WaitForEventSync();
}
else if (eventTarget != null) {
eventTarget.FireEndTransfer((int)(direction));
}
}
public override void FireError(int code, string description) {
if (eventTarget != null) {
eventTarget.FireError((int)(code), (string)(description));
}
}
public override void QT(int direction, string message) {
if (eventTarget != null) {
eventTarget.FirePITrail((int)(direction), (string)(message));
}
}
/// <summary>
/// On the Q thread, the entry is stored subject to MaxDirEntries, and the DirList event fires
/// either way. Example: with MaxDirEntries 2, the third entry is not stored but is still reported,
/// and 0 stores nothing.
/// </summary>
public void V(string line, string name, bool isDir, long size, string time) {
if (synchronizeDataEvents && ((MQM)this).Q != null && !(euI.e() == ((MQM)this).Q)) {
eventSync.V((string)(line), (string)(name), (bool)(isDir), (long)(size), (string)(time));
WaitForEventSync();
}
else {
if (maxDirEntries == -1 || (maxDirEntries > 0 && dirEntries.Count < maxDirEntries)) {
MBM entry = new MBM((string)(line), (string)(name), (bool)(isDir), (bool)(false), (long)(size), (string)(time));
dirEntries.Add((object)(entry));
}
if (eventTarget != null) {
eventTarget.FireDirList((string)(line), (string)(name), (bool)(isDir), (long)(size), (string)(time));
}
}
}
}
}
