/*
 * Wraps an HTTPS client to call a cloud storage JSON API over POST and turns the replies into JSON
 * entities, file system objects and account records. Every request first goes through
 * CheckTransport, which points the client's output at the shared FHttpOutput memory buffer.
 * ParseResponse and LoadResponseText read that same buffer afterwards, so they only make sense
 * right after a request. PerformPost sends JSON as the request body. PerformContentPost moves the
 * JSON into a Dropbox-API-Arg header and streams content, reading the result from a
 * Dropbox-API-Result header when the body goes to the caller's stream. Proxy streams feed byte
 * counts through shared FProxy fields into progress callbacks that can cancel by raising an error.
 */
using System;
using System.IO;
using SBUtils;
using SBStrUtils;
using SBStreams;
using SBDumper;
using SBJSON;
using SBStringList;
using SBHTTPSClient;
using SBOAuth2;
using SBSocketClient;
using SBDataStorage;
using SBDataStorageUtils;

namespace SBDropboxDataStorage {
	public partial class TElDropboxDataStorage : TElCustomDataStorage {
		protected internal string FAccessToken;
		protected internal DateTime FAccessTokenExpiresAt;
		/// <summary>
		/// Cached account record, filled on first use by GetAccountInfo.
		/// </summary>
		protected internal TElDropboxAccountInfo FAccountInfo;
		protected internal string FClientID;
		protected internal string FClientSecret;
		protected internal TElHTTPSClient FHttpClient;
		/// <summary>
		/// Buffer owned by this object that receives response bodies whenever the client has no
		/// other output stream; it is freed when the client is replaced.
		/// </summary>
		protected internal MemoryStream FHttpOutput;
		protected internal TElOAuth2Client FOAuth;
		protected internal string FRedirectUrl;
		protected internal long FSpaceAllocated;
		protected internal long FSpaceUsed;
		protected internal long FSpaceUsedByTeam;
		protected internal bool FLiberalMode;
		/// <summary>
		/// Bytes counted so far by the current proxy stream; reset by CreateProxyStream.
		/// </summary>
		protected internal long FProxyProcessed;
		/// <summary>
		/// Expected byte count for the current proxy stream; -1 during a download means unknown
		/// until the first write takes it from the response Content-Length.
		/// </summary>
		protected internal long FProxyTotal;
		/// <summary>
		/// Callback for the current proxy stream. The proxy fields exist once per object, so a new
		/// CreateProxyStream call replaces the tracking of an earlier one.
		/// </summary>
		protected internal TSBDataStorageProgressFunc FProxyCurrProgressFunc;
		protected internal TSBDropboxMetadataLocation FMetadataLocation;
		protected internal string FMetadataExtension;
		protected internal string FMetadataDirName;
		protected internal long FChunkedUploadThreshold;
		protected internal long FChunkedUploadChunkSize;
		protected internal int FAsyncOperationTimeout;
		protected internal bool FPickMetadataOnList;
		protected internal bool FHideMetadataObjects;

		/// <summary>
		/// Returns the cached account, querying the server only when nothing is cached. Passing the
		/// still-null field makes UsersGetCurrentAccount create a new object, which then becomes
		/// the cache.
		/// </summary>
		protected internal TElDropboxAccountInfo GetAccountInfo() {
			if (FAccountInfo == null)
				FAccountInfo = UsersGetCurrentAccount(FAccountInfo);
			return FAccountInfo;
		}

		/// <summary>
		/// Detaches and frees the internal output buffer before switching clients, so the old
		/// client is not left writing into a freed stream. CheckTransport creates a new buffer for
		/// the new client on the next request.
		/// </summary>
		protected internal void SetHttpClient(TElHTTPSClient Value) {
			if (FHttpClient != null) {
				// Only clears the output if it is this object's buffer; a stream set by someone
				// else stays on the old client.
				if (object.ReferenceEquals(FHttpClient.OutputStream, FHttpOutput))
					FHttpClient.OutputStream = null;
				object Output = FHttpOutput;
				SBUtils.__Global.FreeAndNil(ref Output);
				FHttpOutput = null;
			}
			FHttpClient = Value;
			if (FHttpClient != null) {
			}
		}

