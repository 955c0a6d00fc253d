/*
 * Builds and sends single requests to an S3-style object store: bucket and object requests,
 * multipart upload steps, accelerate status and metadata lookups. Most methods follow the same
 * path. They build a resource path into a fresh BodyBuilder from endpointDomain, add query
 * parameters or a subresource, then call SendRequestAsync with a numeric method code, and finally
 * read response headers or an XML node. They share the instance's header stores, query state,
 * addressingStyle and response buffers. ClearRequestAsync resets that state between requests, and
 * FinalizeHeadersAsync turns credentials and raw extra headers into headerList entries.
 */
namespace FtpClient {
    internal abstract partial class S3ClientBase<T0, T1, T2> : ClientBase where T0 : ClientSettings where T1 : IObjectReference where T2 : IPartInfo {
        /// <summary>
        /// Clears the response buffer, the name list and both header stores before the awaited base
        /// disposal, so no per-request data survives into the next call.
        /// </summary>
        internal async System.Threading.Tasks.Task ClearRequestAsync() {
            responseData.Reset();
            names.Clear();
            requestHeaders.Clear();
            otherHeaders.Clear();
            await BaseDisposeAsync();
        }

        internal async System.Threading.Tasks.Task SendObjectRequestAsync(string objectName, string verb, string rangeHeader) {
            BodyBuilder path;
            int method;
            // An object name needs a bucket, so this check runs before the verb is parsed. An
            // empty object name with an empty bucket passes.
            if (endpointDomain.Size() == 0 && StringLength(objectName) > 0) {
                throw new OAuthException(202, "The Bucket property must be set if ObjectName is non-empty.");
            }
            method = ParseHttpMethod(verb, 1);
            // Only codes 1 to 3, 5 and 6 from ParseHttpMethod get through. A result of 4, 7 or 0
            // throws error 202.
            if (method < (1) || method > (3)) {
                if (method != (5) && method != (6)) {
                    throw new OAuthException(202, "HttpMethod must be GET, HEAD, POST, PUT, or DELETE.");
                }
            }
            path = new BodyBuilder();
            BuildResourcePath(endpointDomain.GetString(), objectName, path);
            // The version parameter is added only for object-level requests, so bucket-level
            // requests never carry it.
            if (StringLength(objectName) > 0)
                AddQueryParam(GetVersionParamName(), versionId.GetString());
            SetHeaderValue(RangeHeaderId, rangeValue.GetString());
            BaseSetHost(hostName.GetString());
            // MD5 computation is enabled only when data is received and checkMd5 is set. When no
            // data is received, skipRequest is set instead.
            if (receiveData) {
                if (checkMd5)
                    computeMd5 = true;
            }
            else
                skipRequest = true;
            PrepareTransfer(true, -1L, false);
            // The finally block clears skipRequest and calls ResetState even if the send throws,
            // so the flag cannot leak into a later request.
            try {
                await SendRequestAsync(path.GetString(), method, rangeHeader);
            }
            finally {
                skipRequest = false;
                ResetState();
            }
            // ETag and Content-Range are read after the response is processed and before the error
            // check, so they are stored even for error responses.
            await ProcessResponseAsync(responseContent, true);
            eTag.Assign(GetResponseHeader("ETag"));
            contentRange.Assign(GetResponseHeader("Content-Range"));
            int iPos;
            // 6 is the length of "bytes ". For "bytes 0-99/1000", iPos is 0 and the cut at 6
            // leaves "0-99/1000". A value without the prefix is kept as is.
            if (contentRange.Size() > 0) {
                iPos = contentRange.IndexOf("bytes ");
                if (iPos >= 0)
                    contentRange.RemoveBefore(iPos + 6);
            }
            if (IsErrorResponse()) {
                BodyBuilder message = new BodyBuilder();
                BuildErrorMessage(message);
                await RaiseErrorAsync(message);
            }
        }

