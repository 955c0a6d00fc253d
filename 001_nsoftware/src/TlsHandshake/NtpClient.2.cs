using System;
using System.Globalization;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace TlsHandshake {
/// <summary>
///	Provides a simple way to get the current local date and time from a time server.
/// </summary>
///	 <remarks>
///	<para>The class connects to a time service using the Network Time Protocol (NTP) or the RFC 868 Time Protocol. Set the server and call <see cref="GetTimeAsync"/>. The time of the service is then returned by <see cref="GetUtcText"/>, and the local equivalent by <see cref="GetLocalText"/>. <see cref="SetTimeAsync"/> also sets the system clock.</para>
/// </remarks>
 internal class NtpClient : ServerBase {
/// <summary>
/// The following are error codes that can be returned in the NTP class.
/// </summary>
public const int BusyErrorCode = 1000;
private const int ActionNone = 0;
private const int ActionGetTime = 1;
private const int ActionSetTime = 2;
private const int TransmitTimestampOffset = 40;
private const int TransmitFractionOffset = 44;
private const int PacketLength = 48;
///	<summary>Specifies the RFC 868 Time Protocol.</summary>
protected internal const int ProtocolTime = 0;
///	<summary>Specifies the NTP (Network Time Protocol) protocol, ideal for wide area networks.</summary>
protected internal const int ProtocolNtp = 1;
 private int currentAction;
 private bool returnSecondsFraction;
 private IErrorEvents errorEvents;
/// <summary>
///	Protocol to use to connect to the time service.
/// </summary>
/// <remarks>
///	Valid settings are Time or NTP:
///	<list type="table">
///	<listheader><term>Value</term><description>Description</description></listheader>
///	<item><term>Time (0)</term><description>The RFC 868 Time Protocol on port 37.</description></item>
///	<item><term>NTP (1)</term><description>This is the default value. NTP on port 123.</description></item>
///	</list>
/// </remarks>
protected internal int Protocol = ProtocolNtp;
 private string utcText = "";
 private string localText = "";
 private int port = 123;
 private string server = "pool.ntp.org";
/// <summary>
/// Creates an instance of NTP.
/// </summary>
public NtpClient(object owner, object context) : base(owner, context) {
if (owner is IErrorEvents) {errorEvents = (IErrorEvents)owner;}
ResetDefaults();
}
/// <summary>
/// Sets the protocol, server and port to their default values.
/// </summary>
public override System.Threading.Tasks.Task ResetAsync() {
    try {
        ResetDefaults();
        return Task.CompletedTask;
    } catch (Exception ex) { return Task.FromException(ex); }
}
private void ResetDefaults() {
Protocol = ProtocolNtp;
currentAction = ActionNone;
utcText = localText = "";
port = 123;
server = "pool.ntp.org";
returnSecondsFraction = false;
}
public async Task SetTimeAsync() {
await RunActionAsync(ActionSetTime);
}
public async Task GetTimeAsync() {
await RunActionAsync(ActionGetTime);
}
 protected internal override async Task<string> ReadResponseAsync(CredentialRequest e) {
if (e.IsName("ReturnSecondsFraction")) {
if (e.IsQuery()) {return returnSecondsFraction.ToString() ?? "";}
else {
returnSecondsFraction = e.GetBool();
return "";
}
}
else {return await base.ReadResponseAsync(e);}
}
/// <summary>
/// The action currently being performed.
/// </summary>
 /// <exclude/>
public int GetCurrentAction() {
return currentAction;
}
 /// <exclude/>
internal override void ClearResults() {
utcText = localText = "";
base.ClearResults();
}
 /// <exclude/>
internal override async Task ClearDisplayAsync() {
await base.ClearDisplayAsync();
utcText = localText = "";
DictionaryHelper.Clear(ResultValues);
}
/// <summary>
/// Whether the component is idle.
/// </summary>
/// <remarks>
/// The IsIdle property will return False when the component is busy sending or receiving data. It will return True otherwise.
/// </remarks>
public bool IsIdle() {
return currentAction == 0;
}
/// <summary>
/// Runs the given action against the time service.
/// </summary>
public async Task RunActionAsync(int e) {
await ExecuteActionAsync(e);
}
private async Task ExecuteActionAsync(int action) {
if (action == ActionNone) {
await ClearDisplayAsync();
return;
}
// Only one action may run at a time. A second call fails with BusyErrorCode instead of queueing.
if (currentAction != ActionNone) {
throw new HandshakeException(BusyErrorCode, "Control is busy performing current action.");
}
ClearResults();
currentAction = action;
SetRemotePort(port);
SetRemoteHost(server);
ByteBuffer request = new ByteBuffer();
Exception error = null;
int i = 0;
try {
await OpenAsync();
if (Protocol == ProtocolNtp) {
// 27 (0x1B) sets leap indicator 0, version 3 and mode 3 (client). The rest of the 48-byte request
// is zero.
request.AppendByte(27);
for (i = 1; i < PacketLength; i++) {
request.AppendByte(0);
}
}
else {
request.Append(ByteArrayUtil.GetBytes("time?"));
}
await SetActiveAsync(true);
await SendAsync(request.ToArray());
// This waits until a reply has been processed. No timeout exists here, so a lost reply keeps the
// action busy.
while (utcText.Length == 0) {
await DoEventsAsync();
}
}
catch (Exception ex) { error = ex;
}
// The busy flag and active state are always cleared before an error is rethrown, so a failed
// request does not block later ones.
currentAction = ActionNone;
await SetActiveAsync(false);
if (error != null) {
ExceptionDispatchInfo.Capture(error).Throw();
}
}
/// <summary>
/// The time returned by the server, converted to local time.
/// </summary>
public string GetLocalText() {
return localText;
}
/// <summary>
/// The time returned by the server.
/// </summary>
public string GetUtcText() {
return utcText;
}
public int GetPort() {
return port;
}
public void SetPort(int e) {
port = e;
}
/// <summary>
///	The IP address or DNS host name of the time server.
/// </summary>
public string GetServer() {
return server;
}
 /// <exclude/>
public void SetServer(string e) {
server = e;
}
/// <summary>
/// Protocol to use to connect to the time service.
/// </summary>
public int GetProtocol() {
return Protocol;
}
 /// <exclude/>
public void SetProtocol(int e) {
if (e < ProtocolTime || e > ProtocolNtp) {
throw new HandshakeException(202, "Invalid Protocol.");
}
Protocol = e;
// Changing the protocol also resets the port to that protocol's standard port, replacing any port
// set earlier.
if (e == ProtocolNtp) {
SetPort(123);
} else {
SetPort(37);
}
}
 /// <exclude/>
public override void ReportError(int e, string o) {
if (errorEvents != null) {
errorEvents.FireError(e, o);
}
}
 public override async Task ProcessResponseAsync(byte[] e, string address, int remotePort) {
// Errors from leaving the active state are ignored so a reply is still parsed and stored.
try {await SetActiveAsync(false);}catch (HandshakeException) {}
int secondsOffset = 0;
int fractionOffset = -1;
if (Protocol == ProtocolNtp) {
secondsOffset = TransmitTimestampOffset;
fractionOffset = TransmitFractionOffset;
}
// The masks keep the four bytes as an unsigned count of seconds. For NTP the transmit timestamp at
// byte 40 is read. For RFC 868 the whole answer is that count, at byte 0.
long num = ByteArrayUtil.ReadUInt(e, secondsOffset, 4) & 0xFFFFFFFF;
long num2 = 0L;
// The fraction is read only for NTP and only when the reply holds all four fraction bytes.
// Otherwise it stays 0 and the text gets ".0000".
if (fractionOffset > 0 && e.Length >= fractionOffset + 4) {
num2 = ByteArrayUtil.ReadUInt(e, fractionOffset, 4) & 0xFFFFFFFF;
// Scales the 32-bit NTP fraction (units of 1/2^32 s) to ten-thousandths, rounded to nearest:
// 0x80000000 gives 0.5 s, so 5000.
num2 = (long)((num2 / 4.294967296E9 + 0.00005) * 10000);
}
CultureInfo defaultCulture = new CultureInfo("en-US", false);
// Both NTP and RFC 868 count seconds from 1900-01-01 00:00 UTC. For example, 3,913,056,000 seconds
// later is 2024-01-01.
DateTime dateTime = new DateTime(1900, 1, 1, 0, 0, 0, 0, defaultCulture.Calendar);
// Only whole seconds are added, so the fraction never affects the local time or the clock setting.
dateTime = dateTime.AddMilliseconds(num * 1000L);
DateTime dateTime2 = dateTime.ToLocalTime();
try {
if (currentAction == ActionSetTime && ByteArrays.IsSupportedPlatform()) {
Buffers.SystemClock.SetLocalTime(dateTime2);
}
}
catch (Exception ex) {
string message = "Could not set system time: " + HandshakeException.GetMessage(ex);
RaiseError(new HandshakeException(700, message));
}
// Setting utcText to a non-empty value ends the wait loop in ExecuteActionAsync, so it must be set
// even when setting the clock fails.
utcText = dateTime.ToString("MM/dd/yyyy HH:mm:ss");
if (returnSecondsFraction) {
// The fraction goes only on the UTC text, padded to four digits. The local text never shows it.
utcText = utcText + "." + num2.ToString("d4");
}
localText = dateTime2.ToString("MM/dd/yyyy HH:mm:ss");
}
}
}
