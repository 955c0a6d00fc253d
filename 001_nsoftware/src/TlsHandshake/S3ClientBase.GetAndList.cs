/*
 * Implements the object and bucket read operations of a generic S3-style client, built on shared
 * request helpers and shared instance buffers. Each object operation first checks that a bucket is
 * set and the name is valid, then builds a URL, sets optional headers, sends the request and
 * stores results from the response. Transfer state is reset in a finally block, so it is cleared
 * even when a request throws. Listing parts and buckets loops or pages using a marker or
 * continuation token that is kept between calls.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake {
internal abstract partial class S3ClientBase<T0, T1, T2> : AsyncXPathNavigator where T0 : Credentials where T1 : StorageObject where T2 : ObjectSummary {

internal async Task GetObjectAsync(string objectName) {
EnsureBucketSet();
ValidateArgument(objectName, "ObjectName must be specified when calling this method", true);
TextBuffer url = new TextBuffer();
TextBuffer range = new TextBuffer();
BuildBaseUrl(BucketName.GetString(), objectName, url);
SetHeaderIfNotEmpty(GetVersionParamName(), ownerBuffer.GetString());
// Wraps the value in double quotes unless it is empty, "*", or already starts or ends with a
// quote; for example abc becomes "abc".
if (proxyBuffer.Length() > 0 && !proxyBuffer.IsEqual("*") && !proxyBuffer.StartsWith("\"") && !proxyBuffer.EndsWith("\"")) {
proxyBuffer.SetValue("\"" + proxyBuffer.GetString() + "\"");
}
SetRequestHeaderIfNotEmpty("If-Match", proxyBuffer.GetString());
BuildRangeHeader(range);
SetRequestHeaderIfNotEmpty("Range", range.GetString());
// The finally block clears transfer state even if the retried request fails; pending content is
// processed only after a successful request.
try {
ResumeDownloadIfNeeded(true);
BeginDownload(true);
await RetryOperationAsync(url.GetString(), 1, "", false).ConfigureAwait(false);
} finally {
ResetTransferState();
}
await ProcessPendingAsync(contentBytes, true).ConfigureAwait(false);
deviceIdBuffer.SetValue(FindHeaderValue("ETag"));
endpointBuffer.SetValue(FindHeaderValue("Content-Range"));
// A Content-Range of "bytes 0-99/200" is kept as "0-99/200", because start + 6 drops the
// six-character "bytes " prefix and anything before it.
if (endpointBuffer.Length() > 0) {
int start = endpointBuffer.IndexOf("bytes ");
if (start >= 0) {
endpointBuffer.RemoveFirst(start + 6);
}
}
}

internal async Task GetObjectInfoAsync(string objectName) {
EnsureBucketSet();
ValidateArgument(objectName, "ObjectName must be specified when calling this method", true);
T1 descriptor = CreateResponse();
await ApplyRegionAsync(objectName, ownerBuffer.GetString(), descriptor).ConfigureAwait(false);
GetQueryParameters().Clear();
GetQueryParameters().Add(descriptor);
// Clearing first means only metadata collected for this object is reported by the loop below, one
// HeadObjectAsync call per header.
customHeaders.Clear();
CollectUserMetadata();
await PostObjectAsync(BucketName.GetString(), descriptor.GetBucketName(), descriptor.GetKey(), descriptor.GetSize(), descriptor.GetContentType(), descriptor.GetStorageClass(), descriptor.GetETag(), descriptor.GetVersionId(), descriptor.GetChecksum(), descriptor.IsActive(), descriptor.IsDeleted()).ConfigureAwait(false);
for (int partIndex = 0; partIndex < customHeaders.Count; partIndex++) {
MetadataHeader header = (MetadataHeader)customHeaders[partIndex];
await HeadObjectAsync(header.GetName(), header.GetValue()).ConfigureAwait(false);
}
}

internal async Task GetObjectTorrentAsync(string objectName) {
EnsureBucketSet();
ValidateArgument(objectName, "ObjectName must be specified when calling this method", true);
TextBuffer url = new TextBuffer();
BuildBaseUrl(BucketName.GetString(), objectName, url);
try {
SetExtraHeader("torrent", "");
BeginDownload(false);
await DownloadFileAsync(url.GetString(), 1, "").ConfigureAwait(false);
} finally {
ResetTransferState();
}
// With neither a Source nor an InputStream to write to, the downloaded data is read into
// contentBytes.
if (Source.Length() == 0 && InputStream == null) {
ReadSourceInto(contentBytes);
}
}

internal async Task ListPartsAsync(string objectName, string uploadId) {
EnsureBucketSet();
ValidateArgument(objectName, "ObjectName must be specified when calling this method.", true);
ValidateNonEmpty(uploadId, "UploadId must be specified when calling this method.");
hostBuffer.SetValue(uploadId);
regionBuffer2.SetValue(objectName);
Common.ObjectList parts = new Common.ObjectList();
TextBuffer marker = new TextBuffer();
// Each call can set the marker, so the loop keeps requesting pages until it comes back empty and
// every part is in parts.
do {
await SendWithRetryAsync(objectName, uploadId, -1, false, parts, marker).ConfigureAwait(false);
} while (marker.Length() > 0);
// resumeParts is rebuilt only for these two provider values; for the others it is left as it was.
bool keepParts = providerIndex == OperationSync || providerIndex == OperationArchive;
if (keepParts) {
resumeParts.Clear();
}
long totalSize = 0L;
int lastPart = 0;
for (int i = 0; i < parts.Count; i++) {
T2 part = (T2)parts[i];
totalSize += part.GetSize();
if (part.GetSequence() > lastPart) {
lastPart = part.GetSequence();
}
if (keepParts) {
// Stored as "sequence;title" with surrounding quotes trimmed, for example part 3 with title
// "\"abc\"" gives "3;abc".
resumeParts.Add(part.GetSequence().ToString() + ";" + StringUtil.TrimChars(part.GetTitle(), new char[] { '"' }));
}
}
// Parts of sizes 5 and 7 with sequences 1 and 2 give StartByte 12 and resetCounter 3; an empty
// list gives 0 and 1.
StartByte = totalSize;
resetCounter = lastPart + 1;
}

internal async Task InitializeAsync() {
await WriteBaseAsync().ConfigureAwait(false);
if (credentials != null) {
await credentials.CloseAsync2().ConfigureAwait(false);
}
}

internal async Task ListBucketsAsync() {
// Provider settings are checked before any request is built, each failure throwing a MailException
// with code 202.
if (providerIndex == ProviderCustom && endpointTemplate.Length() == 0) {
throw new MailException(202, "The URL configuration setting must be set when the custom service provider is selected.");
}
if (providerIndex == 8 && oracleNamespace.Length() == 0) {
throw new MailException(202, "The OracleNamespace configuration setting must be set before any requests can be made.");
}
if (providerIndex == OperationSync && cloudflareAccountId.Length() == 0) {
throw new MailException(202, "The CloudflareAccountID configuration setting must be set before any requests can be made.");
}
if (providerIndex == ProviderSupabase && endpointTemplate.Length() == 0) {
throw new MailException(202, "The URL configuration setting must be set to the Supabase project S3 endpoint (e.g. https://<project-ref>.supabase.co/storage/v1/s3).");
}
TextBuffer requestBuffer = new TextBuffer();
// Directory buckets are switched off for the general listing and restored in the finally block,
// even if the request throws.
bool savedFlag = directoryBucketsEnabled;
try {
directoryBucketsEnabled = false;
// Paging parameters are sent only for these provider values.
if (providerIndex == 0 || providerIndex == OperationSync || providerIndex == 1 || providerIndex == 3 || providerIndex == OperationRestore) {
SetExtraHeaderIfInt(lastPartNumber > 0, MaxBucketsParam, lastPartNumber);
SetExtraHeaderIf(contentLanguageBuffer.Length() > 0, ContinuationTokenParam, contentLanguageBuffer.GetString());
}
BuildBaseUrl("", "", requestBuffer);
await DownloadFileAsync(requestBuffer.GetString(), 1, "").ConfigureAwait(false);
// The token here is still the one sent with this request, so headers are kept only when
// AccumulatePages is on and a token was sent.
if (!AccumulatePages || contentLanguageBuffer.Length() == 0) {
GetRequestHeaders().Clear();
}
await GetBucketTaggingAsync().ConfigureAwait(false);
// Stores the next continuation token, or clears it, so a later call fetches the next page or
// starts over.
if (await ExistsAsync("/ListAllMyBucketsResult/ContinuationToken").ConfigureAwait(false)) {
SetText("/ListAllMyBucketsResult/ContinuationToken");
contentLanguageBuffer.SetValue(GetText());
} else {
contentLanguageBuffer.Clear();
}
} finally {
directoryBucketsEnabled = savedFlag;
}
// When directory buckets were enabled, a second request lists them after express mode is reset.
if (directoryBucketsEnabled) {
ResetExpressMode();
BuildBaseUrl("", "", requestBuffer);
SetExtraHeaderInt("max-directory-buckets", MaxRetryMillis);
await DownloadFileAsync(requestBuffer.GetString(), 1, "").ConfigureAwait(false);
await GetBucketLifecycleAsync().ConfigureAwait(false);
}
}

internal async Task EnsureConnectedAsync() {
EnsureBucketSet();
await WaitForRetryAsync(1).ConfigureAwait(false);
}

internal async Task ListVersionsAsync() {
EnsureBucketSet();
// A directory bucket is passed to ThrowIfDirectoryBucket only when path-style addressing is in
// use.
if (IsDirectoryBucket(BucketName) && UsePathStyle) {
ThrowIfDirectoryBucket();
}
await WaitForRetryAsync(0).ConfigureAwait(false);
}
}
}