		/// <summary>
		/// Must run before each request. It fails when no client is set. If the client has no
		/// output stream, the buffer is created on demand and attached. If the buffer is already
		/// attached, it is emptied so the previous response is not read as the new one. A foreign
		/// output stream is left untouched.
		/// </summary>
		protected internal void CheckTransport() {
			if (FHttpClient == null)
				throw new EElDropboxDataStorageError(129039, "TElDropboxDataStorage.HTTPClient property does not point to a transport component");
			if (FHttpClient.OutputStream == null) {
				if (FHttpOutput == null)
					FHttpOutput = new MemoryStream();
				FHttpClient.OutputStream = FHttpOutput;
			} else if (object.ReferenceEquals(FHttpClient.OutputStream, FHttpOutput))
				SBStreams.__Global.StreamClear(FHttpOutput);
		}

		/// <summary>
		/// Posts a JSON object as the request body and returns the parsed JSON reply, which the
		/// caller then owns. ExpectedStatus 0 accepts any status; otherwise a mismatch raises a
		/// server error carrying either the parsed JSON or the plain-text body. With
		/// AllowEmptyResponse false, an empty or non-JSON body is an error even on the expected
		/// status. For example, the current-account query passes null data, no type, 200 and false.
		/// </summary>
		protected internal TElJsonEntity PerformPost(string Url, TElJsonObject Data, string DataType, int ExpectedStatus, bool AllowEmptyResponse) {
			byte[] DataBytes = null;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDisabled)) {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformPost", "Url: " + Url);
				if (Data != null)
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformPost", "Data: " + Data.Text);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformPost", "DataType: " + DataType);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformPost", "ExpectedStatus: " + SBStrUtils.__Global.IntToStr(ExpectedStatus));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformPost", "AllowEmptyResponse: " + SBUtils.__Global.SBBoolToStr(AllowEmptyResponse));
			}
			CheckTransport();
			// Headers left by an earlier content request must not leak into this one.
			FHttpClient.RequestParameters.CustomHeaders.Clear();
			if (!SBStrUtils.__Global.StringIsEmpty(DataType))
				FHttpClient.RequestParameters.ContentType = DataType;
			try {
				// With no data, an empty body is posted.
				if (Data == null)
					FHttpClient.Post(Url, "");
				else {
					// The JSON is written into a fresh byte array, and the inner finally releases
					// it whether or not the post succeeds.
					SBUtils.__Global.SetLength(ref DataBytes, 0);
					Data.Write(ref DataBytes, 0);
					try {
						FHttpClient.Post(Url, DataBytes);
					}
					finally {
						SBUtils.__Global.ReleaseArray(ref DataBytes);
					}
				}
			}
			finally {
				// The content type is reset even when the post throws, so it does not carry over
				// to the next request.
				FHttpClient.RequestParameters.ContentType = SBStrUtils.__Global.EmptyString;
			}
			// The reply is parsed before the status check so that an error reply's JSON can go
			// into the exception.
			TElJsonEntity Result = ParseResponse();
			if ((ExpectedStatus != 0) && (FHttpClient.ServerStatusCode != ExpectedStatus)) {
				if (Result == null) {
					string Details = LoadResponseText();
					throw new EElDropboxServerError(FHttpClient.ServerStatusCode, FHttpClient.ServerReasonPhrase, Details);
				} else {
					// The exception gets the parsed result, and the finally clears the local
					// reference while the exception propagates.
					try {
						throw new EElDropboxServerError(FHttpClient.ServerStatusCode, FHttpClient.ServerReasonPhrase, Result);
					}
					finally {
						object Obj = Result;
						SBUtils.__Global.FreeAndNil(ref Obj);
						Result = null;
					}
				}
			}
			// Also reached when the status matched but the body was empty or not JSON.
			if ((Result == null) && !AllowEmptyResponse)
				throw new EElDropboxServerError(129060, "Unexpected empty response received");
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDisabled) && (Result != null))
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformPost", "Result: " + Result.Write());
			return Result;
		}

		/// <summary>
		/// Variant for content endpoints. JSON arguments travel in a Dropbox-API-Arg header, and
		/// the body is RequestStream or empty. With a ResponseStream, the body is written there and
		/// the JSON result comes from the Dropbox-API-Result response header; without one, the body
		/// goes to FHttpOutput and is parsed. Null or empty ExpectedStatuses accepts any status;
		/// otherwise the status must match one entry.
		/// </summary>
		protected internal TElJsonEntity PerformContentPost(string Url, TElJsonObject Data, TElStringList AdditionalParameters, int[] ExpectedStatuses, Stream RequestStream, Stream ResponseStream) {
			byte[] DataBytes = null;
			bool ReturnHeadersBack = false;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDisabled)) {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformContentPost", "Url: " + Url);
				if (Data != null)
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformContentPost", "Data: " + Data.Text);
				if (AdditionalParameters != null) {
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformContentPost", "AdditionalParameters:");
					for (int I = 0, ForEndI = AdditionalParameters.Count - 1; I <= ForEndI; I++)
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformContentPost", AdditionalParameters[I]);
				}
				if ((ExpectedStatuses != null) && (ExpectedStatuses.Length > 0)) {
					string Text = "ExpectedStatuses: ";
					// Joins the statuses with commas by looping over all but the last and then
					// appending the last, so [200, 409] prints as "200, 409".
					for (int I = 0, ForEndI = ExpectedStatuses.Length - 2; I <= ForEndI; I++)
						Text = Text + SBStrUtils.__Global.IntToStr(ExpectedStatuses[I]) + ", ";
					Text = Text + SBStrUtils.__Global.IntToStr(ExpectedStatuses[ExpectedStatuses.Length - 1]);
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformContentPost", Text);
				}
				if (RequestStream != null) {
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformContentPost", "RequestStream:");
					SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformContentPost", RequestStream);
				}
			}
			CheckTransport();
			string JsonData;
			try {
				// True means there is no caller stream, so the JSON result must come from the
				// response body itself.
				ReturnHeadersBack = ResponseStream == null;
				try {
					FHttpClient.RequestParameters.CustomHeaders.Clear();
					if (AdditionalParameters != null)
						FHttpClient.RequestParameters.CustomHeaders.Assign(AdditionalParameters);
					if (Data != null) {
						SBUtils.__Global.SetLength(ref DataBytes, 0);
						Data.Write(ref DataBytes, 0);
						// The JSON goes out as UTF-8 text in a header value; the bytes and the
						// string are released as soon as the header is built.
						JsonData = SBStrUtils.__Global.UTF8ToStr(DataBytes);
						SBUtils.__Global.ReleaseArray(ref DataBytes);
						FHttpClient.RequestParameters.CustomHeaders.Add("Dropbox-API-Arg: " + JsonData);
						SBUtils.__Global.ReleaseString(ref JsonData);
					}
					// The caller's stream is attached only for this request and detached in the
					// finally, so the next CheckTransport reattaches FHttpOutput.
					if (!ReturnHeadersBack)
						FHttpClient.OutputStream = ResponseStream;
					if (RequestStream == null)
						FHttpClient.Post(Url, "");
					else
						FHttpClient.Post(Url, RequestStream, false);
				}
				finally {
					if (!ReturnHeadersBack)
						FHttpClient.OutputStream = null;
					FHttpClient.RequestParameters.ContentType = SBStrUtils.__Global.EmptyString;
				}
			}
			catch (Exception E) {
				// A dropped connection is tolerated when a 2xx status was already received, so a
				// complete reply followed by an abrupt close still counts; every other failure is
				// re-thrown.
				if (!((E is EElSocketClientConnectionLostError) && (FHttpClient.ServerStatusCode >= 200) && (FHttpClient.ServerStatusCode < 300)))
					throw;
			}
			TElJsonEntity Result;
			// ParseResponse reads the body buffer; ExtractAPIResult reads the response header
			// instead, because the body went to the caller's stream.
			if (ReturnHeadersBack)
				Result = ParseResponse();
			else
				Result = ExtractAPIResult();
			bool ExpectedStatusReceived;
			// Linear search: with statuses [200, 206] and a server status of 206, the loop stops
			// at the second entry.
			if ((ExpectedStatuses != null) && (ExpectedStatuses.Length > 0)) {
				ExpectedStatusReceived = false;
				for (int I = 0, ForEndI = ExpectedStatuses.Length - 1; I <= ForEndI; I++) {
					if (FHttpClient.ServerStatusCode == ExpectedStatuses[I]) {
						ExpectedStatusReceived = true;
						break;
					}
				}
			} else
				ExpectedStatusReceived = true;
			if (!ExpectedStatusReceived) {
				try {
					// The parsed result goes into the error, and the finally clears the local
					// reference as the exception propagates.
					throw new EElDropboxServerError(FHttpClient.ServerStatusCode, FHttpClient.ServerReasonPhrase, Result);
				}
				finally {
					object Obj = Result;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Result = null;
				}
			}
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDisabled)) {
				// Dumps the caller's response stream at trace level after the transfer.
				if (ResponseStream != null) {
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformContentPost", "ResponseStream:");
					SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformContentPost", ResponseStream);
				}
				if (Result != null)
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformContentPost", "Result: " + Result.Write());
			}
			return Result;
		}

		/// <summary>
		/// Parses whatever the last request left in FHttpOutput and returns null in three cases: an
		/// empty buffer, a Content-Type that is set but does not equal application/json, or a body
		/// that fails to parse. A parse error is logged, not thrown.
		/// </summary>
		protected internal TElJsonEntity ParseResponse() {
			TElJsonEntity Result = null;
			if (SBStreams.__Global.StreamSize(FHttpOutput) == 0)
				return Result;
			string MediaType = FHttpClient.GetHeaderByName(FHttpClient.ResponseHeaders, "Content-Type");
			// An absent Content-Type is still tried as JSON. The type is compared as a whole
			// string, without the parameter stripping that LoadResponseText does.
			if (!SBStrUtils.__Global.StringIsEmpty(MediaType) && !SBStrUtils.__Global.StringEquals(MediaType, "application/json", true))
				return Result;
			byte[] ResponseData = SBStreams.__Global.StreamReadAll(FHttpOutput);
			try {
				Result = TElJsonEntity.Read(ResponseData);
			}
			catch (Exception E) {
				if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDisabled))
					SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "ParseResponse", E);
				Result = null;
			}
			SBUtils.__Global.ReleaseArray(ref ResponseData);
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDisabled) && (Result != null))
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "ParseResponse", "Result: " + Result.Write());
			return Result;
		}

		/// <summary>
		/// Returns the response body as UTF-8 text for error details. It returns an empty string
		/// when the buffer is empty or the media type is set and is not text/plain.
		/// </summary>
		protected internal string LoadResponseText() {
			string Result = SBStrUtils.__Global.EmptyString;
			if (SBStreams.__Global.StreamSize(FHttpOutput) == 0)
				return Result;
			string MediaType = FHttpClient.GetHeaderByName(FHttpClient.ResponseHeaders, "Content-Type");
			// Drops the parameters after the first semicolon: "text/plain; charset=utf-8" has ';'
			// at index 10 and becomes "text/plain" before the comparison.
			int MTEnd = SBStrUtils.__Global.StringIndexOf(MediaType, ';');
			if (MTEnd >= 0)
				MediaType = SBStrUtils.__Global.StringRemove(MediaType, MTEnd);
			if (!SBStrUtils.__Global.StringIsEmpty(MediaType) && !SBStrUtils.__Global.StringEquals(MediaType, "text/plain", true))
				return Result;
			byte[] ResponseData = SBStreams.__Global.StreamReadAll(FHttpOutput);
			Result = SBStrUtils.__Global.UTF8ToStr(ResponseData);
			SBUtils.__Global.ReleaseArray(ref ResponseData);
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDisabled))
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "LoadResponseText", "Result: " + Result);
			return Result;
		}

		/// <summary>
		/// Parses the JSON carried in the Dropbox-API-Result response header. It returns null when
		/// that value cannot be parsed, logging the error instead of throwing. The caller owns a
		/// non-null result.
		/// </summary>
		protected internal TElJsonEntity ExtractAPIResult() {
			string Value = FHttpClient.GetHeaderByName(FHttpClient.ResponseHeaders, "Dropbox-API-Result");
			byte[] ValueBytes = SBStrUtils.__Global.StrToUTF8(Value);
			TElJsonEntity Result;
			try {
				Result = TElJsonEntity.Read(ValueBytes);
			}
			catch (Exception E) {
				if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDisabled))
					SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "ExtractAPIResult", E);
				Result = null;
			}
			SBUtils.__Global.ReleaseArray(ref ValueBytes);
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDisabled) && (Result != null))
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "ExtractAPIResult", "Result: " + Result.Write());
			return Result;
		}

		/// <summary>
		/// Builds a file, folder or deleted-object wrapper from a metadata JSON object, chosen by
		/// its .tag field. Any other tag, or JSON that is not an object, raises an error. The
		/// caller owns the returned object, while the metadata entity stays with the caller.
		/// </summary>
		protected internal TElDropboxDataStorageFileSystemObject CreateFileSystemObjectFromMetadataJSON(TElJsonEntity Metadata) {
			if (!(Metadata is TElJsonObject))
				throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
			TElJsonObject MetadataObject = Metadata as TElJsonObject;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDisabled) && (Metadata != null))
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "CreateFileSystemObjectFromMetadataJSON", "Metadata: " + MetadataObject.Text);
			string Tag = MetadataObject.GetStringValue(".tag");
			TElDropboxDataStorageFileSystemObject Result;
			if (SBStrUtils.__Global.StringEquals(Tag, "file"))
				Result = new TElDropboxDataStorageFile(this);
			else if (SBStrUtils.__Global.StringEquals(Tag, "folder"))
				Result = new TElDropboxDataStorageFolder(this);
			else if (SBStrUtils.__Global.StringEquals(Tag, "deleted"))
				Result = new TElDropboxDataStorageDeletedObject(this);
			else
				throw new EElDropboxDataStorageError(129092, "Unsupported object type");
			// If loading the fields fails, the new wrapper is freed before re-throwing, so the
			// caller never receives a half-filled object.
			try {
				Result.LoadFromJSON(MetadataObject);
			}
			catch (Exception) {
				object Obj = Result;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Result = null;
				throw;
			}
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDisabled) && (Result != null)) {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "CreateFileSystemObjectFromMetadataJSON", "Result Name: " + Result.Name);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "CreateFileSystemObjectFromMetadataJSON", "Result PathDisplay: " + Result.PathDisplay);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "CreateFileSystemObjectFromMetadataJSON", "Result SearchMatchType: " + SBStrUtils.__Global.IntToStr((int)Result.SearchMatchType));
			}
			return Result;
		}

		/// <summary>
		/// Wraps a transfer stream in a TElProxyStream that reports progress. Uploads count bytes
		/// as the HTTP client reads from the stream, and downloads count bytes as it writes into
		/// the stream. Passing TotalBytes of -1 for a download lets HandleProxyAfterWrite take the
		/// total from the response Content-Length.
		/// </summary>
		protected internal Stream CreateProxyStream(Stream BaseStream, long TotalBytes, bool UploadMode, TSBDataStorageProgressFunc ProgressFunc) {
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDisabled)) {
				if (BaseStream != null) {
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "CreateProxyStream", "BaseStream:");
					SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "CreateProxyStream", BaseStream);
				}
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "CreateProxyStream", "TotalBytes: " + SBStrUtils.__Global.IntToStr(TotalBytes));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "CreateProxyStream", "UploadMode: " + SBUtils.__Global.SBBoolToStr(UploadMode));
			}
			TElProxyStream Result = new TElProxyStream(BaseStream);
			if (UploadMode)
				Result.OnAfterRead += HandleProxyAfterRead;
			else
				Result.OnAfterWrite += HandleProxyAfterWrite;
			Stream Output = Result;
			// These counters and the callback are shared fields, so they are reset here for each
			// new transfer.
			FProxyProcessed = 0;
			FProxyTotal = TotalBytes;
			FProxyCurrProgressFunc = ProgressFunc;
			return Output;
		}

		/// <summary>
		/// Does nothing when the callback is null. If the callback sets Cancel, an error is raised
		/// from inside the stream event handler, which stops the transfer.
		/// </summary>
		protected internal void ReportProgress(TSBDataStorageProgressFunc ProgressFunc, TSBDataStorageOperation Operation, long Total, long Current) {
			if (ProgressFunc != null) {
				bool Cancel = false;
				ProgressFunc(Operation, Total, Current, null, ref Cancel);
				if (Cancel)
					throw new EElDropboxDataStorageError(129042, "Synchronous operation has been cancelled");
			}
		}

		/// <summary>
		/// Reports before adding Count, so each report shows the bytes sent before this read. With
		/// reads of 100 and 50 against a total of 150, it reports 0 and then 100; this handler does
		/// not report the final 150.
		/// </summary>
		protected internal void HandleProxyAfterRead(object Sender, long Count) {
			ReportProgress(FProxyCurrProgressFunc, TSBDataStorageOperation.dsoWrite, FProxyTotal, FProxyProcessed);
			FProxyProcessed += Count;
		}

		/// <summary>
		/// Reports after adding Count. When the total is unknown (-1), the first write takes it
		/// from the response Content-Length and first sends a report of 0. For example,
		/// Content-Length 300 with writes of 200 and 100 gives reports of 0, 200 and 300.
		/// </summary>
		protected internal void HandleProxyAfterWrite(object Sender, long Count) {
			if (FProxyTotal == -1) {
				FProxyTotal = FHttpClient.ContentLength;
				if (FProxyProcessed == 0)
					ReportProgress(FProxyCurrProgressFunc, TSBDataStorageOperation.dsoRead, FProxyTotal, 0);
			}
			FProxyProcessed += Count;
			ReportProgress(FProxyCurrProgressFunc, TSBDataStorageOperation.dsoRead, FProxyTotal, FProxyProcessed);
		}

		/// <summary>
		/// Looks up an account by ID, or the current account when the ID is empty. A given
		/// AccountInfo is filled in place and returned; with null, a new object owned by the caller
		/// is created, and it is freed if loading fails. The request parameters and reply JSON are
		/// freed on every path.
		/// </summary>
		protected internal TElDropboxAccountInfo UsersGetAccount(string AccountID, TElDropboxAccountInfo AccountInfo) {
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDisabled))
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "UsersGetAccount", "AccountID: " + AccountID);
			TElDropboxAccountInfo Result;
			if (SBStrUtils.__Global.StringIsEmpty(AccountID)) {
				Result = UsersGetCurrentAccount(AccountInfo);
				return Result;
			}
			TElJsonObject Parameters = new TElJsonObject();
			try {
				Parameters.SetStringValue("account_id", AccountID);
				// Requires status 200 and a non-empty JSON body; anything else raises inside
				// PerformPost.
				TElJsonEntity Metadata = PerformPost("https://api.dropboxapi.com/2/users/get_account", Parameters, "application/json", 200, false);
				try {
					// A reply that parses as JSON but is not an object, such as an array, is
					// rejected here.
					if (!(Metadata is TElJsonObject))
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					if (AccountInfo == null) {
						Result = new TElDropboxAccountInfo(this);
						try {
							Result.Load(Metadata as TElJsonObject);
						}
						catch (Exception) {
							object Obj = Result;
							SBUtils.__Global.FreeAndNil(ref Obj);
							Result = null;
							throw;
						}
					} else {
						AccountInfo.Load(Metadata as TElJsonObject);
						Result = AccountInfo;
					}
				}
				finally {
					object Obj = Metadata;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Metadata = null;
				}
			}
			finally {
				object Obj = Parameters;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Parameters = null;
			}
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDisabled)) {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "UsersGetAccount", "Result AccountID: " + Result.AccountID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "UsersGetAccount", "Result DisplayName: " + Result.DisplayName);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "UsersGetAccount", "Result TeamID: " + Result.TeamID);
			}
			return Result;
		}

		/// <summary>
		/// Uses the same fill-or-create rule as UsersGetAccount, but for the authenticated account,
		/// posting no body and no content type. GetAccountInfo calls it with the null cache field,
		/// so that first call always creates a fresh object.
		/// </summary>
		protected internal TElDropboxAccountInfo UsersGetCurrentAccount(TElDropboxAccountInfo AccountInfo) {
			TElJsonEntity Metadata = PerformPost("https://api.dropboxapi.com/2/users/get_current_account", null, SBStrUtils.__Global.EmptyString, 200, false);
			TElDropboxAccountInfo Result;
			try {
				// Rejects JSON that is not an object before any account object is created or
				// changed.
				if (!(Metadata is TElJsonObject))
					throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
				if (AccountInfo == null) {
					Result = new TElDropboxAccountInfo(this);
					try {
						Result.Load(Metadata as TElJsonObject);
					}
					catch (Exception) {
						object Obj = Result;
						SBUtils.__Global.FreeAndNil(ref Obj);
						Result = null;
						throw;
					}
				} else {
					AccountInfo.Load(Metadata as TElJsonObject);
					Result = AccountInfo;
				}
			}
			finally {
				object Obj = Metadata;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Metadata = null;
			}
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDisabled)) {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "UsersGetCurrentAccount", "Result AccountID: " + Result.AccountID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "UsersGetCurrentAccount", "Result DisplayName: " + Result.DisplayName);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "UsersGetCurrentAccount", "Result TeamID: " + Result.TeamID);
			}
			return Result;
		}
	}
}
