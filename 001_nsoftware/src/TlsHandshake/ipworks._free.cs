/*
 * Runs one numbered request action over a connection and updates the target URL it uses.
 * PerformActionAsync maps the action number to an HTTP verb and sends headers. It then reads
 * lastError and the keep-alive state to decide whether to loop for a retry or authentication
 * round, call ConnectInternalAsync, or stop. redirectCount holds the running action and serves as
 * a busy flag that the finally block clears. NavigateToAsync splits a new or redirect URL into
 * scheme, host, port and path fields, and clears headers, cookies and credentials when the
 * endpoint changes.
 */
using System;
namespace TlsHandshake {
internal partial class HttpConnection : TransferSession {
private async System.Threading.Tasks.Task PerformActionAsync(int action) {
// Action 0 interrupts instead of sending and skips the busy check below.
if (action == 0) {
await InterruptInternalAsync().ConfigureAwait(false);
return;
}
// A nonzero redirectCount is set from action further down and reset to 0 in the outer finally, so
// a second call made while one is running throws.
if (redirectCount != 0)
throw new MailException(ErrorInvalidState, "Busy performing other action.");
await LogInfoAsync("URL: " + GetCurrentUrl(), InfoSection).ConfigureAwait(false);
await LogDebugAsync("UseFIPSCompliantAPI: " + LicenseChecker.UseFipsCompliantApi, InfoSection).ConfigureAwait(false);
redirectCount = action;
int redirectsLeft = maxRedirects;
bool sendAgain = false;
try {
// The loop repeats only when noRetry was set by a retry or authentication branch, and every pass
// resets the response state first.
do {
ResetCounters();
ResponseCookies.Clear();
authState.Clear();
ResponseText = "";
contentType = "";
requestUri = "";
BytesSent = 0;
requestHeaderCollection.Reset();
FlushBuffer();
try {
// Action 4 skips flushing, draining and the credential checks, then returns from inside the
// switch; both finally blocks still run.
if (redirectCount != 4) {
await FlushRequestAsync(true).ConfigureAwait(false);
await DrainResponseAsync().ConfigureAwait(false);
}
if (redirectCount != 4 && proxyUser.Length > 0 && authorizationValue.Length == 0) {
const string msg = "Server requires authentication but valid authorization credentials could not be found.";
OnError(new MailException(ErrorAuthenticationRequired, msg));
}
else if (redirectCount != 4 && proxyPassword.Length > 0 && proxySettings.Authorization.Length == 0) {
const string msg = "Server requires proxy authentication but valid proxy authorization credentials could not be found.";
OnError(new MailException(ErrorAuthenticationRequired, msg));
}
else {
// For example, action 2 sends "POST" with true as the second argument. Numbers outside 1 to 8 send
// nothing.
switch (redirectCount) {
case 1:
await SendHeadersAsync("GET", false).ConfigureAwait(false);
break;  
case 2:
await SendHeadersAsync("POST", true).ConfigureAwait(false);
break;  
case 5:
await SendHeadersAsync("PUT", true).ConfigureAwait(false);
break;  
case 3:
await SendHeadersAsync("HEAD", false).ConfigureAwait(false);
break;  
case 6:
await SendHeadersAsync("DELETE", false).ConfigureAwait(false);
break;  
case 7:
await SendHeadersAsync("PATCH", true).ConfigureAwait(false);
break;  
case 8:
await SendHeadersAsync("QUERY", true).ConfigureAwait(false);
break;  
case 4:
ResetForReuse();
return;}
}
}
catch (MailException e) {
// A MailException is wrapped and reported through OnError instead of leaving the loop.
OnError(new MailException((Exception)e));
}
if (cookieDomain.Length > 0 && cookieDomain.Contains(ParseStatusLine(ResponseText)) && ignoreCertErrors && GetAuthScheme() == 5) {
if (authorizationValue.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("negotiate", StringComparison.Ordinal))
authorizationValue = "";
proxyUser = "NTLM";
}
// Keep-alive holds only when the field is set and the Connection field in ResponseCookies is
// absent or not "close", compared without case.
var keepAlive = this.keepAlive;
if (keepAlive) {
var h = HeaderBlock.FindField(ResponseCookies, "Connection");
keepAlive = (h == null || !StringUtil.EqualsIgnoreCase(h.GetValue(), "close"));
}
// A one-element array lets TryAuthenticate set the reconnect flag for the caller.
var redirected = new bool[]{!keepAlive};
bool noRetry = false;
int cRedirect = -1;
bool redirectOfSameURL = false;
if (lastError != null) {
cRedirect = lastError.GetErrorCode();
// For codes 151, 157 or 32000, TryRetryAsync is tried first and uses up one of redirectsLeft,
// which starts at maxRedirects; failing that, TryAuthenticate raises retryCount. Code 201 forces a
// reconnect.
switch (cRedirect) {
case 151:
case 157:
case 32000:
if (await TryRetryAsync(redirectsLeft).ConfigureAwait(false)) {
redirectsLeft--;
retryCount = 0;
noRetry = true;
}
else if (TryAuthenticate(redirected)) {
retryCount++;
noRetry = true;
redirectOfSameURL = true;
}
break;
case 201:
redirected[0] = true;
break;}
}
// For example, with keepAlive false and no redirect, sendAgain becomes true.
sendAgain = !(keepAlive || redirected[0] || redirectOfSameURL);
if (redirected[0]) {
await ConnectInternalAsync(false, false).ConfigureAwait(false);
sendAgain = true;
}
if (sendAgain) {
while (IsHttp2Available() || (Proxy != null && Proxy.IsActive())) {
await FinishAsync().ConfigureAwait(false);
}
}
if (noRetry) {
redirected = null;
continue;
}
break;
} while (true);
}
finally {
// The nested finally clears redirectCount even if HandshakeAsync2 throws.
try {
if (sendAgain)
await HandshakeAsync2().ConfigureAwait(false);
}
finally {
redirectCount = 0;
}
OnStarting();
contentType = "";
proxyUser = "";
proxyPassword = "";
authState.Clear();
CloseOutputs();
}
CompleteAction();
}
private async System.Threading.Tasks.Task NavigateToAsync(string url , bool isRedirect) {
// An empty URL clears the target fields, and port falls back to securePort.
if (url.Length == 0) {
proxyHost = "";
userInfo = scheme;
hostName = "";
port = securePort;
pathText = "";
charset = "";
userAgentValue = "";
}
else {
var serverRef = new string[]{""};
var hostRef = new string[]{""};
var lPortRef = new int[1];
var userRef = new string[]{""};
var passwordRef = new string[]{""};
var proxyRef = new string[]{""};
var oldPathRef = hostName;
var oldPortRef = port;
// A redirect passes the current scheme, host, port and path as the starting values for parsing. A
// redirect to the URL stored in proxyHost, without useProxyAuth, calls ConnectInternalAsync and
// throws.
if (isRedirect == true) {
if (useProxyAuth || !url.Equals(proxyHost, StringComparison.Ordinal)) {
serverRef[0] = userInfo;
hostRef[0] = hostName;
lPortRef[0] = port;
proxyRef[0] = pathText;
}
else {
await ConnectInternalAsync(false, false).ConfigureAwait(false);
const string msg = "Attempting to redirect to identical URL.  Aborting connection.";
var matchEx = new MailException(ErrorKeepAliveNotAllowed, msg);
throw matchEx;
}
}
else {
// The scheme prefix is matched on the upper-cased URL and chooses the default port.
var s = url.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
if (s.StartsWith(HttpScheme + ":", StringComparison.Ordinal))
securePort = DefaultHttpPort;
else if (s.StartsWith(HttpsScheme + ":", StringComparison.Ordinal))
securePort = DefaultHttpsPort;
lPortRef[0] = securePort;
serverRef[0] = scheme;
}
proxyHost = url;
ParseUrlParts(url, serverRef, hostRef, proxyRef, userRef, passwordRef, lPortRef, isRedirect);
pathText = proxyRef[0];
bool auto_redirected = false;
// A different scheme, a different host (compared without case) or a different port calls
// ConnectInternalAsync, and that also forces requestHeaders to be cleared.
if (!StringUtil.EqualsIgnoreCase(userInfo, serverRef[0]) || !StringUtil.EqualsIgnoreCase(hostName, hostRef[0]) || (port != lPortRef[0])) {
await ConnectInternalAsync(false, false).ConfigureAwait(false);
auto_redirected = true;
}
if (serverRef[0].Length > 0)
userInfo = serverRef[0];
if (hostRef[0].Length > 0)
UpdatePath(hostRef[0]);
if (lPortRef[0] != 0)
port = lPortRef[0];
if ((auto_redirected == true) || !useAuthentication) {
requestHeaders.Clear();
}
responseHeaderMap.Clear();
userInfo = serverRef[0];
UpdatePath(hostRef[0]);
port = lPortRef[0];
if ((isRedirect == true && proxyPort != 1) || (userRef[0].Length > 0 || passwordRef[0].Length > 0)) {
charset = userRef[0];
userAgentValue = passwordRef[0];
}
// Expired cookies are removed only for a non-redirect move to another host or port, while auth
// fields are cleared on any such move.
if (isRedirect == false)        
if ((port != oldPortRef) || (!StringUtil.EqualsIgnoreCase(hostName, oldPathRef))) {
RemoveExpiredCookies();
}
if ((port != oldPortRef) || (!StringUtil.EqualsIgnoreCase(hostName, oldPathRef))) {
authChallenge = proxyUser = proxyPassword = "";}
retryCount = 0;
}
}
private async System.Threading.Tasks.Task ConfigureSslValidationAsync(System.Net.HttpWebRequest request) {
// The reflection lookup runs once, guarded by isRequestComplete. If the property is null, only a
// status message is fired.
if (!isRequestComplete) {
isRequestComplete = true;
timeoutProperty = typeof(System.Net.HttpWebRequest).GetProperty("ServerCertificateValidationCallback");
}
if (timeoutProperty != null) {
timeoutProperty.SetValue(request, new System.Net.Security.RemoteCertificateValidationCallback(ValidateServerCertificate), null);
await FireSSLStatus(".NET 4.5 or higher is present on this system. The SSLServerAuthentication event will be fired.", GetRetryDelay());
}
else {
await FireSSLStatus(".NET 4.5 or higher is not present on this system. The SSLServerAuthentication event will not be fired.", GetRetryDelay());
}
}
}
}
