/*
 * Sends S3 multi-object delete requests, uploads request bodies, aborts multipart uploads and
 * records extra headers, all on shared per-client request state. DeleteObjectsAsync sets a
 * temporary "delete" metadata header, builds an XML body through Source2, adds a checksum header
 * for that body, then sends it and turns any per-object errors in the reply into one exception.
 * UploadBodyAsync runs a fixed sequence of header, signing and body steps and always resets
 * logging and request state afterwards. The header methods only change the metadataHeaders or
 * customHeaders collections that later requests read.
 */
using System;
using System.Threading.Tasks;

using Common;

namespace TlsHandshake {
    internal abstract partial class S3ClientBase<T0, T1, T2> : AsyncXPathNavigator where T0 : Credentials where T1 : StorageObject where T2 : ObjectSummary {
        /// <summary>
        /// Only the first scopeIndex entries of both arrays are used, so each array needs at least
        /// that many items. An empty version string leaves out VersionId for that key, and "Quiet"
        /// is set to "true" after the object list.
        /// </summary>
        private async System.Threading.Tasks.Task DeleteObjectsAsync(string[] scopesFirst, string[] scopesSecond, int scopeIndex) {
            try {
                SetHeader(metadataHeaders, "delete", "", false);
                var scopeState = new TextBuffer();
                BuildBaseUrl(BucketName._3aF(), "", scopeState);
                SetRequestHeaderIfNotEmpty(ContentDispositionHeader, contentDisposition._3aF());
                SetBaseKey(serviceNameBuffer._3aF());
                InitializeSource();
                await Source2._YGB("Delete", "").ConfigureAwait(false);
                for (int resumePoint = 0; resumePoint < scopeIndex; resumePoint++) {
                    await Source2._YGB("Object", "").ConfigureAwait(false);
                    await Source2._aH("Key", "", scopesFirst[resumePoint]).ConfigureAwait(false);
                    if (_cEA(scopesSecond[resumePoint]) > 0)
                        await Source2._aH("VersionId", "", scopesSecond[resumePoint]).ConfigureAwait(false);
                    await Source2._6Bg().ConfigureAwait(false);
                }
                await Source2._aH("Quiet", "", "true").ConfigureAwait(false);
                await Source2._6Bg().ConfigureAwait(false);
                await Source2._WBF().ConfigureAwait(false);
                await LogDebugAsync("DeleteObjects request data: " + Source2._8Wc(), "RequestBody").ConfigureAwait(false);
                var body = new BinaryBuffer();
                body._yOC(Source2._8Wc());
                // The checksum is taken over the same bytes that are sent. It goes in
                // ChecksumSha256Header when LicenseChecker._8vh is set and in Content-MD5
                // otherwise.
                if (LicenseChecker._8vh) {
                    await SendRequestAsync("sha256", "", body, true, resultBuffer).ConfigureAwait(false);
                    SetRequestHeader(ChecksumSha256Header, resultBuffer._3aF());
                }
                else {
                    await SendRequestAsync("md5", "", body, true, resultBuffer).ConfigureAwait(false);
                    SetRequestHeader("Content-MD5", resultBuffer._3aF());
                }
                await DownloadFileAsync(scopeState._3aF(), 2, Source2._8Wc()).ConfigureAwait(false);
            }
            finally {
                // The "delete" header is removed even when the request throws, so later requests
                // on this client don't carry it.
                RemoveHeader(metadataHeaders, "delete");
            }
            bool isValid = Validate();
            if (isValid) {
                // Error handling runs only after Validate passes and at least one
                // /DeleteResult/Error node exists. Successful deletions add nothing to the
                // message.
                bool hasErrors = await ExistsAsync("/DeleteResult/Error").ConfigureAwait(false);
                if (hasErrors) {
                    var scopeState = new TextBuffer();
                    var scopeStateSecond = new TextBuffer();
                    SetText("/DeleteResult");
                    int resumePoint = GetChildCount();
                    // Children are addressed by 1-based index, from 1 to the count GetChildCount
                    // returns.
                    for (int scopeResumePoint = 1; scopeResumePoint <= resumePoint; scopeResumePoint++) {
                        scopeStateSecond._N2H("/DeleteResult/[%d]", scopeResumePoint);
                        SetText(scopeStateSecond._3aF());
                        if (_Sbf("Error", GetElement()) == 0) {
                            // Each failed child adds one line, for example "Failed to delete
                            // object 'a.txt' (version v1): AccessDenied: Access Denied". A missing
                            // Key still gives the empty quotes "''", and the version part appears
                            // only when VersionId is present and not empty.
                            scopeState._YzG("Failed to delete object '");
                            if (await ExistsPathAsync(scopeStateSecond._3aF(), "/Key").ConfigureAwait(false))
                                scopeState._YzG(GetText());
                            scopeState._YzG("'");
                            if (await ExistsPathAsync(scopeStateSecond._3aF(), "/VersionId").ConfigureAwait(false) && _cEA(GetText()) > 0) {
                                scopeState._YzG(" (version ");
                                scopeState._YzG(GetText());
                                scopeState._YzG(")");
                            }
                            scopeState._YzG(": ");
                            if (await ExistsPathAsync(scopeStateSecond._3aF(), "/Code").ConfigureAwait(false))
                                scopeState._YzG(GetText());
                            if (await ExistsPathAsync(scopeStateSecond._3aF(), "/Message").ConfigureAwait(false)) {
                                scopeState._YzG(": ");
                                scopeState._YzG(GetText());
                            }
                            scopeState._YzG("\n");
                        }
                    }
                    // All failures go into one exception with code 600 whose text holds one line
                    // per failed object.
                    throw new MailException(600, scopeState._3aF());
                }
            }
        }

