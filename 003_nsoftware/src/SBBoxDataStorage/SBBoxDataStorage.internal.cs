/*
 * Supplies the HTTP request plumbing for a cloud data storage class. Each request helper checks
 * the transport, clears a shared in-memory response buffer, sets conditional ETag and content-type
 * headers on the HTTP client, and sends the request. It then resets those headers in a finally
 * block so they do not carry over to the next call. Response bodies collect in that one buffer;
 * ParseServerResponse turns them into a JSON object, and RaiseServerError turns an error body into
 * an exception. Transfers can be wrapped in a proxy stream whose read or write events feed a
 * progress callback, which may abort the operation. The buffer, headers and progress counters all
 * live on the instance, so two calls running at once on one instance would share them.
 */
using System;
using System.IO;
using System.Text;
using SBConstants;
using SBRDN;
using SBHTTPCommon;
using SBChunkedEncoding;
using SBHTTPCommon2;
using SBURI;
using SBHTTP2Client;
using SBWinsock;
using SBSocket;
using SBSocketBase;
using SBTCPSocket;
using SB_POSIX_TCPSocket;
using SBSocket_POSIX;
using SBTCPSocket_POSIX;
using SBGSSAPI;
using SBPKCS11;
using SBGOST28147_Utils;
using SBSSL2;
using SBSSLPKT;
using SBSSLPSK;
using SBSSLServerPKT;
using SBSSLCommon;
using SBX509;
using SBPublicKeyCrypto;
using SBPKCS10;
using SBPKCS7;
using SBHTTPSClient;
using SBEncoding;
using SBGZIP;
using SBZLIB;
using SBDataCompression;
using SBASN1Tree;
using SBASN1;
using SBHMAC;
using SBSocks;
using SBProxyScanner;
using SBCAdES;
using SBCustomCertStorage;
using SBBinaryTreeBase;
using SBSimpleBinaryTree;
using SBStringList;
using SBDataStorage;
using SBOAuth2;
using SBUtils;
using SBHuffman;
using SBDataStorageUtils;
using SBStrUtils;
using SBDateUtils;
using SBProxy;
using SBHTTPTunneling;
using SBJSONWriter;
using SBSocketSelect;
using SBSimpleDNSClient;
using SBS3Utils;
using SBHashTable;
using SBEncryptedPKFile;
using SBPEM;
using SBOAuthClient;
using SBLDAP;
using SBEncryptedKeysFile;
using SBPKCS8;
using SBJSON;
using SBTPPHost;
using SBDumper;
namespace SBBoxDataStorage
{
    public partial class TElBoxDataStorage : TElCustomDataStorage
    {
        protected internal string FAccessToken;
        protected internal DateTime FAccessTokenExpiresAt;
        protected internal string FClientID;
        protected internal string FClientSecret;
        protected internal TElBoxGroups FGroups;
        protected internal TElHTTPSClient FHttpClient;
        /// <summary>
        /// Response buffer owned by this instance. CheckTransport creates it on first use and
        /// attaches it to the client. Every Perform method clears it before sending,
        /// ParseServerResponse reads and then clears it, and SetHttpClient frees it.
        /// </summary>
        protected internal MemoryStream FHttpOutput;
        protected internal TElOAuth2Client FOAuth;
        /// <summary>
        /// Bytes moved so far through the current proxy stream. CreateProxyStream resets it to 0.
        /// </summary>
        protected internal long FProxyProcessed;
        protected internal TSBDataStorageProgressFunc FProxyProgressFunc;
        /// <summary>
        /// Expected size used in progress reports. In download mode, -1 means unknown until the
        /// first write, when HandleProxyAfterWrite takes the value from the client's ContentLength.
        /// </summary>
        protected internal long FProxyTotal;
        protected internal string FRedirectURL;
        protected internal string FRefreshToken;
        /// <summary>
        /// When true, the delete, post and put helpers send the caller's ETag as If-Match.
        /// PerformGet ignores this flag and sends If-None-Match whenever an ETag is given.
        /// </summary>
        protected internal bool FUseETags;
        protected internal TElBoxUsers FUsers;
        /// <summary>
        /// Precondition for every request helper: it throws if no client is assigned. If the client
        /// has no output stream, it attaches this instance's buffer so responses land where the
        /// size checks and ParseServerResponse look. A client that already has its own output
        /// stream keeps it.
        /// </summary>
        protected internal void CheckTransport()
        {
            if (FHttpClient == null)
                throw new EElBoxDataStorageError(129039, "The property TElBoxDataStorage.HTTPClient does not point to a transport component");

            if (FHttpClient.OutputStream == null)
            {
                // The buffer is created only here, so it exists only after the first request, or
                // after the first request following SetHttpClient.
                if (FHttpOutput == null)
                    FHttpOutput = new MemoryStream();

                FHttpClient.OutputStream = FHttpOutput;
            }
        }