        /// <summary>
        /// Sends code 2 with the uploads subresource, stores the UploadId text from the XML reply
        /// in the uploadId field and returns it. That is the value UploadPartAsync takes as its
        /// uploadId.
        /// </summary>
        internal async System.Threading.Tasks.Task<string> InitiateUploadAsync(string objectName) {
            BodyBuilder path;
            string result;
            CheckReady();
            RequireValue(objectName, "ObjectName must be specified when calling this method", true);
            path = new BodyBuilder();
            BuildResourcePath(endpointDomain.GetString(), objectName, path);
            AddSubresource(UploadsSubresource, "");
            BaseSetHost(hostName.GetString());
            ApplyMetadataHeaders();
            // The MD5 and storage-class headers are skipped for some addressingStyle values. Each
            // check excludes AddressingStyleA plus one other style.
            if (contentMd5Enabled && addressingStyle != 4 && addressingStyle != AddressingStyleA)
                SetContentMd5Header();
            if (storageClass.Size() > 0 && addressingStyle != 7 && addressingStyle != AddressingStyleA)
                AddHeader(StorageClassHeader, storageClass.GetString());
            await SendRequestAsync(path.GetString(), 2, "");
            SelectXPath("/InitiateMultipartUploadResult/UploadId");
            uploadId.Assign(GetXText());
            result = uploadId.GetString();
            return result;
        }

        internal async System.Threading.Tasks.Task PutBucketSubresourceAsync() {
            BodyBuilder path, body;
            CheckReady();
            // Dropping the default header and the query left by earlier calls keeps them out of
            // this bucket-level subresource request.
            RemoveHeader(DefaultHeaderId);
            ResetQuery();
            path = new BodyBuilder();
            body = new BodyBuilder();
            BuildResourcePath(endpointDomain.GetString(), "", path);
            AddSubresource(SubresourceId, "");
            // When requestBody is empty, the body stays empty and SetContentMd5Header is called
            // instead.
            if (requestBody.Size() > 0)
                body.Assign(requestBody.GetString());
            else
                SetContentMd5Header();
            await SendRequestAsync(path.GetString(), 5, body.GetString());
        }

        /// <summary>
        /// Same flow as PutBucketSubresourceAsync, but an object name is required and the version
        /// parameter is added before the subresource.
        /// </summary>
        internal async System.Threading.Tasks.Task PutObjectSubresourceAsync(string objectName) {
            BodyBuilder path, body;
            CheckReady();
            RequireValue(objectName, "ObjectName must be specified when calling this method", true);
            RemoveHeader(DefaultHeaderId);
            ResetQuery();
            path = new BodyBuilder();
            body = new BodyBuilder();
            BuildResourcePath(endpointDomain.GetString(), objectName, path);
            AddQueryParam(GetVersionParamName(), versionId.GetString());
            AddSubresource(SubresourceId, "");
            if (requestBody.Size() > 0)
                body.Assign(requestBody.GetString());
            else
                SetContentMd5Header();
            await SendRequestAsync(path.GetString(), 5, body.GetString());
        }

        internal async System.Threading.Tasks.Task UploadPartAsync(string objectName, string uploadId, int partNumber) {
            BodyBuilder path;
            CheckReady();
            RequireValue(objectName, "ObjectName must be specified when calling this method", true);
            RequireParam(uploadId, "UploadId must be specified when calling this method");
            // Encryption and compression are rejected with error 601 before any path is built or
            // any data is sent.
            if (IsEncryptionEnabled())
                throw new OAuthException(601, "Encryption is not supported for multipart uploads.");
            if (IsCompressionEnabled())
                throw new OAuthException(601, "Compress is not supported for multipart uploads.");
            path = new BodyBuilder();
            BuildResourcePath(endpointDomain.GetString(), objectName, path);
            AddQueryParamInt(PartNumberParamName, partNumber);
            AddSubresource(UploadIdParamName, uploadId);
            // The part data comes from uploadStream, not from a string body.
            await SendStreamRequestAsync(path.GetString(), 5, uploadStream);
            // For part 3 with ETag "\"abc\"", partInfo becomes "3;abc". Quote characters are
            // trimmed from the ETag first.
            partInfo = partNumber.ToString() + ";" + StringUtil.TrimChars(GetResponseHeader("ETag"), new char[] { '"' });
            // Parts are collected in partList only for AddressingStyleA and AddressingStyleB.
            if (addressingStyle == AddressingStyleA || addressingStyle == AddressingStyleB)
                partList.Append(partInfo);
        }

