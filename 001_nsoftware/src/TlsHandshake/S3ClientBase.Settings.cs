/*
 * Answers configuration reads and writes addressed by key name, and sends two server-side copy
 * requests that use several of those stored settings. GetSettingAsync tests the entry's key
 * against a long chain of names: when IsFlag is true the matching branch returns the current value
 * as text, otherwise it stores the entry's value in a field, a text buffer or a setter and the
 * method returns an empty string. CopyObjectAsync and UploadPartCopyAsync each build a request URL
 * and a copy-source path, add provider-dependent headers, send through DownloadFileAsync and then
 * await FinalizeAsync. Values written here, such as headerBuffer, ownerBuffer, signingBuffer and
 * enableMd5, are what the copy methods later read.
 */
using System;
using System.Threading.Tasks;
using System.Globalization;

namespace TlsHandshake {
    internal abstract partial class S3ClientBase<T0, T1, T2> : AsyncXPathNavigator where T0 : Credentials where T1 : StorageObject where T2 : ObjectSummary {
        /// <summary>
        /// Dispatches one ConfigEntry by key. Most keys are read/write pairs, where IsFlag true
        /// returns the value and false assigns it. Boolean fields come back as "True" or "False",
        /// and the bool + "" form gives the same text. Keys tested with "&amp;&amp; IsFlag()" are
        /// read-only. A non-flag entry for one of those keys fails its test, matches no later key
        /// (barring an SSO key), and ends in ReadBaseTextAsync rather than being ignored. Every
        /// write branch, and every index branch whose index is out of range, drops to the final
        /// return "".
        /// </summary>
        private async global::System.Threading.Tasks.Task<string> GetSettingAsync(ConfigEntry options) {
            // For this key a read returns GetRegion, while a write awaits ListObjectsAsync with
            // the value instead of storing it.
            if (options.KeyEquals("AWSProfile") == true) {
                if (options.IsFlag() == true) {
                    return GetRegion();
                } else {
                    await ListObjectsAsync(options.GetValue()).ConfigureAwait(false);
                }
            } else if (options.KeyEquals("AWSProfileDir") == true) {
                if (options.IsFlag() == true) {
                    return prefixBuffer.GetText();
                } else {
                    SetBucket(options.GetValue());
                }
            } else if (options.KeyEquals("ListAWSProfiles") == true) {
                // ListProfilesAsync fills profileList, which is then read as consecutive pairs.
                StringList profileList = new StringList();
                await requestBuilder.ListProfilesAsync(options.GetRawValue(), profileList).ConfigureAwait(false);
                string result = "";
                // The loop steps by two and keeps the second item of each pair only when the first
                // is empty, ending each kept item with CRLF. For example ["", "a", "x", "b", "",
                // "c"] yields "a\r\nc\r\n". An empty list yields "".
                for (int i = 0; i < profileList.GetCount(); i += 2) {
                    if (profileList.Get(i).Length == 0) {
                        result += profileList.Get(i + 1) + "\r\n";
                    }
                }
                return result;
            } else if (options.KeyEquals("AutoDetectSigningRegion") == true) {
                if (options.IsFlag() == true) {
                    // A read returns the current isReady flag, and a write replaces it with the
                    // entry's boolean.
                    return isReady ? "True" : "False";
                } else {
                    isReady = options.GetBool();
                }
            } else if (options.KeyEquals("CloudflareAccountID") == true) {
                if (options.IsFlag() == true) {
                    return GetSecretKey();
                } else {
                    SetSecretKey(options.GetValue());
                }
            } else if (options.KeyEquals("ContentDisposition") == true) {
                if (options.IsFlag() == true) {
                    return GetSessionToken();
                } else {
                    SetSessionToken(options.GetValue());
                }
            } else if (options.KeyEquals("ContentRange") == true && options.IsFlag() == true) {
                return endpointBuffer.GetText();
            } else if (options.KeyEquals("ContentType") == true) {
                if (options.IsFlag() == true) {
                    return GetServiceName();
                } else {
                    SetServiceName(options.GetValue());
                }
            } else if (options.KeyEquals("CopyPartRange") == true) {
                if (options.IsFlag() == true) {
                    // The null-coalesce means a buffer that was never set is reported as "" rather
                    // than null. This same buffer is sent later as the x-amz-copy-source-range
                    // header in UploadPartCopyAsync.
                    return signingBuffer.GetText() ?? "";
                } else {
                    signingBuffer.SetText(options.GetValue());
                }
            } else if (options.KeyEquals("CustomHTTPMethod") == true) {
                if (options.IsFlag() == true) {
                    return hostBuffer2.GetText();
                } else {
                    hostBuffer2.SetText(options.GetValue());
                }
            } else if (options.KeyEquals("EnableTransferAcceleration") == true) {
                if (options.IsFlag() == true) {
                    // A read of this key awaits ValidateEndpointAsync and reports its result, and
                    // a write awaits SetUseHttpsAsync. Both sides run asynchronous work instead of
                    // touching a plain field.
                    return await ValidateEndpointAsync().ConfigureAwait(false) ? "True" : "False";
                } else {
                    await SetUseHttpsAsync(options.GetBool()).ConfigureAwait(false);
                }
            } else if (options.KeyEquals("EnforceBucketNameRestrictions") == true) {
                if (options.IsFlag() == true) {
                    return validateBucketNames ? "True" : "False";
                } else {
                    validateBucketNames = options.GetBool();
                }
            } else if (options.KeyEquals("ETag") == true && options.IsFlag() == true) {
                return deviceIdBuffer.GetText();
            } else if (options.KeyEquals("ForceDeleteNonEmptyBuckets") == true) {
                if (options.IsFlag() == true) {
                    // bool + "" formats through bool.ToString, so the result is "True" or "False",
                    // the same as the ternary branches.
                    return usePathStyle+"";
                } else {
                    usePathStyle = options.GetBool();
                }
            } else if (options.KeyEquals("FragmentSize") == true) {
                if (options.IsFlag() == true) {
                    return GetFragmentSize()+"";
                } else {
                    // The integer goes through SetFragmentSize rather than a direct field
                    // assignment, so any checks inside that setter apply.
                    SetFragmentSize(options.GetInt());
                }
            } else if (options.KeyEquals("IfMatch") == true) {
                if (options.IsFlag() == true) {
                    return proxyBuffer.GetText();
                } else {
                    proxyBuffer.SetText(options.GetValue());
                }
            } else if (options.KeyEquals("OverwriteRemote") == true) {
                if (options.IsFlag() == true) {
                    return resumeEnabled ? "True" : "False";
                } else {
                    resumeEnabled = options.GetBool();
                }
            } else if (options.KeyEquals("IncludeContentMD5") == true) {
                if (options.IsFlag() == true) {
                    return verifyChecksum ? "True" : "False";
                } else {
                    verifyChecksum = options.GetBool();
                }
            } else if (options.KeyEquals("IncludeObjectMD5") == true) {
                if (options.IsFlag() == true) {
                    return allowRedirect ? "True" : "False";
                } else {
                    allowRedirect = options.GetBool();
                }
            } else if (options.KeyEquals("IncludePartMD5") == true) {
                if (options.IsFlag() == true) {
                    return logRequests ? "True" : "False";
                } else {
                    logRequests = options.GetBool();
                }
            } else if (options.KeyEquals("LastCanonicalRequest") == true && options.IsFlag() == true) {
                // These read-only keys expose the canonical request and string-to-sign last
                // recorded by requestBuilder. Nothing here resets them, so they reflect the most
                // recent signing call.
                return requestBuilder.GetLastCanonicalRequest();
            } else if (options.KeyEquals("LastPartInfo") == true && options.IsFlag() == true) {
                return defaultBucket;
            } else if (options.KeyEquals("LastStringToSign") == true && options.IsFlag() == true) {
                return requestBuilder.GetLastStringToSign();
            } else if (options.KeyEquals("MaxObjects") == true) {
                if (options.IsFlag() == true) {
                    return resumeOffset + "";
                } else {
                    // This integer is stored as given, with no range check at this point.
                    resumeOffset = options.GetInt();
                }
            } else if (options.KeyEquals("MaxParts") == true) {
                if (options.IsFlag() == true) {
                    return partNumberCursor + "";
                } else {
                    partNumberCursor = options.GetInt();
                }
            } else if (options.KeyEquals("MaxBuckets") == true) {
                if (options.IsFlag() == true) {
                    return lastPartNumber + "";
                } else {
                    lastPartNumber = options.GetInt();
                }
            } else if (options.KeyEquals("BucketMarker") == true) {
                if (options.IsFlag() == true) {
                    return contentLanguageBuffer.GetText();
                } else {
                    contentLanguageBuffer.SetText(options.GetValue());
                }
            } else if (options.KeyEquals("BucketRegion") == true && options.IsFlag() == true) {
                // GetIndex selects one element of GetHeaders. An index below zero or at or beyond
                // Count throws MailException 605. With three headers, index 3 throws and index 2
                // returns the last element's client secret.
                int index = options.GetIndex();
                if (index < 0 || index >= GetHeaders().Count) {
                    throw new MailException(605, "Invalid index.");
                }
                // The element is cast to the class's T0 type parameter before GetClientSecret is
                // called.
                return ((T0)GetHeaders()[index]).GetClientSecret();
            } else if (options.KeyEquals("OracleNamespace") == true) {
                if (options.IsFlag() == true) {
                    return GetStorageClass();
                } else {
                    SetStorageClass(options.GetValue());
                }
            } else if (options.KeyEquals("PartInfoCount") == true) {
                if (options.IsFlag() == true) {
                    return resumeParts.GetCount() + "";
                } else {
                    // Writing this key resizes resumeParts through SetCount, which sets how many
                    // indexes the PartInfo key will accept.
                    resumeParts.SetCount(options.GetInt());
                }
            } else if (options.KeyEquals("PartInfo") == true) {
                // The index must fall inside resumeParts' current count. Otherwise both a read and
                // a write do nothing and the method returns "", with no exception, unlike the
                // BucketRegion branch.
                int partIndex = options.GetIndex();
                if (partIndex >= 0 && partIndex < resumeParts.GetCount()) {
                    if (options.IsFlag() == true) {
                        return resumeParts.Get(partIndex);
                    } else {
                        // The raw value is stored, not the GetValue form, so whatever processing
                        // GetValue applies is skipped here.
                        resumeParts.Set(partIndex, options.GetRawValue());
                    }
                }
            } else if (options.KeyEquals("PrefixCount") == true && options.IsFlag() == true) {
                return mapper.GetCount() + "";
            } else if (options.KeyEquals("Prefix") == true && options.IsFlag() == true) {
                // An out-of-range prefix index returns "" instead of throwing. Callers can use
                // PrefixCount first to learn the valid range, 0 to count-1.
                int prefixIndex = options.GetIndex();
                if (prefixIndex >= 0 && prefixIndex < mapper.GetCount()) {
                    return mapper.Get(prefixIndex);
                }
            } else if (options.KeyEquals("ProductToken") == true) {
                if (options.IsFlag() == true) {
                    return encryptionKeyBuffer.GetText();
                } else {
                    encryptionKeyBuffer.SetText(options.GetValue());
                }
            } else if (options.KeyEquals("Region") == true) {
                if (options.IsFlag() == true) {
                    return GetRegionOverride();
                } else {
                    // A read returns GetRegionOverride, but a write goes through SetRegion, so the
                    // value read back depends on how those two members relate.
                    SetRegion(options.GetValue());
                }
            } else if (options.KeyEquals("ResponseCacheControl") == true) {
                if (options.IsFlag() == true) {
                    return policyBuffer.GetText();
                } else {
                    policyBuffer.SetText(options.GetValue());
                }
            } else if (options.KeyEquals("ResponseContentDisposition") == true) {
                if (options.IsFlag() == true) {
                    return conditionBuffer.GetText();
                } else {
                    conditionBuffer.SetText(options.GetValue());
                }
            } else if (options.KeyEquals("ResponseContentEncoding") == true) {
                if (options.IsFlag() == true) {
                    return expiryBuffer.GetText();
                } else {
                    expiryBuffer.SetText(options.GetValue());
                }
            } else if (options.KeyEquals("ResponseContentLanguage") == true) {
                if (options.IsFlag() == true) {
                    return lockBuffer.GetText();
                } else {
                    lockBuffer.SetText(options.GetValue());
                }
            } else if (options.KeyEquals("ResponseContentType") == true) {
                if (options.IsFlag() == true) {
                    return responseContentType.GetText();
                } else {
                    responseContentType.SetText(options.GetValue());
                }
            } else if (options.KeyEquals("ResponseExpires") == true) {
                if (options.IsFlag() == true) {
                    return responseExpires.GetText();
                } else {
                    responseExpires.SetText(options.GetValue());
                }
            } else if (options.KeyEquals("ResumableUploadState") == true) {
                if (options.IsFlag() == true) {
                    return GetResumeState();
                } else {
                    // SetResumeState receives the whole text value, and GetResumeState produces
                    // the text a later write can pass back.
                    SetResumeState(options.GetValue());
                }
            } else if (options.KeyEquals("SendObjectACLs") == true) {
                if (options.IsFlag() == true) {
                    return enableMd5 ? "True" : "False";
                } else {
                    enableMd5 = options.GetBool();
                }
            } else if (options.KeyEquals("SessionToken") == true) {
                if (options.IsFlag() == true) {
                    return endpointHostBuffer.GetText();
                } else {
                    endpointHostBuffer.SetText(options.GetValue());
                }
            } else if (options.KeyEquals("SignatureVersion") == true) {
                if (options.IsFlag() == true) {
                    return pathBuffer.GetText();
                } else {
                    pathBuffer.SetText(options.GetValue());
                }
            } else if (options.KeyEquals("SignCustomRequest") == true) {
                if (options.IsFlag() == true) {
                    return verifySsl ? "True" : "False";
                } else {
                    verifySsl = options.GetBool();
                }
            } else if (options.KeyEquals("SigningTime") == true) {
                if (options.IsFlag() == true) {
                    return fileOffset+"";
                } else {
                    fileOffset = options.GetLong();
                }
            } else if (options.KeyEquals("SimpleUploadLimit") == true) {
                if (options.IsFlag() == true) {
                    return GetSimpleUploadLimit()+"";
                } else {
                    SetSimpleUploadLimit(options.GetLong());
                }
            } else if (options.KeyEquals("StorageClass") == true) {
                if (options.IsFlag() == true) {
                    return headerBuffer.GetText();
                } else {
                    // A value whose first character is a digit is rejected with MailException 202,
                    // so numeric codes are refused. An empty value passes the check, because the
                    // Length test comes first.
                    if (options.GetValue().Length > 0 && options.GetValue()[0] >= '0' && options.GetValue()[0] <= '9') {
                        throw new MailException(202, "Invalid StorageClass value, must be set to a StorageClass name");
                    }
                    // The value is trimmed and then lower-cased when providerIndex is 7, or
                    // upper-cased otherwise, using the invariant culture so the result does not
                    // depend on the machine's locale. For example, " Standard " becomes "standard"
                    // or "STANDARD". CopyObjectAsync sends this buffer as the storage-class
                    // header, except for provider 7.
                    if (providerIndex == 7) {
                        headerBuffer.SetText(options.GetValue().Trim().ToLower(CultureInfo.InvariantCulture));
                    } else {
                        headerBuffer.SetText(options.GetValue().Trim().ToUpper(CultureInfo.InvariantCulture));
                    }
                }
            } else if (options.KeyEquals("StorePrefixList") == true) {
                if (options.IsFlag() == true) {
                    return GetForcePathStyle() ? "True" : "False";
                } else {
                    SetForcePathStyle(options.GetBool());
                }
            } else if (options.KeyEquals("URL") || options.KeyEquals("ServiceProviderURL")) {
                if (options.IsFlag() == true) {
                    return GetBaseUrl();
                } else {
                    SetBaseUrl(options.GetValue());
                }
            } else if (options.KeyEquals("SupabaseProjectId") == true) {
                if (options.IsFlag() == true) {
                    return GetSupabaseProject();
                } else {
                    SetSupabaseProject(options.GetValue());
                }
            } else if (options.KeyEquals("UseEC2RoleCreds") || options.KeyEquals("UseEC2RoleCredentials")) {
                if (options.IsFlag() == true) {
                    return allowAnonymous ? "True" : "False";
                } else {
                    allowAnonymous = options.GetBool();
                }
            } else if (options.KeyEquals("UseECSRoleCreds") || options.KeyEquals("UseECSRoleCredentials")) {
                if (options.IsFlag() == true) {
                    return useCompression ? "True" : "False";
                } else {
                    useCompression = options.GetBool();
                }
            } else if (options.KeyEquals("UseAnonymousAuthentication") == true) {
                if (options.IsFlag() == true) {
                    return isUnsigned ? "True" : "False";
                } else {
                    isUnsigned = options.GetBool();
                }
            } else if (options.KeyEquals("UseFirewallForEC2CredsRetrieval") == true) {
                if (options.IsFlag() == true) {
                    return autoRetry ? "True" : "False";
                } else {
                    autoRetry = options.GetBool();
                }
            } else if (options.KeyEquals("IMDSVersion") == true) {
                if (options.IsFlag() == true) {
                    return maxConcurrency+"";
                } else {
                    maxConcurrency = options.GetInt();
                }
            } else if (options.KeyEquals("IMDSv2SessionTokenDuration") == true) {
                if (options.IsFlag() == true) {
                    return sessionTimeoutSeconds + "";
                } else {
                    sessionTimeoutSeconds = options.GetLong();
                }
            } else if (options.KeyEquals("UseLegacyListObjectsAPI") == true) {
                if (options.IsFlag() == true) {
                    // This branch goes through the UsePathStyle property, which is a separate
                    // member from the usePathStyle field used by the ForceDeleteNonEmptyBuckets
                    // branch.
                    return UsePathStyle ? "True" : "False";
                } else {
                    UsePathStyle = options.GetBool();
                }
            } else if (options.KeyEquals("UseServerSideEncryption") == true) {
                if (options.IsFlag() == true) {
                    return GetSendUserAgent() ? "True" : "False";
                } else {
                    SetSendUserAgent(options.GetBool());
                }
            } else if (options.KeyEquals("UserToken") == true) {
                if (options.IsFlag() == true) {
                    return profileBuffer.GetText();
                } else {
                    profileBuffer.SetText(options.GetValue());
                }
            } else if (options.KeyEquals("UseTransferAcceleration") == true) {
                if (options.IsFlag() == true) {
                    // A read reports accelerateEnabled, while a write calls SetVirtualHosting.
                    // Whether a write changes what a later read returns depends on that setter.
                    return accelerateEnabled ? "True" : "False";
                } else {
                    SetVirtualHosting(options.GetBool());
                }
            } else if (options.KeyEquals("UseVirtualHosting") == true) {
                if (options.IsFlag() == true) {
                    return GetAllowSignedUrls() ? "True" : "False";
                } else {
                    SetAllowSignedUrls(options.GetBool());
                }
            } else if (options.KeyEquals("EncodeSlashInObjectName") == true) {
                if (options.IsFlag() == true) {
                    return followRedirects ? "True" : "False";
                } else {
                    followRedirects = options.GetBool();
                }
            } else if (options.KeyEquals("AccessPolicyBody") == true) {
                if (options.IsFlag() == true) {
                    return bucketBuffer.GetText();
                } else {
                    bucketBuffer.SetText(options.GetValue());
                }
            } else if (options.KeyEquals("AssumeRoleARN") == true) {
                if (options.IsFlag() == true) {
                    return mimeBuffer.GetText();
                } else {
                    mimeBuffer.SetText(options.GetValue());
                }
            } else if (options.KeyEquals("AssumeRoleSessionName") == true) {
                if (options.IsFlag() == true) {
                    return keyPrefixBuffer.GetText();
                } else {
                    keyPrefixBuffer.SetText(options.GetValue());
                }
            } else if (options.KeyEquals("AssumeRoleDuration") == true) {
                if (options.IsFlag() == true) {
                    return batchCount + "";
                } else {
                    batchCount = options.GetInt();
                }
            } else if (options.KeyEquals("AssumeRolePrincipalARN") == true) {
                if (options.IsFlag() == true) {
                    // The following keys store and return raw strings directly in fields, with no
                    // trimming or validation. A read returns whatever was last assigned, which may
                    // be null if the field was never set.
                    return accessKeyId;
                } else {
                    accessKeyId = options.GetRawValue();
                }
            } else if (options.KeyEquals("AssumeRoleSAMLAssertion") == true) {
                if (options.IsFlag() == true) {
                    return secretKey;
                } else {
                    secretKey = options.GetRawValue();
                }
            } else if (options.KeyEquals("ADFSSTSEndpoint") == true) {
                if (options.IsFlag() == true) {
                    return sessionToken;
                } else {
                    sessionToken = options.GetRawValue();
                }
            } else if (options.KeyEquals("ADFSRelyingParty") == true) {
                if (options.IsFlag() == true) {
                    return userAgent;
                } else {
                    userAgent = options.GetRawValue();
                }
            } else if (options.KeyEquals("ADFSAuthScheme") == true) {
                if (options.IsFlag() == true) {
                    return maxRetries + "";
                } else {
                    // The integer is taken as given, so negative or zero values are stored
                    // unchanged.
                    maxRetries = options.GetInt();
                }
            } else if (options.KeyEquals("ADFSUser") == true) {
                if (options.IsFlag() == true) {
                    return customEndpoint;
                } else {
                    customEndpoint = options.GetRawValue();
                }
            } else if (options.KeyEquals("ADFSPassword") == true) {
                if (options.IsFlag() == true) {
                    return proxyHost;
                } else {
                    proxyHost = options.GetRawValue();
                }
            } else if (options.KeyEquals("UseDirectoryBuckets") == true) {
                if (options.IsFlag() == true) {
                    return directoryBucketsEnabled+"";
                } else {
                    directoryBucketsEnabled = options.GetBool();
                }
            } else if (SsoConfig.IsSsoKey(options)) {
                if (options.IsFlag() == true) {
                    return objectInfo.AccessSetting(options);
                } else {
                    // The configured state is captured before the write so the code can tell
                    // whether this particular write turned the SSO setup off.
                    bool wasConfigured = objectInfo.IsConfigured();
                    string value = objectInfo.AccessSetting(options);
                    // When a configured state becomes unconfigured, the key, session id and
                    // endpoint are each cleared only if they still equal the credential that
                    // objectInfo supplied, so values a caller set independently are kept. These
                    // comparisons must run before ClearCredentials, because they read objectInfo's
                    // credential properties.
                    if (wasConfigured && !objectInfo.IsConfigured()) {
                        if (GetKey().Equals(objectInfo.AccessKeyId)) {
                            SetKey("");
                        }
                        if (GetSessionId().Equals(objectInfo.SecretAccessKey)) {
                            SetSessionId("");
                        }
                        if (GetEndpoint().Equals(objectInfo.SessionToken)) {
                            SetEndpoint("");
                        }
                        objectInfo.ClearCredentials();
                    }
                    return value;
                }
            } else {
                // Any key not matched above, including a write to a read-only key, is passed to
                // ReadBaseTextAsync, and its result becomes the return value.
                return await ReadBaseTextAsync(options).ConfigureAwait(false);
            }
            // Reached by every write branch except SSO, and by index branches whose index is out
            // of range.
            return "";
        }