        /// <summary>
        /// Builds the wrapper for one item from its JSON. A type of "folder" gives a folder object,
        /// "file" gives a file object, and any other value gives null, so callers must handle a
        /// null result. A missing type reads as the empty string and also gives null. Data itself
        /// is not handed to the new object here; it is only constructed with this storage as owner.
        /// </summary>
        protected internal TElBoxDataStorageObject CreateDataObject(TElJsonObject Data)
        {
            // Every logging block first checks that a global dumper exists and that its level is
            // not none. With logging off, the message strings are never built.
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && Data != null)
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CreateDataObject", "Data: " + Data.Text);

            string type = Data.GetStringValue("type", SBStrUtils.__Global.EmptyString);

            TElBoxDataStorageObject result;
            if (SBStrUtils.__Global.StringEquals(type, "folder"))
                result = new TElBoxFolder(this);
            else if (SBStrUtils.__Global.StringEquals(type, "file"))
                result = new TElBoxFile(this);
            else
                result = null;

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
            {
                if (result != null)
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CreateDataObject", "Result ID: " + result.ID);
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CreateDataObject", "Result Description: " + result.Description);
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CreateDataObject", "Result ParentID: " + result.ParentID);
                }
                else
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CreateDataObject", "Result: NULL");
            }

            return result;
        }

        /// <summary>
        /// Wraps a transfer stream so the HTTP client's I/O drives progress reports. In upload mode
        /// the client reads the body from the stream, so AfterRead is hooked. In download mode the
        /// client writes the response into it, so AfterWrite is hooked. Counters and callback are
        /// stored on the instance, so creating a second proxy resets the progress of an earlier
        /// one. Pass -1 as TotalBytes for a download of unknown size.
        /// </summary>
        protected internal TElProxyStream CreateProxyStream(Stream Stream, long TotalBytes, bool UploadMode, TSBDataStorageProgressFunc ProgressFunc)
        {
            TElProxyStream result = new TElProxyStream(Stream);
            if (UploadMode)
                result.OnAfterRead += HandleProxyAfterRead;
            else
                result.OnAfterWrite += HandleProxyAfterWrite;

            FProxyProcessed = 0;
            FProxyTotal = TotalBytes;
            FProxyProgressFunc = ProgressFunc;
            return result;
        }

        /// <summary>
        /// Upload progress reports the count accumulated before this read and only then adds Count.
        /// For a 1000-byte body read in two 500-byte chunks, the callback therefore sees 0 and then
        /// 500.
        /// </summary>
        protected internal void HandleProxyAfterRead(object Sender, long Count)
        {
            ReportProgress(FProxyProgressFunc, TSBDataStorageOperation.dsoWrite, FProxyTotal, FProxyProcessed);
            FProxyProcessed += Count;
        }

        /// <summary>
        /// Download progress for one write of Count bytes.
        /// </summary>
        protected internal void HandleProxyAfterWrite(object Sender, long Count)
        {
            // On the first write with an unknown total, the total is taken from the response's
            // ContentLength.
            if (FProxyTotal == -1)
            {
                FProxyTotal = FHttpClient.ContentLength;
                // A 0-byte report goes out first when nothing has been counted yet. Two 500-byte
                // writes of a 1000-byte response therefore report 0, 500 and 1000.
                if (FProxyProcessed == 0)
                    ReportProgress(FProxyProgressFunc, TSBDataStorageOperation.dsoRead, FProxyTotal, 0);
            }

            FProxyProcessed += Count;
            ReportProgress(FProxyProgressFunc, TSBDataStorageOperation.dsoRead, FProxyTotal, FProxyProcessed);
        }

        /// <summary>
        /// Turns the whole buffered response into a JSON object; callers such as RaiseServerError
        /// free it when done.
        /// </summary>
        protected internal TElJsonObject ParseServerResponse()
        {
            byte[] input_arr = null;

            // An empty buffer fails here, before any array is allocated.
            if (SBStreams.__Global.StreamSize(FHttpOutput) == 0)
                throw new EElBoxDataStorageError(129069, "Empty server response received");

            SBUtils.__Global.SetLength(ref input_arr, (int)(SBStreams.__Global.StreamSize(FHttpOutput)));
            TElJsonEntity e;
            try
            {
                // Rewinds so the read starts at the first byte, wherever writing left the
                // position.
                FHttpOutput.Position = 0;
                SBStreams.__Global.StreamRead(FHttpOutput, input_arr, 0, input_arr != null ? input_arr.Length : 0);
                // The buffer is cleared before parsing, so it is empty afterwards whether or not
                // parsing succeeds.
                SBStreams.__Global.StreamClear(FHttpOutput);

                try
                {
                    e = TElJsonEntity.Read(input_arr);
                }
                catch (Exception E)
                {
                    // Parse failures go to the global default handler first. If it returns true,
                    // the original exception is rethrown unchanged. Otherwise it is wrapped in a
                    // storage error that keeps its message.
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                        throw;

                    throw new EElBoxDataStorageError(129069, "Invalid server response received" + "\r\n" + E.Message);
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref input_arr);
            }

            // A JSON value that parses but is not an object, such as an array or a bare string, is
            // freed here and rejected like a parse failure. A null result is rejected the same
            // way.
            if (e == null || !(e is TElJsonObject))
            {
                {
                    object tempObj = e;
                    SBUtils.__Global.FreeAndNil(ref tempObj);
                    e = (TElJsonEntity)tempObj;
                }

                throw new EElBoxDataStorageError(129069, "Invalid server response received");
            }

            return e as TElJsonObject;
        }

        /// <summary>
        /// Always throws. A null response gives a generic invalid-response error that carries the
        /// status code. A response whose type field is missing or empty gets the same error.
        /// Anything else becomes a server error built from the code and the JSON.
        /// </summary>
        protected internal void RaiseServerError(int ResponseCode, ref TElJsonObject Response)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "RaiseServerError", "ResponseCode: " + SBStrUtils.__Global.IntToStr(ResponseCode));
                if (Response != null)
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "RaiseServerError", "Response: " + Response.Text);
            }

            if (Response == null)
                throw new EElBoxDataStorageError(129069, ResponseCode, "Invalid server response received");

            try
            {
                if (SBStrUtils.__Global.StringIsEmpty(Response.GetStringValue("type", SBStrUtils.__Global.EmptyString)))
                    throw new EElBoxDataStorageError(129069, ResponseCode, "Invalid server response received");

                throw new EElBoxServerError(129072, ResponseCode, Response);
            }
            finally
            {
                {
                    // In every case this finally block frees Response and writes the result back
                    // through ref, so the caller must not use or free its variable afterwards.
                    object tempObj2 = Response;
                    SBUtils.__Global.FreeAndNil(ref tempObj2);
                    Response = (TElJsonObject)tempObj2;
                }
            }
        }

        /// <summary>
        /// Calls the optional callback with no object argument. If the callback sets Abort to true,
        /// an interruption error is thrown from here and therefore from whichever proxy handler
        /// called it. With a null callback nothing happens and no abort is possible.
        /// </summary>
        protected internal void ReportProgress(TSBDataStorageProgressFunc ProgressFunc, TSBDataStorageOperation Operation, long Total, long Current)
        {
            if (ProgressFunc != null)
            {
                bool Abort = false;
                ProgressFunc(Operation, Total, Current, null, ref Abort);
                if (Abort)
                    throw new EElBoxDataStorageError(129042, "Operation interrupted by user");
            }
        }

        /// <summary>
        /// Replaces the HTTP client and drops this instance's buffer along with the old one.
        /// </summary>
        protected internal void SetHttpClient(TElHTTPSClient Value)
        {
            if (FHttpClient != null)
            {
                // The buffer is detached only if the old client still points at it, so the old
                // client is not left writing into a freed stream. An output stream the caller set
                // on that client stays untouched.
                if (FHttpClient.OutputStream == FHttpOutput)
                    FHttpClient.OutputStream = null;

                {
                    // The buffer is freed here, and CheckTransport creates a fresh one on the next
                    // request through the new client. With no previous client, the existing buffer
                    // is kept.
                    object tempObj = FHttpOutput;
                    SBUtils.__Global.FreeAndNil(ref tempObj);
                    FHttpOutput = (MemoryStream)tempObj;
                }
            }

            FHttpClient = Value;
        }

        /// <summary>
        /// Sends a DELETE and returns the HTTP status code without checking it, so judging success
        /// is up to the caller. Response stays null when the body is empty and AllowEmptyResponse
        /// is true. Otherwise an empty body throws and a non-empty body is parsed.
        /// </summary>
        protected internal int PerformDelete(string Url, string ETag, bool AllowEmptyResponse, out TElJsonObject Response)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformDelete", "Url: " + Url);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformDelete", "ETag: " + ETag);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformDelete", "AllowEmptyResponse: " + SBUtils.__Global.SBBoolToStr(AllowEmptyResponse));
            }

            // Must run before the buffer is cleared, because it may be what creates the buffer.
            CheckTransport();

            Response = null;
            // Clearing first keeps the body of a previous request from being read as this
            // response.
            SBStreams.__Global.StreamClear(FHttpOutput);
            if (FUseETags)
                FHttpClient.RequestParameters.IfMatch = ETag;

            int result;
            try
            {
                result = FHttpClient.Delete(Url);
            }
            finally
            {
                // Cleared in finally because the client is shared. A header left set would make
                // the next, unrelated request conditional too.
                FHttpClient.RequestParameters.IfMatch = SBStrUtils.__Global.EmptyString;
            }

            if (SBStreams.__Global.StreamSize(FHttpOutput) == 0)
            {
                if (AllowEmptyResponse)
                    return result;

                throw new EElBoxDataStorageError(129069, "Empty server response received");
            }

            // The parsed object is handed to the caller through Response, with the status code
            // returned separately.
            Response = ParseServerResponse();
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
            {
                if (Response != null)
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformDelete", "Response: " + Response.Text);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformDelete", "Result: " + SBStrUtils.__Global.IntToStr(result));
            }

            return result;
        }

        /// <summary>
        /// Unlike the other helpers, GET sends If-None-Match, and does so whenever ETag is
        /// non-empty, regardless of FUseETags.
        /// </summary>
        protected internal int PerformGet(string Url, string ETag, bool AllowEmptyResponse, out TElJsonObject Response)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformGet", "Url: " + Url);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformGet", "ETag: " + ETag);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformGet", "AllowEmptyResponse: " + SBUtils.__Global.SBBoolToStr(AllowEmptyResponse));
            }

            CheckTransport();

            Response = null;
            SBStreams.__Global.StreamClear(FHttpOutput);
            if (!SBStrUtils.__Global.StringIsEmpty(ETag))
                FHttpClient.RequestParameters.IfNoneMatch = ETag;

            int result;
            try
            {
                result = FHttpClient.Get(Url);
            }
            finally
            {
                FHttpClient.RequestParameters.IfNoneMatch = SBStrUtils.__Global.EmptyString;
            }

            // If an ETag was sent and the server answers 304 not modified, the code returns at
            // once with Response null. The empty-body check is skipped, since such a reply carries
            // no body.
            if (!SBStrUtils.__Global.StringIsEmpty(ETag) && result == 304)
                return result;

            // Without an ETag, or with any other status, the empty-body rule matches the other
            // helpers.
            if (SBStreams.__Global.StreamSize(FHttpOutput) == 0)
            {
                if (AllowEmptyResponse)
                    return result;

                throw new EElBoxDataStorageError(129069, "Empty server response received");
            }

            Response = ParseServerResponse();
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
            {
                if (Response != null)
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformGet", "Response: " + Response.Text);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformGet", "Result: " + SBStrUtils.__Global.IntToStr(result));
            }

            return result;
        }

        /// <summary>
        /// Posts an empty string as the body. Status, ETag and empty-response handling match
        /// PerformDelete.
        /// </summary>
        protected internal int PerformPost(string Url, string ETag, bool AllowEmptyResponse, out TElJsonObject Response)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "Url: " + Url);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "ETag: " + ETag);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "AllowEmptyResponse: " + SBUtils.__Global.SBBoolToStr(AllowEmptyResponse));
            }

            CheckTransport();

            Response = null;
            SBStreams.__Global.StreamClear(FHttpOutput);
            if (FUseETags)
                FHttpClient.RequestParameters.IfMatch = ETag;

            int result;
            try
            {
                result = FHttpClient.Post(Url, SBStrUtils.__Global.EmptyString);
            }
            finally
            {
                FHttpClient.RequestParameters.IfMatch = SBStrUtils.__Global.EmptyString;
            }

            if (SBStreams.__Global.StreamSize(FHttpOutput) == 0)
            {
                if (AllowEmptyResponse)
                    return result;

                throw new EElBoxDataStorageError(129069, "Empty server response received");
            }

            Response = ParseServerResponse();
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
            {
                if (Response != null)
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "Response: " + Response.Text);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "Result: " + SBStrUtils.__Global.IntToStr(result));
            }

            return result;
        }

        /// <summary>
        /// Posts a JSON body. A null Info falls back to the empty-body overload, which repeats its
        /// own logging and checks.
        /// </summary>
        protected internal int PerformPost(string Url, string ETag, TElJsonObject Info, bool AllowEmptyResponse, out TElJsonObject Response)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "Url: " + Url);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "ETag: " + ETag);
                if (Info != null)
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "Info: " + Info.Text);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "AllowEmptyResponse: " + SBUtils.__Global.SBBoolToStr(AllowEmptyResponse));
            }

            int result;
            if (Info == null)
            {
                result = PerformPost(Url, ETag, AllowEmptyResponse, out Response);
                return result;
            }

            CheckTransport();

            Response = null;
            SBStreams.__Global.StreamClear(FHttpOutput);
            // Info is serialized into a temporary stream, then rewound to position 0 so the client
            // sends it from the start.
            MemoryStream Content = new MemoryStream();
            try
            {
                Info.Write(Content);
                SBStreams.__Global.SetStreamPosition(Content, 0);
                // The content type is set only for this request, because the empty-body overload
                // sends none.
                FHttpClient.RequestParameters.ContentType = "application/json";
                if (FUseETags)
                    FHttpClient.RequestParameters.IfMatch = ETag;

                result = FHttpClient.Post(Url, Content, false);
            }
            finally
            {
                // Content type and If-Match are reset, and the temporary stream freed, even if
                // serialization or sending throws.
                FHttpClient.RequestParameters.ContentType = SBStrUtils.__Global.EmptyString;
                FHttpClient.RequestParameters.IfMatch = SBStrUtils.__Global.EmptyString;
                {
                    object tempObj = Content;
                    SBUtils.__Global.FreeAndNil(ref tempObj);
                    Content = (MemoryStream)tempObj;
                }
            }

            // Empty-response handling matches the other helpers; an empty body is accepted only
            // when AllowEmptyResponse is true.
            if (SBStreams.__Global.StreamSize(FHttpOutput) == 0)
            {
                if (AllowEmptyResponse)
                    return result;

                throw new EElBoxDataStorageError(129069, "Empty server response received");
            }

            Response = ParseServerResponse();
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
            {
                if (Response != null)
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "Response: " + Response.Text);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "Result: " + SBStrUtils.__Global.IntToStr(result));
            }

            return result;
        }

        /// <summary>
        /// Uploads Data as a multipart web form together with the Form fields, passing FileName for
        /// both name parameters of PostWebForm. There is no AllowEmptyResponse flag, so an empty
        /// reply always throws and this helper suits only requests that answer with JSON.
        /// </summary>
        protected internal int PerformPost(string Url, string ETag, string FileName, TElStringList Form, Stream Data, out TElJsonObject Response)
        {
            int i;

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "Url: " + Url);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "ETag: " + ETag);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "FileName: " + FileName);
                if (Form != null)
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "Form:");
                    for (i = 0; i <= Form.Count - 1; i++)
                        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", Form[i]);
                }

                if (Data != null)
                {
                    // Raw data is dumped only at trace level, while the other values are logged at
                    // debug level.
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "Data:");
                    SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", Data);
                }
            }

            CheckTransport();

            Response = null;
            SBStreams.__Global.StreamClear(FHttpOutput);
            if (FUseETags)
                FHttpClient.RequestParameters.IfMatch = ETag;

            int result;
            try
            {
                result = FHttpClient.PostWebForm(Url, Form, FileName, FileName, Data, SBStrUtils.__Global.EmptyString, false);
            }
            finally
            {
                FHttpClient.RequestParameters.IfMatch = SBStrUtils.__Global.EmptyString;
            }

            // Unlike the other helpers, an empty reply here is always an error.
            if (SBStreams.__Global.StreamSize(FHttpOutput) == 0)
                throw new EElBoxDataStorageError(129069, "Empty server response received");

            Response = ParseServerResponse();
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
            {
                if (Response != null)
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "Response: " + Response.Text);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "Result: " + SBStrUtils.__Global.IntToStr(result));
            }

            return result;
        }

        /// <summary>
        /// Sends Data as the PUT body. The content type is DataMimeType, or
        /// application/octet-stream when that is empty; the JSON overload passes application/json,
        /// for example. If-Match follows FUseETags.
        /// </summary>
        protected internal int PerformPut(string Url, string ETag, Stream Data, string DataMimeType, bool AllowEmptyResponse, out TElJsonObject Response)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPut", "Url: " + Url);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPut", "ETag: " + ETag);
                if (Data != null)
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPut", "Data:");
                    SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPut", Data);
                }

                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPut", "DataMimeType: " + DataMimeType);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPut", "AllowEmptyResponse: " + SBUtils.__Global.SBBoolToStr(AllowEmptyResponse));
            }

            CheckTransport();

            Response = null;
            SBStreams.__Global.StreamClear(FHttpOutput);
            if (SBStrUtils.__Global.StringIsEmpty(DataMimeType))
                FHttpClient.RequestParameters.ContentType = "application/octet-stream";
            else
                FHttpClient.RequestParameters.ContentType = DataMimeType;

            if (FUseETags)
                FHttpClient.RequestParameters.IfMatch = ETag;

            int result;
            try
            {
                result = FHttpClient.Put(Url, Data, false);
            }
            finally
            {
                // Both headers are reset whether or not the request succeeds, so the next call
                // starts with neither set.
                FHttpClient.RequestParameters.ContentType = SBStrUtils.__Global.EmptyString;
                FHttpClient.RequestParameters.IfMatch = SBStrUtils.__Global.EmptyString;
            }

            // Empty-response handling matches PerformDelete.
            if (SBStreams.__Global.StreamSize(FHttpOutput) == 0)
            {
                if (AllowEmptyResponse)
                    return result;

                throw new EElBoxDataStorageError(129069, "Empty server response received");
            }

            Response = ParseServerResponse();
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
            {
                if (Response != null)
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPut", "Response: " + Response.Text);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPut", "Result: " + SBStrUtils.__Global.IntToStr(result));
            }

            return result;
        }

        /// <summary>
        /// Serializes Info into a temporary stream, rewinds it, and passes it to the stream
        /// overload as application/json. All header and response rules therefore come from that
        /// overload, and Response is whatever it produced.
        /// </summary>
        protected internal int PerformPut(string Url, string ETag, TElJsonObject Info, bool AllowEmptyResponse, out TElJsonObject Response)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPut", "Url: " + Url);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPut", "ETag: " + ETag);
                if (Info != null)
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPut", "Info: " + Info.Text);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPut", "AllowEmptyResponse: " + SBUtils.__Global.SBBoolToStr(AllowEmptyResponse));
            }

            MemoryStream Content = new MemoryStream();
            int result;
            try
            {
                Info.Write(Content);
                SBStreams.__Global.SetStreamPosition(Content, 0);
                result = PerformPut(Url, ETag, Content, "application/json", AllowEmptyResponse, out Response);
            }
            finally
            {
                {
                    // The temporary stream is freed even if the inner request throws.
                    object tempObj = Content;
                    SBUtils.__Global.FreeAndNil(ref tempObj);
                    Content = (MemoryStream)tempObj;
                }
            }

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
            {
                if (Response != null)
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPut", "Response: " + Response.Text);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPut", "Result: " + SBStrUtils.__Global.IntToStr(result));
            }

            return result;
        }

        /// <summary>
        /// Builds a collaborations URL from the fixed base. A non-empty id is appended as a path
        /// segment, and a non-empty Fields value is URL-encoded into a fields query parameter.
        /// </summary>
        protected internal string CollaborationComposeUrl(string CollaborationId, string Fields)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationComposeUrl", "CollaborationId: " + CollaborationId);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationComposeUrl", "Fields: " + Fields);
            }

            StringBuilder Result = new StringBuilder("https://api.box.com/2.0/collaborations");
            if (!SBStrUtils.__Global.StringIsEmpty(CollaborationId))
            {
                Result.Append('/');
                Result.Append(CollaborationId);
            }

            // The query separator is always added, and the parameter is followed by '&', so
            // further parameters can be appended directly. Id 42 with fields "role" ends in
            // /collaborations/42?fields=role&, and an empty id and empty fields end in
            // /collaborations?.
            Result.Append('?');
            if (!SBStrUtils.__Global.StringIsEmpty(Fields))
            {
                Result.Append("fields");
                Result.Append('=');
                Result.Append(SBEncoding.__Global.URLEncode(Fields));
                Result.Append('&');
            }

            // The text is copied out before the builder is released, and only that copy is logged
            // and returned.
            string s = Result.ToString();
            {
                object tempObj = Result;
                SBUtils.__Global.FreeAndNil(ref tempObj);
                Result = (StringBuilder)tempObj;
            }

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationComposeUrl", "Result: " + s);
            return s;
        }
    }
}
