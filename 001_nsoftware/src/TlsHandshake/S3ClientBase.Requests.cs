/*
 * An S3-compatible storage client: it starts async request and listing operations, reads object
 * data from response headers, rebuilds the request query string, works out the signing region and
 * signs requests. Each async entry point copies its arguments into a state-machine struct and
 * starts it, and the work itself runs in that struct. The synchronous helpers share client state,
 * mainly ExtraHeaders (query parameters), RequestHeaders, providerIndex, RegionName and
 * BucketName. SignRequest resolves the region itself and passes ExtraHeaders, which
 * ParseQueryString fills from the URL, to the signer.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake {

    internal abstract partial class S3ClientBase<T0, T1, T2> : AsyncXPathNavigator where T0 : Credentials where T1 : StorageObject where T2 : ObjectSummary {

        /// <summary>
        /// Starts a BucketInfoStateMachine for one bucket. The credentials go into the field named
        /// Result. State -1 marks a machine that has not run yet. Builder.Start runs its first step
        /// on the calling thread, so any work before the first incomplete await finishes before the
        /// Task is returned. The struct is passed by ref so that the builder works on this copy.
        /// </summary>
        private Task CreateAndSendAsync(string bucket, string region, string name, T0 credentials) {
            BucketInfoStateMachine machine = default;
            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.Owner = this;
            machine.BucketName = bucket;
            machine.RegionValue = region;
            machine.BucketNameValue = name;
            machine.Result = credentials;
            machine.State = -1;
            machine.Builder.Start(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Walks every response header and adds to the custom header list those whose names begin
        /// with "x-amz-meta-" (11 characters) or "x-goog-meta-" (12 characters). The prefix lengths
        /// passed to ComparePrefix must match these literals exactly. The full header name, prefix
        /// included, is kept.
        /// </summary>
        private void CollectUserMetadata() {
            ObjectList headers = GetHeaders();
            for (int i = 0; i < headers.Count; i++) {
                Directive header = (Directive)headers[i];
                string name = header.GetName11();
                if (ComparePrefix("x-amz-meta-", name, 11) == 0 || ComparePrefix("x-goog-meta-", name, 12) == 0) {
                    AddCustomHeader(name, header.GetValue());
                }
            }
        }

        /// <summary>
        /// Same launch pattern as the other async entry points. fetchPrefixes is stored unchanged
        /// for the machine to use.
        /// </summary>
        private Task FetchObjectAsync(string prefix, bool fetchPrefixes) {
            FetchObjectMachine machine = default;
            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.Owner = this;
            machine.Prefix = prefix;
            machine.FetchPrefixes = fetchPrefixes;
            machine.State = -1;
            machine.Builder.Start(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Launches an ObjectVersionReader with the response path and the object to fill. The
        /// machine does the work; this method only copies the arguments and starts it.
        /// </summary>
        private Task SendObjectAsync(string responsePath, T1 objectInfo) {
            ObjectVersionReader machine = default;
            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.Owner = this;
            machine.ResponsePath = responsePath;
            machine.ObjectInfo = objectInfo;
            machine.State = -1;
            machine.Builder.Start(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Fills a storage object from the current response headers. The delete flag is true only
        /// when x-amz-delete-marker compares equal to "true". Note the pairings as written: the
        /// ETag header goes to SetContentType, Last-Modified to SetKey, and the storage-class
        /// header (the x-goog one for provider 2) to SetOwnerId.
        /// </summary>
        private void ApplyRequestOptions(string bucket, string versionId, T1 storageObject) {
            storageObject.SetDeleted(CompareText("true", FindHeaderValue("x-amz-delete-marker")) == 0);
            storageObject.SetContentType(FindHeaderValue(HeaderETag));
            storageObject.SetKey(FindHeaderValue(HeaderLastModified));
            storageObject.SetBucketName(bucket);
            storageObject.SetSize(ParseLong(FindHeaderValue(HeaderContentLength)));
            storageObject.SetOwnerId(FindHeaderValue(providerIndex != 2 ? AmzStorageClassHeader : "x-goog-storage-class"));
            // A non-empty versionId argument wins over the version header from the response.
            // Example: versionId "" with a header value "v7" stores "v7".
            storageObject.SetChecksum(LengthOf(versionId) == 0 ? FindHeaderValue(AmzVersionIdHeader) : versionId);
            // With no storage-class header, "STANDARD" is stored, so the owner-id slot is never
            // left empty.
            if (LengthOf(storageObject.GetOwnerId()) == 0) {
                storageObject.SetOwnerId("STANDARD");
            }
        }

        /// <summary>
        /// Launches a PartListReader over the given part list. collectDetails is passed through
        /// unchanged.
        /// </summary>
        private Task SignHeadersAsync(ObjectList parts, bool collectDetails) {
            PartListReader machine = default;
            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.Owner = this;
            machine.Parts = parts;
            machine.CollectDetails = collectDetails;
            machine.State = -1;
            machine.Builder.Start(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Launches an ObjectMetadataLoader. The bucket, the three content header values and the
        /// summary object to fill are all copied into the machine before it starts.
        /// </summary>
        private Task UploadPartAsync(string bucket, string contentType, string cacheControl, string contentEncoding, T2 response) {
            ObjectMetadataLoader machine = default;
            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.Owner = this;
            machine.BucketName = bucket;
            machine.ContentType = contentType;
            machine.CacheControl = cacheControl;
            machine.ContentEncoding = contentEncoding;
            machine.Response = response;
            machine.State = -1;
            machine.Builder.Start(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Launches a PageSyncStateMachine for a key and a byte count. This machine uses the
        /// capitalised field names (Builder, State).
        /// </summary>
        private Task GetByteRangeAsync(string key, long size) {
            PageSyncStateMachine machine = default;
            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.Owner = this;
            machine.Key = key;
            machine.Size = size;
            machine.State = -1;
            machine.Builder.Start(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Same launch pattern, but EntryWriteStateMachine uses lower-case field names (builder,
        /// state). An edit here must use those names.
        /// </summary>
        protected internal Task WriteChunkAsync(string key, int version, bool hasMd5) {
            EntryWriteStateMachine machine = default;
            machine.builder = AsyncTaskMethodBuilder.Create();
            machine.owner = this;
            machine.key = key;
            machine.version = version;
            machine.hasMd5 = hasMd5;
            machine.state = -1;
            machine.builder.Start(ref machine);
            return machine.builder.Task;
        }

        /// <summary>
        /// Guard for operations that need a bucket. An empty BucketName throws MailException with
        /// ErrorNullArgument.
        /// </summary>
        protected internal void EnsureBucketSet() {
            if (BucketName.GetLength() == 0) {
                throw new MailException(ErrorNullArgument, "Bucket must be set before attempting this action.");
            }
        }

        /// <summary>
        /// Launches an ETagUpdateStateMachine with the options buffer.
        /// </summary>
        protected internal override Task CommitChunksAsync(BinaryBuffer options, long length) {
            ETagUpdateStateMachine machine = default;
            machine.builder = AsyncTaskMethodBuilder.Create();
            machine.owner = this;
            machine.options = options;
            machine.state = -1;
            machine.builder.Start(ref machine);
            return machine.builder.Task;
        }

        /// <summary>
        /// Provider 2 names its version query parameter GenerationParam. Every other provider uses
        /// VersionIdParam.
        /// </summary>
        private string GetVersionParamName() {
            if (providerIndex == 2) {
                return GenerationParam;
            }
            return VersionIdParam;
        }

        /// <summary>
        /// Launches a GetObjectStateMachine for one object name.
        /// </summary>
        public Task RemoveObjectAsync(string objectName) {
            GetObjectStateMachine machine = default;
            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.Owner = this;
            machine.ObjectName = objectName;
            machine.State = -1;
            machine.Builder.Start(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Public reset that only delegates to ResetTransferState.
        /// </summary>
        public void Reset() {
            ResetTransferState();
        }

        /// <summary>
        /// Copies metadataHeaders into ExtraHeaders. With skipExisting true, names already in
        /// ExtraHeaders are left alone. With false, every entry goes through SetExtraHeader.
        /// </summary>
        private void CopyHeaders(bool skipExisting) {
            for (int i = 0; i < metadataHeaders.Count; i++) {
                NameValueEntry entry = (NameValueEntry)metadataHeaders[i];
                if (!skipExisting || !ContainsHeader(ExtraHeaders, entry.GetName())) {
                    SetExtraHeader(entry.GetName(), entry.GetValue());
                }
            }
        }

        /// <summary>
        /// Splits the URL's query into ExtraHeaders, then rebuilds result as the URL without the
        /// query plus a new query made from every entry in ExtraHeaders. That includes entries set
        /// before this call. Example: "/k?uploads&amp;partNumber=3" becomes "/k", the entries
        /// ("uploads","") and ("partNumber","3") are set, and the result is
        /// "/k?uploads&amp;partNumber=3" when "uploads" is listed in SubresourceList.
        /// </summary>
        private void ParseQueryString(string url, TextBuffer result) {
            result.SetText(url);
            result.Trim();
            int queryStart = result.IndexOfChar('?');
            if (queryStart > -1) {
                StringList pairs = new StringList();
                CollectPaths(result.Substring(queryStart + 1), "&", pairs);
                // The query is cut off only after its text has been split, because Substring reads
                // from the same buffer.
                result.KeepRange(0, queryStart);
                TextBuffer name = new TextBuffer();
                TextBuffer value = new TextBuffer();
                for (int i = 0; i < pairs.GetCount(); i++) {
                    name.SetText(pairs.Get(i));
                    int separator = name.IndexOfChar('=');
                    // A pair with no '=' or with nothing after it gets an empty value, and its name
                    // ends before the '='. For example, "uploads" gives the name "uploads" and an
                    // empty value.
                    if (separator < 0 || separator >= name.GetLength() - 1) {
                        value.Clear();
                        if (separator > 0) {
                            name.KeepRange(0, separator);
                        }
                    } else {
                        // A pair that starts with '=' but has text after it, such as "=x", has no
                        // name and is dropped.
                        if (separator <= 0) {
                            continue;
                        }
                        value.SetText(name.Substring(separator + 1));
                        name.KeepRange(0, separator);
                    }
                    SetExtraHeader(name.GetText(), value.GetText());
                }
            }
            // For provider 1, every "%7E" in the upload id value is turned back into "~" before
            // the query is rebuilt. The signed and sent query then carries the literal tilde.
            if (providerIndex == 1) {
                int uploadIndex = IndexOfHeader(ExtraHeaders, UploadIdParam);
                if (uploadIndex > -1) {
                    NameValueEntry uploadEntry = (NameValueEntry)ExtraHeaders[uploadIndex];
                    TextBuffer decoded = new TextBuffer();
                    decoded.SetText(uploadEntry.GetValue());
                    decoded.Replace("%7E", "~");
                    uploadEntry.SetValue(decoded.GetText());
                }
            }
            for (int i = 0; i < ExtraHeaders.Count; i++) {
                NameValueEntry entry = (NameValueEntry)ExtraHeaders[i];
                // The first entry is preceded by '?' and later ones by '&'. A URL with no query of
                // its own still gets a '?' if ExtraHeaders holds any entries.
                result.AppendChar(i > 0 ? '&' : '?');
                result.Append(entry.GetName());
                // Names listed in SubresourceList are written bare, with no '=' and no value, even
                // if a value was stored.
                if (SubresourceList.IndexOf(entry.GetName()) < 0) {
                    result.AppendChar('=');
                    result.Append(entry.GetValue());
                }
            }
        }

        /// <summary>
        /// Launches a ComputeContentMd5StateMachine over the first contentLength bytes' worth of
        /// arguments.
        /// </summary>
        private Task WriteBytesAsync(byte[] content, int contentLength) {
            ComputeContentMd5StateMachine machine = default;
            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.Owner = this;
            machine.Content = content;
            machine.ContentLength = contentLength;
            machine.State = -1;
            machine.Builder.Start(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Launches a FinishRequestMachine, which takes no arguments beyond its owner.
        /// </summary>
        private Task FinishRequestAsync() {
            FinishRequestMachine machine = default;
            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.Owner = this;
            machine.State = -1;
            machine.Builder.Start(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Works out the region string used for signing, in priority order: provider 10 always gets
        /// "auto". Next comes a configured RegionName while isReady is false. Then come the
        /// providers that always take RegionName, then region parsing from the host name, and
        /// finally fallbacks.
        /// </summary>
        private void ResolveRegion(string url, TextBuffer region) {
            if (providerIndex == 10) {
                region.SetText("auto");
                return;
            }
            if (!isReady && RegionName.GetLength() > 0) {
                region.SetText(RegionName.GetText());
                return;
            }
            TextBuffer host = new TextBuffer();
            // These providers, and a custom endpoint whose template contains RegionPlaceholder,
            // use RegionName as is. This return skips the empty-region check at the end, so an
            // empty RegionName yields an empty region here.
            if (providerIndex == 2 || providerIndex == ProviderSupabase || providerIndex == ProviderCustom && endpointTemplate.Contains(RegionPlaceholder)) {
                region.SetText(RegionName.GetText());
                return;
            }
            host.SetText(url);
            host.ToLower();
            int index = host.IndexOf("://");
            if (index >= 0) {
                host.RemoveStart(index + 3);
            }
            region.Clear();
            if (host.Contains(AccelerateEndpoint)) {
                region.SetText(RegionName.GetLength() > 0 ? RegionName.GetText() : DefaultRegion);
                return;
            }
            // Global endpoints carry no region in the host, so the provider default from
            // GetDefaultRegion is used.
            if (host.Contains("s3.amazonaws.com") || host.Contains("s3.wasabisys.com")) {
                region.SetText(GetDefaultRegion());
                return;
            }
            // With virtual-host addressing, the leading "bucket." label is removed so the bucket
            // name cannot be taken for a region. It is removed only if the bucket name is followed
            // by a dot.
            if (ShouldUseVirtualHost() && BucketName.GetLength() > 0) {
                index = host.IndexOf(BucketName.GetText());
                if (index >= 0 && host.CharAt(index + BucketName.GetLength()) == '.') {
                    host.RemoveStart(index + BucketName.GetLength() + 1);
                }
            }
            if (providerIndex == 0) {
                // The prefix search for provider 0 runs on a copy cut at the first '/'. Text in
                // the object path therefore cannot match a prefix. The index found also holds for
                // host, because the copy starts at the same character.
                TextBuffer hostName = new TextBuffer();
                hostName.CopyFrom(host);
                index = hostName.IndexOf("/");
                if (index > 0) {
                    hostName.KeepRange(0, index);
                }
                // Removes a known endpoint prefix so the host starts at the region. The added
                // numbers are the prefix lengths: "s3.dualstack." is 13, "s3-website-" and
                // "s3-website." are 11, and "s3-fips-" and "s3-fips." are 8. Order matters,
                // because the plain "s3-" test would also match the longer s3- prefixes. Example:
                // "s3-us-west-2.x/k" becomes "us-west-2.x/k".
                if ((index = hostName.IndexOf("s3.dualstack.")) >= 0) {
                    host.RemoveStart(index + 13);
                } else if ((index = hostName.IndexOf("s3-accesspoint.")) >= 0) {
                    host.RemoveStart(index + ProviderCount);
                } else if ((index = hostName.IndexOf("s3-website-")) >= 0) {
                    host.RemoveStart(index + 11);
                } else if ((index = hostName.IndexOf("s3-website.")) >= 0) {
                    host.RemoveStart(index + 11);
                } else if ((index = hostName.IndexOf("s3-fips-")) >= 0) {
                    host.RemoveStart(index + 8);
                } else if ((index = hostName.IndexOf("s3-fips.")) >= 0) {
                    host.RemoveStart(index + 8);
                } else if ((index = hostName.IndexOf("s3-")) >= 0) {
                    host.RemoveStart(index + 3);
                } else if ((index = hostName.IndexOf("s3express-")) >= 0) {
                    // For an s3express- host, everything up to and including the next dot is
                    // removed.
                    host.RemoveStart(hostName.IndexOfFrom(".", index) + 1);
                }
            }
            if (LengthOf(GetRegionPrefix()) > 0) {
                index = host.IndexOf(GetRegionPrefix());
                if (index >= 0) {
                    host.RemoveStart(index + LengthOf(GetRegionPrefix()));
                }
            }
            // When the provider's endpoint suffix appears after the first character, the text
            // before it becomes the region. For example, "eu-west-1" followed by the suffix gives
            // "eu-west-1". For provider 0, a region beginning with "external-1" is replaced by
            // DefaultRegion.
            if (LengthOf(GetEndpointSuffix(providerIndex)) > 0 && host.IndexOf(GetEndpointSuffix(providerIndex)) > 0) {
                index = host.IndexOf(GetEndpointSuffix(providerIndex));
                host.KeepRange(0, index);
                region.SetText(host.GetText());
                if (providerIndex == 0 && region.StartsWith("external-1")) {
                    region.SetText(DefaultRegion);
                }
            } else {
                // Without a matching suffix, text up to and including "s3." is removed. The label
                // before the first dot becomes the region only if another dot follows. Example:
                // "s3.eu-central-1.example.com" gives "eu-central-1", while "s3.example.com"
                // leaves the region empty for the fallback below.
                if ((index = host.IndexOf("s3.")) >= 0) {
                    host.RemoveStart(index + 3);
                }
                index = host.IndexOfChar('.');
                if (index >= 0 && index != host.LastIndexOf('.')) {
                    host.KeepRange(0, index);
                    region.SetText(host.GetText());
                }
            }
            if (region.GetLength() == 0) {
                region.SetText(RegionName.GetLength() > 0 ? RegionName.GetText() : GetDefaultRegion());
            }
            // Error 202 is raised only when both the parsed host and every fallback give an empty
            // region.
            if (region.GetLength() == 0) {
                throw new MailException(202, "Unable to detect region string to use for signature calculation; please set the Region property.");
            }
        }

        /// <summary>
        /// Sets the Authorization value for the current request. In the provider 2 branch,
        /// encryptionAlgorithmBuffer is sent in GoogProjectIdHeader and accountId becomes the
        /// authorization as is, with no signing. With isUnsigned, no authorization is set at all.
        /// </summary>
        private void SignRequest(int methodIndex, string url) {
            if (providerIndex == 2 && accountId.GetLength() > 0 && encryptionAlgorithmBuffer.GetLength() > 0) {
                SetRequestHeader(GoogProjectIdHeader, encryptionAlgorithmBuffer.GetText());
                base.SetAuthorization(accountId.GetText());
                return;
            }
            if (isUnsigned) {
                return;
            }
            TextBuffer method = new TextBuffer();
            TextBuffer region = new TextBuffer();
            TextBuffer authorization = new TextBuffer();
            WriteHttpMethod(methodIndex, method);
            // The region is resolved before the version check, so ResolveRegion can throw even on
            // the pathBuffer "2" branch, which does not use the region.
            ResolveRegion(url, region);
            ConfigureSigner();
            // A pathBuffer starting with "2" selects BuildAuthorizationHeader, which gets
            // GetUserAgent2 but no region or contentHash. Any other value uses
            // requestBuilder.SignRequest with the resolved region and the current contentHash.
            if (pathBuffer.StartsWith("2")) {
                requestBuilder.BuildAuthorizationHeader(method.GetText(), url, base.GetUserAgent2(), ExtraHeaders, RequestHeaders, authorization);
                base.SetAuthorization(authorization.GetText());
                return;
            }
            requestBuilder.SignRequest(false, method.GetText(), region.GetText(), url, ExtraHeaders, RequestHeaders, contentHash.GetText(), authorization);
            base.SetAuthorization(authorization.GetText());
        }

        /// <summary>
        /// Serialises RequestHeaders as "Name: value" lines, each ending in CrLf, in list order,
        /// and hands the block to SetCookieValue. No headers gives an empty string.
        /// </summary>
        private void BuildHeaderBlock() {
            TextBuffer block = new TextBuffer();
            NameValueEntry entry = null;
            for (int i = 0; i < RequestHeaders.Count; i++) {
                entry = (NameValueEntry)RequestHeaders[i];
                block.Write(entry.GetName());
                block.Write(": ");
                block.Write(entry.GetValue());
                block.Write(CrLf);
            }
            base.SetCookieValue(block.GetText());
        }

        /// <summary>
        /// Launches an UploadBodyStateMachine for one buffer of request body. final is stored
        /// unchanged for the machine.
        /// </summary>
        protected internal override Task WriteBufferAsync(string name, int index, byte[] data, int length, bool final) {
            UploadBodyStateMachine machine = default;
            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.Owner = this;
            machine.Name = name;
            machine.Index = index;
            machine.Data = data;
            machine.Length = length;
            machine.Final = final;
            machine.State = -1;
            machine.Builder.Start(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// The base session is cleared first, then this client's per-request values. The content
        /// hash, the completion flag, the four base text values and express control mode all return
        /// to empty or false.
        /// </summary>
        protected internal override void ClearSession() {
            base.ClearSession();
            contentHash.Clear();
            isCompleted = false;
            base.SetAuthorization("");
            base.SetUserAgent("");
            base.SetCookieValue("");
            base.SetUserAgent2("");
            expressControlMode = false;
        }

        /// <summary>
        /// Launches an ErrorMessageStateMachine over the response text.
        /// </summary>
        protected internal override Task ProcessResponseAsync(TextBuffer response) {
            ErrorMessageStateMachine machine = default;
            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.Owner = this;
            machine.Response = response;
            machine.State = -1;
            machine.Builder.Start(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Launches an ErrorCodeStateMachine, which takes only its owner.
        /// </summary>
        private Task FinalizeAsync() {
            ErrorCodeStateMachine machine = default;
            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.Owner = this;
            machine.State = -1;
            machine.Builder.Start(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// When a key is set and ShouldRedact is true, every occurrence of the key text is replaced
        /// by RedactedText. The length check matters because string.Replace throws on an empty
        /// search string.
        /// </summary>
        protected internal override string BuildAuthorizationHeader(string text) {
            if (keyBuffer.GetLength() > 0 && ShouldRedact()) {
                return text.Replace(keyBuffer.GetText(), RedactedText);
            }
            return text;
        }

        /// <summary>
        /// Virtual launcher; region is copied into the machine along with bucket, prefix and
        /// marker.
        /// </summary>
        public virtual Task CopyObjectAsync(string bucket, string prefix, string marker, string region) {
            CopyObjectMachine2 machine = default;
            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.Owner = this;
            machine.BucketName = bucket;
            machine.Prefix = prefix;
            machine.Marker = marker;
            machine.Region = region;
            machine.State = -1;
            machine.Builder.Start(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Virtual launcher for a FireMetadataListStateMachine with bucket and prefix.
        /// </summary>
        public virtual Task HeadObjectAsync(string bucket, string prefix) {
            FireMetadataListStateMachine machine = default;
            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.Owner = this;
            machine.BucketName = bucket;
            machine.Prefix = prefix;
            machine.State = -1;
            machine.Builder.Start(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Virtual launcher that copies all eleven listing values into a
        /// FireObjectListStateMachine, including the delete and latest flags.
        /// </summary>
        public virtual Task PostObjectAsync(string bucket, string prefix, string key, long size, string contentType, string contentLanguage, string etag, string storageClass, string metadata, bool isDeleted, bool isLatest) {
            FireObjectListStateMachine machine = default;
            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.Owner = this;
            machine.BucketName = bucket;
            machine.Prefix = prefix;
            machine.Key = key;
            machine.Size = size;
            machine.ContentType = contentType;
            machine.ContentLanguage = contentLanguage;
            machine.Etag = etag;
            machine.StorageClass = storageClass;
            machine.Metadata = metadata;
            machine.IsDeleted = isDeleted;
            machine.IsLatest = isLatest;
            machine.State = -1;
            machine.Builder.Start(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Virtual launcher that copies the seven part values into a FirePartListStateMachine.
        /// </summary>
        public virtual Task InitiateMultipartAsync(int partNumber, string uploadId, string key, long size, string contentHash, string checksum, string signature) {
            FirePartListStateMachine machine = default;
            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.Owner = this;
            machine.PartNumber = partNumber;
            machine.UploadId = uploadId;
            machine.Key = key;
            machine.Size = size;
            machine.ContentHash = contentHash;
            machine.Checksum = checksum;
            machine.Signature = signature;
            machine.State = -1;
            machine.Builder.Start(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Virtual launcher for a CompleteMultipartMachine with bucket and prefix.
        /// </summary>
        public virtual Task CompleteMultipartAsync(string bucket, string prefix) {
            CompleteMultipartMachine machine = default;
            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.Owner = this;
            machine.BucketName = bucket;
            machine.Prefix = prefix;
            machine.State = -1;
            machine.Builder.Start(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Nested state-machine structs cannot write base. against the owning client. These
        /// wrappers give them the base-class implementations even where this class overrides them.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        private Task ReadBaseAsync() {
            return base.InterruptAsync();
        }

        [System.Diagnostics.DebuggerHidden]
        private Task WriteBaseAsync() {
            return base.CloseAsync2();
        }

        [System.Diagnostics.DebuggerHidden]
        private Task FlushBaseAsync() {
            return base.ReceiveAsync();
        }

        [System.Diagnostics.DebuggerHidden]
        private Task<string> ReadBaseTextAsync(ConfigEntry entry) {
            return base.HandleRequestAsync(entry);
        }

        /// <summary>
        /// Forwards to base.SetUserAgent as written.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        private void SetBaseKey(string value) {
            base.SetUserAgent(value);
        }

        /// <summary>
        /// Forwards to base.SetUserAgent2 as written.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        private void SetBaseVersion(string value) {
            base.SetUserAgent2(value);
        }

        [System.Diagnostics.DebuggerHidden]
        private void SetBaseMethod(string value) {
            base.NavigateTo(value);
        }

        /// <summary>
        /// A hand-written async state machine. stateIndex -1 means not started or running, 0 means
        /// suspended on awaiter, and -2 means finished. builder completes the Task, and owner is
        /// the client the work runs on.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct ReadSeekStateMachine : IAsyncStateMachine {
            public int stateIndex;
            public AsyncTaskMethodBuilder builder;
            public S3ClientBase<T0, T1, T2> owner;
            private ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter;

            /// <summary>
            /// On resume (state 0), it takes the saved awaiter and clears the field. Otherwise it
            /// starts RunAsync and suspends if that is not finished. Any exception, including one
            /// from GetResult, faults the Task and sets state -2. Success also sets -2 before
            /// SetResult.
            /// </summary>
            void IAsyncStateMachine.MoveNext() {
                try {
                    ConfiguredTaskAwaitable.ConfiguredTaskAwaiter current;
                    if (stateIndex == 0) {
                        current = awaiter;
                        awaiter = default(ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
                        stateIndex = -1;
                    } else {
                        current = RunAsync(owner).ConfigureAwait(false).GetAwaiter();
                        if (!current.IsCompleted) {
                            stateIndex = 0;
                            awaiter = current;
                            builder.AwaitUnsafeOnCompleted(ref current, ref this);
                            return;
                        }
                    }
                    current.GetResult();
                } catch (Exception ex) {
                    stateIndex = -2;
                    builder.SetException(ex);
                    return;
                }
                stateIndex = -2;
                builder.SetResult();
            }

            /// <summary>
            /// Clears contentMd5Buffer, then calls GetBucketVersioningAsync again for as long as
            /// the call leaves text in that buffer. Next it calls PutObjectAsync once per entry of
            /// GetQueryParameters, read as T1, with that entry's bucket name and version id. The
            /// count is read again on each pass.
            /// </summary>
            private static async Task RunAsync(S3ClientBase<T0, T1, T2> client) {
                client.contentMd5Buffer.Clear();
                do {
                    await client.GetBucketVersioningAsync().ConfigureAwait(false);
                } while (client.contentMd5Buffer.GetLength() > 0);
                for (int partIndex = 0; partIndex < client.GetQueryParameters().Count; partIndex++) {
                    T1 item = (T1)client.GetQueryParameters()[partIndex];
                    try {
                        await client.PutObjectAsync(item.GetBucketName(), item.GetVersionId()).ConfigureAwait(false);
                    } catch (MailException) {
                    }
                }
            }

            /// <summary>
            /// Hands the boxed machine to the builder, as IAsyncStateMachine requires.
            /// </summary>
            [System.Diagnostics.DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
                builder.SetStateMachine(stateMachine);
            }
        }

        [StructLayout(LayoutKind.Auto)]
        private partial struct AssumeRoleStateMachine : IAsyncStateMachine {
            /// <summary>
            /// Laid out like the other machines: a step index, the builder that completes the Task,
            /// and the owning client. The private fields carry values from one step to the next.
            /// </summary>
            public int StepIndex;
            public AsyncTaskMethodBuilder MethodBuilder;
            public S3ClientBase<T0, T1, T2> Owner;
            private TextBuffer buffer;
            private RedactingLogger signer;
            private DocumentLoader headers;
            private TextBuffer payload;
            private ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter;
        }
    }
}