        /// <summary>
        /// Server-side copy of sourceObjectName into destObjectName. The copy source always uses
        /// the current BucketName, so only the destination bucket can differ. EnsureBucketSet and
        /// the argument check run before any buffers or headers are built.
        /// </summary>
        private async global::System.Threading.Tasks.Task CopyObjectAsync(string destObjectName, string destBucketName, string sourceObjectName) {
            EnsureBucketSet();
            ValidateArgument(destObjectName, "DestObjectName must be specified when calling this method.", true);

            // An empty or missing destination bucket falls back to the current BucketName, which
            // makes the call an in-bucket copy.
            if (SafeLength(destBucketName) == 0) {
                destBucketName = BucketName.GetText();
            }

            TextBuffer url = new TextBuffer();
            TextBuffer copySource = new TextBuffer();
            BuildBaseUrl(destBucketName, destObjectName, url);
            // The copy source takes the form "/" + escaped bucket + "/" + escaped key. For
            // example, bucket "b" and key "k" give "/b/k".
            copySource.SetText("/");
            copySource.AppendEscaped(BucketName.GetText());
            copySource.AppendChar('/');
            copySource.AppendEscaped(sourceObjectName);
            // A non-empty ownerBuffer selects a particular source version. Provider 2 sends it as
            // the x-goog-copy-source-generation header, and every other provider appends it as a
            // ?versionId= query on the copy source.
            if (ownerBuffer.GetLength() > 0) {
                if (providerIndex != 2) {
                    copySource.Append("?versionId=");
                    copySource.AppendEscaped(ownerBuffer.GetText());
                } else {
                    SetRequestHeader("x-goog-copy-source-generation", ownerBuffer.GetText());
                }
            }

            // When enableMd5 is set, canned ACL headers are added for every provider except 4 and
            // OperationSync.
            if (enableMd5) {
                if (providerIndex != 4 && providerIndex != OperationSync) {
                    ApplyCannedAcl();
                }
            }

            // The copy-source header is set only after the version suffix is appended, so it
            // carries the complete source reference.
            SetRequestHeader(CopySourceHeader, copySource.GetText());

            // The storage-class header is sent only when one was configured, and never for
            // provider 7.
            if (headerBuffer.GetLength() > 0 && providerIndex != 7) {
                SetRequestHeader(AmzStorageClassHeader, headerBuffer.GetText());
            }

            // Any user metadata switches the metadata directive to REPLACE, so the destination
            // takes the new metadata instead of the source's. With no custom headers, neither the
            // directive nor metadata is sent.
            if (customHeaders.Count > 0) {
                SetRequestHeader(MetadataDirectiveHeader, "REPLACE");
                ApplyUserMetadata();
            }

            // The AES256 encryption header is added only when sendUserAgent is set and
            // providerIndex is 0.
            if (sendUserAgent && providerIndex == 0) {
                SetRequestHeader(ServerSideEncryptionHeader,"AES256");
            }

            // The request goes through DownloadFileAsync with code 5 and an empty query string,
            // and FinalizeAsync is awaited only after that call completes.
            await DownloadFileAsync(url.GetText(), 5, "").ConfigureAwait(false);
            await FinalizeAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Copies a source object into one part of an existing multipart upload. destBucket and
        /// destUploadId must be non-empty; the message on the first check says DestObjectName.
        /// attempt becomes the PartNumber.
        /// </summary>
        private async global::System.Threading.Tasks.Task UploadPartCopyAsync(string bucketName, string destBucket, string destObjectName, string destUploadId, int attempt) {
            EnsureBucketSet();
            ValidateArgument( destBucket, "DestObjectName must be specified when calling this method.", true);
            ValidateArgument( destUploadId, "DestMultipartUploadId must be specified when calling this method.", true);

            // An empty bucketName falls back to BucketName, and the URL is then built from
            // bucketName plus destBucket.
            if (SafeLength( bucketName) == 0) {
                bucketName = BucketName.GetText();
            }

            TextBuffer url = new TextBuffer();
            TextBuffer copySource = new TextBuffer();
            BuildBaseUrl( bucketName, destBucket, url);
            // The copy source is built the same way as in CopyObjectAsync, from the current
            // BucketName and destObjectName, and carries the same version handling.
            copySource.SetText("/");
            copySource.AppendEscaped(BucketName.GetText());
            copySource.AppendChar('/');
            copySource.AppendEscaped( destObjectName);
            if (ownerBuffer.GetLength() > 0) {
                if (providerIndex != 2) {
                    copySource.Append("?versionId=");
                    copySource.AppendEscaped( ownerBuffer.GetText());
                } else {
                    SetRequestHeader("x-goog-copy-source-generation", ownerBuffer.GetText());
                }
            }
            SetRequestHeader("x-amz-copy-source", copySource.GetText());
            // The byte range comes from signingBuffer, the value set through the CopyPartRange
            // key. When that buffer was never set, whatever GetText returns is sent.
            SetRequestHeader("x-amz-copy-source-range", signingBuffer.GetText());

            // The query identifies the upload and part. For destUploadId "u1" and attempt 3 it is
            // "UploadId=u1&PartNumber=3". Unlike CopyObjectAsync, no ACL, storage-class, metadata
            // or encryption headers are added, and code 2 is passed.
            await DownloadFileAsync(url.GetText(), 2, "UploadId=" + destUploadId + "&PartNumber=" + attempt).ConfigureAwait(false);
            await FinalizeAsync().ConfigureAwait(false);
        }
    }
}
