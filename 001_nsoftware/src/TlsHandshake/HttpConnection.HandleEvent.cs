/*
 * Handles connection events chosen by index. Index 0 adds a credential string to the request
 * headers and writes them. Index 1 parses the response status and picks where the body goes. Index
 * 2 takes each body buffer, passing it through the decoder in authState when there is one, and
 * stores it. Index 3 logs completion and reads the next header. Case 2 relies on BytesReceived,
 * which case 1 sets, so the status event must come before the body events.
 */
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
namespace TlsHandshake
{
internal partial class HttpConnection : TransferSession {

#pragma warning disable 1998
private async Task HandleEventAsync(int index, object argument){
if (index == 0) {
string key = (string)((Common.ObjectList)argument)[0];
string name = (string)((Common.ObjectList)argument)[1];
// The credentials are key and name joined by a colon, so "a" and "b" become the bytes of "a:b".
byte[] credentials = StringUtil.GetBytes(key + ":" + name);

requestHeaderCollection.Append(credentials).Append(LicenseChecker.Default);
if (logThreshold >= 3) {
// This runs only at log level 3 or higher, and it logs a fixed placeholder instead of the
// credentials.
await LogDebugAsync("[credentials hidden]", ResponseHeadersSection).ConfigureAwait(false);}
	await WriteHeadersAsync(key,name).ConfigureAwait(false);
} else if (index == 1) {
await LogInfoAsync("Response: " + ResponseText,InfoSection).ConfigureAwait(false);
int count ;
// The trimmed status text must be numeric, or int.Parse throws.
count = int.Parse(ParseStatusLine(ResponseText).Trim());
// This is true only for 401 or 407 when the request has not timed out, and case 2 then skips
// WriteChunkAsync.
isLogEnabled = (count == 401 || count == 407) && !isTimedOut;
// Status 204, 304 or 101, or an empty first chunk, means no body, and BytesSent becomes 3.
if ((chunkIndex == 1 && contentLength == 0) || count == 204 || count == 304 || count == 101) { 
 if (chunkIndex == 1 && contentLength == 0 && isAuthenticating) {
await WaitForReplyAsync(1,GetRetryDelay()).ConfigureAwait(false); }
 BytesSent = 3; 
}
if (contentType.Length == 0) { 
 bool hasData ;
hasData = HasPendingData2();
// Without a userAgent value, only 200 and 206 may write to a file.
if (count != 200 && count != 206 && userAgent.Length == 0) {hasData = false;}
// BytesReceived 2 sends the body to the output file, and 1 sends it to responseHeaderCollection.
if (hasData) { BytesReceived = 2;
if (RemotePath.Length != 0) { 
 try { 
await OpenOutputFileAsync(GetContentLength()).ConfigureAwait(false);}
catch (MailException err) { 
 OnError(err);
 await ReportErrorAsync(err).ConfigureAwait(false);}
} 
} else { 
 BytesReceived = 1;}
await WaitForReplyAsync(1,GetRetryDelay()).ConfigureAwait(false);}
} else if (index == 2) {
byte[] buffer;
int count , length, limit;
buffer = (byte[])argument;
if (contentType.Length == 0) {
   count = (buffer).Length;
   length = (buffer).Length;
 if (authState.GetDecoder() != null) {
       authState.Write(buffer , 0 , (buffer).Length);
       buffer = authState.GetOutput();
       length = authState.GetOutputLength();
   if (!logEnabled && buffer.Length != length) {
     buffer = authState.ToArray(); }
}
if (logThreshold >= 3) {
   await LogDebugAsync(StringUtil.GetString((buffer),length),ResponseBodySection).ConfigureAwait(false);}
// bytesRemaining counts the raw bytes, but totalBytesRead counts the decoded length when the
// decoder produced output.
bytesRemaining = bytesRemaining + count;
totalBytesRead = totalBytesRead + (authState.GetDecoder() != null && length > 0 ? length : count);
if (BytesReceived == 1) { 
 limit = length;
if (bytesPending > 0) {
// limit is capped at the room left under bytesPending. If bytesPending is 100, 90 bytes are stored
// and 20 arrive, only 10 are kept.
limit = Math.Min(limit,(int)(bytesPending-responseHeaderCollection.GetLength()));}// Make sure we don't go beyond the max file size
if (limit > 0) {
 responseHeaderCollection.Write(buffer , 0 , limit);}
if (logEnabled) { responseCode = length;}
if (!isLogEnabled && length > 0){
 await WriteChunkAsync(1, bytesRemaining, buffer ,GetRetryDelay()).ConfigureAwait(false);}
} else if (BytesReceived == 2) { 
 try { 
await WriteAndTerminateAsync(buffer,0,length, LicenseChecker.Empty).ConfigureAwait(false);
if (!isLogEnabled && length > 0) {
 await WriteChunkAsync(1, bytesRemaining, LicenseChecker.Empty ,GetRetryDelay()).ConfigureAwait(false);}
} catch (MailException err) { 
 // After a write fails, mode 0 means later buffers are only counted and not stored.
 BytesReceived = 0;
 OnError(err);
 await ReportErrorAsync(err).ConfigureAwait(false);}
}
buffer = null;
} else {
 // When contentType is set, body bytes are counted but not stored.
 bytesRemaining = bytesRemaining + buffer.Length;
 totalBytesRead = totalBytesRead + buffer.Length;}
} else if (index == 3) {
BytesSent = 4;
await LogInfoAsync("Response Received",InfoSection).ConfigureAwait(false);
await WriteLineAsync("Response:" + ResponseText + ", " + (GetRequestBody()).Length + " Bytes Transferred").ConfigureAwait(false);
await ReadHeaderAsync(1,GetRetryDelay()).ConfigureAwait(false);
}
}

#pragma warning restore 1998

#pragma warning disable 1998
private async Task SendDataAsync(byte[] data){
await CallBaseSendDataAsync(data).ConfigureAwait(false);
try {
 if (logThreshold >= 1) {
   // Logging errors are swallowed because the data has already been sent.
   await SendRequestAsync(BytesToDisplayString((data)),FirewallRequestSection).ConfigureAwait(false);}
} catch { }
}

#pragma warning restore 1998
}
}
