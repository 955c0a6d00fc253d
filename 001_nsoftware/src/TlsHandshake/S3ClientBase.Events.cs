/*
 * Forwards list events to a service context and prepares S3-style request headers. Each Fire
 * method awaits the matching serviceContext callback with the current event state.
 * ComputeContentMd5Async sets the content hash headers. CheckAccelerateAsync reads the bucket's
 * accelerate configuration and switches to virtual-host addressing when it is enabled.
 * FinishRequestAsync runs provider-dependent steps, adds token headers, and then parses extra
 * header text into RequestHeaders.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace TlsHandshake {
internal abstract partial class S3ClientBase<T0, T1, T2>
: AsyncXPathNavigator
where T0 : Credentials
where T1 : StorageObject
where T2 : ObjectSummary
{
async internal Task FireBucketListAsync(string bucketName, string prefix, string marker, string region)
{
// When no serviceContext is set, each Fire method completes without raising anything.
if (serviceContext != null)
await serviceContext.FireBucketList(bucketName, prefix, marker, region, GetEventState()).ConfigureAwait(false);
}

async internal Task FireMetadataListAsync(string bucketName, string prefix)
{
if (serviceContext != null)
await serviceContext.FireMetadataList(bucketName, prefix, GetEventState()).ConfigureAwait(false);
}

async internal Task FireObjectListAsync(string bucketName, string prefix, string key, long size, string contentType, string contentLanguage, string etag, string storageClass, string metadata, bool isDeleted, bool isLatest)
{
if (serviceContext != null)
await serviceContext.FireObjectList(bucketName, prefix, key, size, contentType, contentLanguage, etag, storageClass, metadata, isDeleted, isLatest, GetEventState()).ConfigureAwait(false);
}

async internal Task FirePartListAsync(int partNumber, string uploadId, string key, long size, string contentHash, string checksum, string signature)
{
if (serviceContext != null)
await serviceContext.FirePartList(partNumber, uploadId, key, size, contentHash, checksum, signature, GetEventState()).ConfigureAwait(false);
}

async internal Task FirePrefixListAsync(string bucketName, string prefix)
{
if (serviceContext != null)
await serviceContext.FirePrefixList(bucketName, prefix, GetEventState()).ConfigureAwait(false);
}

async internal Task ComputeContentMd5Async(byte[] content, int contentLength)
{
// When isCompleted is set, the MD5 comes from SendRequestAsync's "md5" operation, and the value
// left in resultBuffer becomes the Content-MD5 header.
if (isCompleted) {
BinaryBuffer data = new BinaryBuffer();
data.SetBytes(content, contentLength);
await SendRequestAsync("md5", "", data, true, resultBuffer).ConfigureAwait(false);
SetRequestHeader("Content-MD5", resultBuffer.GetValue());
}
// The SHA-256 hex is computed only when contentHash is empty, so a hash already stored there is
// reused. The header below is set in both cases.
if (contentHash.GetLength() == 0) {
TextBuffer text = new TextBuffer();
text.SetBytes(content, contentLength);
AwsRequestSigner.HashSha256Hex(text, contentHash);
}
SetRequestHeader(ContentSha256Header, contentHash.GetValue());
}

async internal Task<bool> CheckAccelerateAsync() {
// Only providerIndex 0 makes the check; any other provider returns false with no request and
// leaves accelerateEnabled unchanged.
if (providerIndex != 0)
return false;

// This is cleared before the request, so if the download throws, the flag stays false.
accelerateEnabled = false;

TextBuffer url = new TextBuffer();

EnsureBucketSet();
ThrowIfDirectoryBucket();

BuildUrl(BucketName.GetValue(), "", false, url);
SetExtraHeader(AccelerateSubresource, "");
await DownloadFileAsync(url.GetValue(), 1, "").ConfigureAwait(false);

// The result is true only if the Status node exists and its text matches "Enabled". UseVirtualHost
// is turned on for a true result but never turned off here.
accelerateEnabled = await ExistsNodeAsync("/AccelerateConfiguration/Status").ConfigureAwait(false) && (CompareText("Enabled", GetText()) == 0);
if (accelerateEnabled) UseVirtualHost = true;
return accelerateEnabled;
}

async internal Task ApplyRegionAsync(string bucketName, string key, T1 value)
{
TextBuffer url = new TextBuffer();

BuildBaseUrl(BucketName.GetValue(), bucketName, url);
SetHeaderIfNotEmpty(GetVersionParamName(), key);

await DownloadFileAsync(url.GetValue(), 3, "").ConfigureAwait(false);

ApplyRequestOptions(bucketName, key, value);
}

internal async Task FinishRequestAsync()
{
TextBuffer buffer = new TextBuffer();
if (regionBuffer.GetLength() > 0) {
await RefreshCredentialsAsync(regionBuffer.GetValue()).ConfigureAwait(false);
}
// These steps run in a fixed order, and all but the first require providerIndex 0.
if (allowAnonymous && providerIndex == 0 && !allowMultipart) {
await ProcessResponseAsync().ConfigureAwait(false);
}
if (useCompression && providerIndex == 0) {
await CompleteMultipartAsync().ConfigureAwait(false);
}
if (objectInfo.HasValue() && providerIndex == 0) {
await PutBucketVersioningAsync().ConfigureAwait(false);
}
if (mimeBuffer.GetLength() > 0 && keyPrefixBuffer.GetLength() > 0 && providerIndex == 0) {
await GetBucketAclAsync().ConfigureAwait(false);
}
if (mimeBuffer.GetLength() > 0 && accessKeyId.Length > 0 && providerIndex == 0) {
await PutBucketAclAsync().ConfigureAwait(false);
}
SetRequestHeader(S3VersionHeader, ApiVersionDate);
if (profileBuffer.GetLength() > 0 && providerIndex == 0) {
buffer.Format("{UserToken}%s", new object [] { profileBuffer.GetValue() });
SetRequestHeader(SecurityTokenHeader, buffer.GetValue());
}
if (encryptionKeyBuffer.GetLength() > 0 && providerIndex == 0) {
buffer.Format("{ProductToken}%s", new object [] { encryptionKeyBuffer.GetValue() });
SetRequestHeader(SecurityTokenHeader, buffer.GetValue());
}
if (endpointHostBuffer.GetLength() > 0 && providerIndex != 2) {
SetRequestHeader(SecurityTokenHeader, endpointHostBuffer.GetValue());
}
DottedNameTokenizer tokenizer = new DottedNameTokenizer();
NameValueEntry entry = null;
// aclBuffer is split on CRLF, skipping empty lines. A line with a colon starts a new header, named
// by the text before the first colon, with the trimmed rest as its value. A line without a colon
// is treated as a continuation: it is trimmed and appended after a space to the previous header.
// For example, "x-a: 1\r\n  2" yields x-a with the value "1 2". Continuation lines that come
// before any header are dropped.
tokenizer.Init(aclBuffer.GetValue(), "\r\n");
tokenizer.SetSkipEmpty(true);

while (tokenizer.HasNext()) {
buffer.Assign(tokenizer.Next());
int colonIndex = buffer.IndexOf(':');
if (colonIndex >= 0) {
entry = new NameValueEntry();
entry.SetNameSegment(buffer.GetValue(), colonIndex);
buffer.RemoveStart(colonIndex + 1);
buffer.Trim();
entry.SetValue(buffer.GetValue());
RequestHeaders.Add(entry);
}
else {
if (entry != null) {
buffer.Trim();
entry.AppendToValue(" ");
entry.AppendToValue(buffer.GetValue());
}
}
}
// For providerIndex 2, when both accountId and encryptionAlgorithmBuffer are non-empty, every
// request header name has AmzHeaderPrefix replaced with GoogHeaderPrefix. This includes the
// headers just parsed.
if (providerIndex == 2 && accountId.GetLength() > 0 && encryptionAlgorithmBuffer.GetLength() > 0) {
for (int i = 0; i < RequestHeaders.Count; i++) {
entry = (NameValueEntry) RequestHeaders[i];
entry.ReplaceName(AmzHeaderPrefix, GoogHeaderPrefix);
}
}
}
}
}