        private async System.Threading.Tasks.Task UploadBodyAsync(byte[] data, int length, string resource, int operation, bool flag) {
            // A negative length means the whole array, so -1 on a 10-byte array sends all 10
            // bytes.
            if (length < 0)
                length = data.Length;
            try {
                var url = new TextBuffer();
                CopyHeaders(false);
                ParseQueryString(resource, url);
                await WriteBytesAsync(data, length).ConfigureAwait(false);
                await FinishRequestAsync().ConfigureAwait(false);
                // Signing comes after the body bytes are written and finished and before the
                // header block is built.
                SignRequest(operation, url._3aF());
                BuildHeaderBlock();
                SetBaseMethod(url._3aF());
                // A zero length sets LicenseChecker.Empty as the body instead of wrapping the
                // array in a stream.
                if (length > 0) {
                    await _knd(new ByteArrayStream(data, 0, length)).ConfigureAwait(false);
                }
                else {
                    SetBody(LicenseChecker.Empty);
                }
                await ExecuteRequestAsync(operation, flag).ConfigureAwait(false);
            }
            finally {
                // Log buffers are cleared only when EnableRequestLog is off, and state is cleared
                // on success and on failure alike.
                if (!EnableRequestLog)
                    ClearLogBuffers();
                LogTransferredRequest();
                ClearState();
            }
        }

        private async System.Threading.Tasks.Task AbortMultipartUploadAsync(string uploadId, string objectName) {
            EnsureBucketSet();
            // Throws when the bucket or upload id is missing. Otherwise the request goes out with
            // operation code 6 and an empty body.
            ValidateNonEmpty(uploadId, "UploadId must be specified when calling this method.");
            var url = new TextBuffer();
            BuildBaseUrl(BucketName._3aF(), objectName, url);
            SetExtraHeader(UploadIdParam, uploadId);
            await DownloadFileAsync(url._3aF(), 6, "").ConfigureAwait(false);
        }

        private async System.Threading.Tasks.Task AddCustomHeaderAsync(string name, string value) {
            ValidateNonEmpty(name, "Name must be specified when calling this method.");
            // Headers are appended without checking for an existing name, so adding the same name
            // twice keeps both entries. The method has no await, so it completes synchronously.
            MetadataHeader header = new MetadataHeader();
            header.SetName(name);
            header.SetValue(value);
            customHeaders.Add(header);
        }

        private async System.Threading.Tasks.Task SetMetadataHeaderAsync(string name, string value) {
            // Stores the value in metadataHeaders through the same SetHeader call
            // DeleteObjectsAsync uses, with the flag set to false.
            SetHeader(metadataHeaders, name, value, false);
        }
    }
}