        /// <summary>
        /// Credential sources run in this order: profile, instance credentials (only when none are
        /// held yet), container, SAML role, then web-identity role. Most sources apply only when
        /// addressingStyle is 0.
        /// </summary>
        internal async System.Threading.Tasks.Task FinalizeHeadersAsync() {
            BodyBuilder headerBuffer = new BodyBuilder();
            LineReader reader;
            HeaderEntry entry;
            int colon;
            if (credentialsProfile.Size() > 0)
                await LoadProfileAsync(credentialsProfile.GetString());
            if (useInstanceCredentials && addressingStyle == 0 && !hasCredentials)
                await FetchInstanceCredentialsAsync();
            if (useContainerCredentials && addressingStyle == 0)
                await FetchContainerCredentialsAsync();
            if (roleArn.Size() > 0 && samlAssertion.Size() > 0 && addressingStyle == 0)
                await AssumeRoleWithSamlAsync();
            if (roleArn.Size() > 0 && webIdentityToken.Length > 0 && addressingStyle == 0)
                await AssumeRoleWithWebIdentityAsync();
            AddHeader(UserAgentHeader, DefaultUserAgent);
            if (userToken.Size() > 0 && addressingStyle == 0) {
                // The token is sent with a literal "{UserToken}" prefix in the security-token
                // header. Product tokens get a "{ProductToken}" prefix the same way.
                headerBuffer.Format("{UserToken}%s", new object[] { userToken.GetString() });
                AddHeader(SecurityTokenHeader, headerBuffer.GetString());
            }
            if (productToken.Size() > 0 && addressingStyle == 0) {
                headerBuffer.Format("{ProductToken}%s", new object[] { productToken.GetString() });
                AddHeader(SecurityTokenHeader, headerBuffer.GetString());
            }
            if (sessionToken.Size() > 0 && addressingStyle != 2)
                AddHeader(SecurityTokenHeader, sessionToken.GetString());
            reader = new LineReader();
            entry = null;
            reader.Init(otherHeaders.GetString(), "\r\n");
            reader.SetSkipEmpty(true);
            // Parses otherHeaders as CRLF-separated lines, skipping empty ones. A line containing
            // a colon starts a new entry, with the name taken from before the first colon and the
            // trimmed rest as its value. A line without a colon is appended, after one space, to
            // the previous entry. So "X-A: 1" followed by "  2" yields X-A = "1 2". Such lines are
            // dropped if no entry exists yet.
            while (reader.HasNext()) {
                headerBuffer.Assign(reader.Next());
                colon = headerBuffer.IndexOfChar(':');
                if (colon >= 0) {
                    entry = new HeaderEntry();
                    entry.SetName(headerBuffer.GetString(), colon);
                    headerBuffer.DeletePrefix(colon + 1);
                    headerBuffer.Trim();
                    entry.SetValue(headerBuffer.GetString());
                    headerList.Add(entry);
                }
                else {
                    if (entry != null) {
                        headerBuffer.Trim();
                        entry.AppendValue(" ");
                        entry.AppendValue(headerBuffer.GetString());
                    }
                }
            }
            // The option is set on every entry in headerList, including entries added before this
            // call, but only when both overrideResult and projectId are non-empty.
            if (addressingStyle == 2 && overrideResult.Size() > 0 && projectId.Size() > 0) {
                for (int iLoop = 0; iLoop < headerList.Count; iLoop++) {
                    entry = (HeaderEntry)headerList[iLoop];
                    entry.SetOption(OptionKey, OptionValue);
                }
            }
        }

        internal async System.Threading.Tasks.Task<bool> GetAccelerateStatusAsync() {
            // Other addressing styles return false without sending any request.
            if (addressingStyle != 0)
                return false;
            accelerateEnabled = false;
            BodyBuilder path = new BodyBuilder();
            CheckReady();
            ResetQuery();
            BuildBucketPath(endpointDomain.GetString(), "", false, path);
            AddSubresource(AccelerateSubresource, "");
            await SendRequestAsync(path.GetString(), 1, "");
            // accelerateEnabled was reset above, so a missing Status node or any text other than
            // "Enabled" (case-insensitive) returns false. accelerateKnown is set only on the
            // enabled path.
            if (await TrySelectXPathAsync("/AccelerateConfiguration/Status") && CompareIgnoreCase("Enabled", GetXText()) == 0) {
                accelerateEnabled = accelerateKnown = true;
            }
            return accelerateEnabled;
        }

        /// <summary>
        /// Passes bucketName as the resource name and key as the version parameter, sends code 3,
        /// then lets StoreMetadata fill the supplied metadata object.
        /// </summary>
        internal async System.Threading.Tasks.Task FetchMetadataAsync(string bucketName, string key, T1 metadata) {
            BodyBuilder path = new BodyBuilder();
            BuildResourcePath(endpointDomain.GetString(), bucketName, path);
            AddQueryParam(GetVersionParamName(), key);
            await SendRequestAsync(path.GetString(), 3, "");
            StoreMetadata(bucketName, key, metadata);
        }

    }
}
