/*
 * Provides the session's public async operations, most of which branch on Protocol. Value 0 builds
 * and exchanges PDUs through ReceivePduAsync, ProcessPduAsync and SendPduInternalAsync, while
 * value 1 uses WaitForReadyAsync, ReadBlockAsync and ParseResponseAsync. Most calls first pass a
 * protocol value to EnsureProtocol. The shared isConnected flag is cleared by DisconnectAsync, and
 * ReadStringAsync uses it to decide whether to bind around a single call.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Sockets;
namespace TlsHandshake {
internal partial class SmppSession : ProxyTunnel {
public async Task DisconnectAsync() {
EnsureProtocol(-1);
try {
if (isConnected) {
if (Protocol == 0) {
await DisconnectAsync2().ConfigureAwait(false);
} else if (Protocol == 1) {
await WaitForReadyAsync().ConfigureAwait(false);
}
}
} finally {
// The finally block runs even if the disconnect exchange throws, so the flag is cleared and
// CloseAsync runs whenever IsConnected3 reports a connection.
if (IsConnected3()) {
isConnected = false;
await CloseAsync(false).ConfigureAwait(false);
}
}
}
public async Task ReplaceMessageAsync(string body, string sender) {
EnsureProtocol(0);
// A body longer than 255 characters is rejected before any buffer is built, so a 256-character
// body throws MailException.
if (body.Length > 255) {
throw new MailException(ErrorBindFailed, "Message body too long: cannot be longer than " + 255.ToString() + ".");
}
// The fields are written in a fixed order: sender with its TON and NPI, the server host, two empty
// strings, the data coding byte, a false flag, then the length-prefixed body bytes. The result is
// sent as PDU 7.
responseTlvs = new PacketBuffer();
responseTlvs.WriteCString(sender);
responseTlvs.WriteInt(sourceTon);
responseTlvs.WriteInt(sourceNpi);
responseTlvs.WriteCString(GetServerHost());
responseTlvs.WriteCString("");
responseTlvs.WriteCString("");
responseTlvs.WriteByte(BuildDataCodingByte());
responseTlvs.WriteBool(false);
responseTlvs.WriteLengthPrefixed(StringUtil.GetBytes(body));
await ReceivePduAsync(7, responseTlvs).ConfigureAwait(false);
}
public async Task ResetAsync() {
ResetModem();
}
public async Task<byte[]> SendBytesAsync(int channel, byte[] payload) {
EnsureProtocol(-1);
if (Protocol == 0) {
// With isAutoReconnect set, the reply PDU's bytes are returned. Otherwise the PDU is processed and
// the method falls through to LicenseChecker.Empty.
if (isAutoReconnect) {
return (await ReceivePduAsync(channel, new PacketBuffer(payload)).ConfigureAwait(false)).ToArray();
}
await ProcessPduAsync(channel, new PacketBuffer(payload)).ConfigureAwait(false);
} else if (Protocol == 1) {
return await ReadBlockAsync(channel, payload).ConfigureAwait(false);
}
return LicenseChecker.Empty;
}
public async Task<string> ReadStringAsync(byte[] data) {
EnsureProtocol(-1);
bool bindFirst = false;
try {
// When the session is not connected, it binds with the stored credentials and closes again in
// finally, so the temporary binding is undone even if the conversion throws.
bindFirst = !isConnected;
if (bindFirst) {
await BindAsync(userId, password).ConfigureAwait(false);
}
if (Protocol == 0) {
return await ConvertBytesAsync(data).ConfigureAwait(false);
} else if (Protocol == 1) {
return await ParseResponseAsync(data).ConfigureAwait(false);
}
} finally {
if (bindFirst) {
await CloseAsync4().ConfigureAwait(false);
}
}
// This line is reached only when Protocol is neither 0 nor 1.
return "";
}
public async Task<string> QueryAsync(string query) {
return await ExecuteSendAsync(null, query, false, useSsl).ConfigureAwait(false);
}
public async Task SendUnbindRequestAsync() {
EnsureProtocol(0);
await SendPduInternalAsync(6, null, true).ConfigureAwait(false);
}
public async Task FireConnectedAsync(int connectionId, string address) {
// The event fires only while a handler is set and the session is connected. Otherwise the method
// returns without doing anything.
if (ErrorHandler != null && isConnected) {
await ErrorHandler.FireConnected(connectionId, address, GetConnectionDetail()).ConfigureAwait(false);
}
}
public async Task FireConnectionStatusAsync(string source, int code, string detail, CancellationToken cancelToken) {
if (ErrorHandler != null) {
await ErrorHandler.FireConnectionStatus(source, code, detail, cancelToken).ConfigureAwait(false);
}
}
}
}
