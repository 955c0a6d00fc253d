/*
 * Reads an S3 ListParts XML result into part objects, and sends bucket-level configuration
 * requests for a client whose state lives in many fields and buffers. ReadPartsAsync reads the
 * object key and owner once. It then walks the children of ListPartsResult, and for each Part
 * element it makes an object with CreateError, fills it through UploadPartAsync and adds it to the
 * list. ResetAsync puts the listed fields and buffers back to defaults and then calls
 * ApplySubresources and ConfigureSigner. CleanupPartsAsync gathers upload ids, either from
 * hostBuffer or from query parameters after GetBucketVersioningAsync, and hands them to
 * ListPartsAsync.
 */
namespace TlsHandshake {
    using System;
    using System.ComponentModel;
    using System.Net.Security;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading.Tasks;
    using Common;
    using Annotations;

    // S3- Amazon Simple Storage.
    internal abstract partial class S3ClientBase<T0, T1, T2> : AsyncXPathNavigator
        where T0 : Credentials
        where T1 : StorageObject
        where T2 : ObjectSummary {
        // Parses the properties of one part.
        private async Task UploadPartAsync(string path, string key, string ownerId, string ownerName, T2 part) {
            // Each value is read only when its child path exists, so a missing element leaves that
            // property untouched by this method. The ETag is stored as the title and LastModified
            // as the prefix.
            if (await ExistsPathAsync(path, "/ETag").ConfigureAwait(false))
                part.SetTitle(GetText());
            if (await ExistsPathAsync(path, "/LastModified").ConfigureAwait(false))
                part.SetPrefix(GetText());
            // Key and owner values come from the enclosing ListPartsResult, so every part of one
            // result gets the same three values. The owner name is stored through SetRegion.
            part.SetKey(key);
            part.SetOwner(ownerId);
            part.SetRegion(ownerName);
            // PartNumber is read as an int and Size as a long, so sizes above int's 2147483647
            // limit are kept.
            if (await ExistsPathAsync(path, "/PartNumber").ConfigureAwait(false))
                part.SetSequence(ReadInt());
            if (await ExistsPathAsync(path, "/Size").ConfigureAwait(false))
                part.SetSize(ReadLong());
        }

        // Parses the parts list.
        private async Task ReadPartsAsync(ObjectList parts, bool collectDetails) {
            string key, ownerId, ownerName;

            // An absent Key or Owner node gives an empty string rather than null, so
            // UploadPartAsync always receives non-null strings.
            key = (await ExistsNodeAsync("/ListPartsResult/Key").ConfigureAwait(false) ? GetText() : "");
            ownerId = (await ExistsNodeAsync("/ListPartsResult/Owner/ID").ConfigureAwait(false) ? GetText() : "");
            ownerName = (await ExistsNodeAsync("/ListPartsResult/Owner/DisplayName").ConfigureAwait(false) ? GetText() : "");
            TextBuffer path = new TextBuffer();
            SetText("/ListPartsResult");
            int count = GetChildCount();
            // Child positions are 1-based: i runs from 1 to count inclusive, so three children
            // give the paths with [1], [2] and [3].
            for (int i = 1; i <= count; i++) {
                path._N2H("/ListPartsResult/[%d]", i);
                SetText(path._3aF());
                if (_Sbf("Part", GetElement()) == 0) {
                    T2 part;
                    
                    part = CreateError();
                    await UploadPartAsync(path._3aF(), key, ownerId, ownerName, part).ConfigureAwait(false);
                    parts.Add(part);
                    // When collectDetails is set, each part is passed field by field to
                    // InitiateMultipartAsync after it is added to the list, so that call sees the
                    // values UploadPartAsync just set.
                    if (collectDetails)
                        await InitiateMultipartAsync(part.GetSequence(), part.GetKey(), part.GetPrefix(), part.GetSize(), part.GetTitle(), part.GetRegion(), part.GetOwner()).ConfigureAwait(false);
                }
            }
        }

        // Resets the client to its defaults.
        private async Task ResetAsync() {
            cannedAclIndex = 0;
            isReady = true;
            isCompleted = false;
            validateBucketNames = false;
            usePathStyle = true;
            // FragmentSize and simpleUploadLimit follow the MultipartThreshold and
            // DefaultSimpleUploadLimit constants rather than numbers written here.
            FragmentSize = MultipartThreshold;
            verifyChecksum = false;
            allowRedirect = false;
            logRequests = false;
            currentPartIndex = -1;
            resumeOffset = -1;
            partNumberCursor = -1;
            resetCounter = 0;
            lastPartNumber = -1;
            mapper._aeD();
            allowMultipart = false;
            SkipExisting = true;
            enableMd5 = true;
            verifySsl = true;
            fileOffset = 0;
            simpleUploadLimit = DefaultSimpleUploadLimit;
            isUnsigned = false;
            forcePathStyle = false;
            allowAnonymous = false;
            // The defaults are two concurrent operations, five retries (set below) and a session
            // timeout of 21600 seconds, which is six hours.
            maxConcurrency = 2;
            sessionTimeoutSeconds = 21600;
            useCompression = false;
            autoRetry = false;
            // UsesRegionalEndpoint is called here, before SetRegion restores the default region
            // further down, so it runs against the region state as it was before the reset.
            UsePathStyle = UsesRegionalEndpoint();
            sendUserAgent = false;
            UseHttps = true;
            accelerateEnabled = false;
            UseVirtualHost = true;
            followRedirects = true;
            accessKeyId = "";
            secretKey = "";
            sessionToken = "";
            userAgent = "";
            maxRetries = 5;
            customEndpoint = "";
            proxyHost = "";
            batchCount = 0;
            cacheTtl = -1L;
            defaultBucket = "";
            resumeParts._aeD();
            GetRequestHeaders().Clear();
            GetQueryParameters().Clear();
            GetResponseHeaders2().Clear();
            SetRegion(GetDefaultRegion());
            keyBuffer._KXf();
            bucketBuffer._KXf();
            hostBuffer._KXf();
            regionBuffer2._KXf();
            regionBuffer._KXf();
            prefixBuffer._KXf();
            requestBuilder._x1B();
            contentHash._KXf();
            BucketName._KXf();
            supabaseProjectBuffer._KXf();
            cloudflareAccountId._KXf();
            contentDisposition._KXf();
            endpointBuffer._KXf();
            serviceNameBuffer._KXf();
            signingBuffer._KXf();
            hostBuffer2._KXf();
            deviceIdBuffer._KXf();
            accountId._KXf();
            proxyBuffer._KXf();
            resumeEnabled = true;
            contentBytes._wAA();
            contentTypeBuffer._KXf();
            contentMd5Buffer._KXf();
            cacheControlBuffer._KXf();
            contentLanguageBuffer._KXf();
            oracleNamespace._KXf();
            encodingBuffer._KXf();
            cacheKeyBuffer._KXf();
            encryptionKeyBuffer._KXf();
            encryptionAlgorithmBuffer._KXf();
            Range._KXf();
            policyBuffer._KXf();
            conditionBuffer._KXf();
            expiryBuffer._KXf();
            lockBuffer._KXf();
            responseContentType._KXf();
            responseExpires._KXf();
            sessionIdBuffer._KXf();
            endpointHostBuffer._KXf();
            headerBuffer._KXf();
            roleArnBuffer._KXf();
            profileBuffer._KXf();
            ownerBuffer._KXf();
            roleBuffer._KXf();
            mimeBuffer._KXf();
            keyPrefixBuffer._KXf();
            signedKeyBuffer._KXf();
            signedSessionBuffer._KXf();
            signedHeaderBuffer._KXf();
            // ApplySubresources and ConfigureSigner run last, after every field and buffer above
            // has been reset, so they work only from the default state.
            ApplySubresources();
            ConfigureSigner();
        }

        // Collects the pending upload ids of a bucket.
        private async Task CleanupPartsAsync(string bucket) {
            TextBuffer ids = new TextBuffer();

            // When this check on regionBuffer2 and bucket holds, the cached hostBuffer,
            // regionBuffer2, resetCounter and resumeParts are reset before the lookup below.
            if ((regionBuffer2._0gC() > 0) && !regionBuffer2._M0G(bucket)) {
                hostBuffer._KXf();
                regionBuffer2._KXf();
                resetCounter = 0;
                resumeParts._aeD();
            }

            if (hostBuffer._0gC() > 0)
                ids._KwI(hostBuffer);
            else {
                contentMd5Buffer._KXf();
                // contentMd5Buffer is reset first, then GetBucketVersioningAsync repeats for as
                // long as the contentMd5Buffer condition holds. Because this is a do-while, it
                // runs at least once.
                do {
                    await GetBucketVersioningAsync().ConfigureAwait(false);
                }
                while (contentMd5Buffer._0gC() > 0);
                for (int i = 0; i < GetQueryParameters().Count; i++) {
                    // Every query parameter is cast to T1, so an entry of any other type throws
                    // InvalidCastException. A version id is taken only from items that pass the
                    // check of their bucket name against bucket.
                    T1 item = (T1) GetQueryParameters()[i];
                    if (_Sbf(item.GetBucketName(), bucket) == 0)
                        ids._kFd(item.GetVersionId());
                }
            }
            // If no ids were gathered, ListPartsAsync is not called and StartByte is set to 0.
            if (ids._0gC() > 0)
                await ListPartsAsync(bucket, ids._3aF()).ConfigureAwait(false);
            else
                StartByte = 0;
        }

        private async Task DeleteObjectAsync(string key) {
            // The key goes to regionBuffer only after RefreshCredentialsAsync completes. If the
            // refresh throws, the object info has already been reset but regionBuffer never
            // receives the key.
            ResetObjectInfo();
            await RefreshCredentialsAsync(key).ConfigureAwait(false);
            regionBuffer._kFd(key);
        }

        // Sets S3 accelerate options.
        private async Task SetAccelerateAsync(bool enabled) {
            TextBuffer url = new TextBuffer();
            TextBuffer body = new TextBuffer();

            // Only provider index 0 handles acceleration. Any other provider returns before any
            // request is sent or any state changes.
            if (providerIndex != 0)
                return;
            EnsureBucketSet();
            ThrowIfDirectoryBucket();
            BuildUrl(BucketName._3aF(), "", false, url);
            SetExtraHeader(AccelerateSubresource, "");
            // The flag becomes a Status of Enabled or Suspended, so disabling sends Suspended
            // rather than removing the configuration.
            body._N2H("<AccelerateConfiguration xmlns=\"http://s3.amazonaws.com/doc/2006-03-01/\"><Status>%s</Status></AccelerateConfiguration>", (enabled ? "Enabled" : "Suspended"));
            await DownloadFileAsync(url._3aF(), 5, body._3aF()).ConfigureAwait(false);
            // accelerateEnabled changes only after the request returns without throwing. Enabling
            // also turns on UseVirtualHost, while disabling leaves it as it was.
            accelerateEnabled = enabled;
            if (accelerateEnabled) UseVirtualHost = true;
        }

        // Sets S3 versioning.
        private async Task SetVersioningAsync(bool enabled) {
            TextBuffer url = new TextBuffer();
            TextBuffer body = new TextBuffer();

            EnsureBucketSet();
            // There is no provider check here. Support is checked through ThrowIfNotSupported with
            // OperationArchive, and no local flag records the result after the request.
            ThrowIfNotSupported(OperationArchive);
            ThrowIfDirectoryBucket();
            BuildUrl(BucketName._3aF(), "", false, url);
            SetExtraHeader(VersioningSubresource, "");
            body._N2H("<VersioningConfiguration xmlns=\"http://s3.amazonaws.com/doc/2006-03-01/\"><Status>%s</Status></VersioningConfiguration>", (enabled ? "Enabled" : "Suspended"));
            await DownloadFileAsync(url._3aF(), 5, body._3aF()).ConfigureAwait(false);
        }
    }

}
