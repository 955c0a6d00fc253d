/*
 * Connects a data storage to Google Drive over a shared HTTPS client. It configures the OAuth2
 * client, maps Drive JSON metadata onto folder, document and file objects, and sends GET, POST,
 * PATCH and DELETE requests. Every request writes its reply into the in-memory buffer FHttpOutput,
 * and ParseServerResponse reads that buffer and empties it. CheckTransport has to run before a
 * request so that the client exists and writes into that buffer. Per-request settings such as
 * ContentType, IfMatch and the override header are reset in finally blocks so they do not carry
 * over to the next call. Progress counters are shared fields, so one instance tracks one proxied
 * transfer at a time.
 */
using System;
using System.ComponentModel;
using System.IO;
using SBJSON;
using SBCustomCertStorage;
using SBSMSG;
using SBSMSGUtils;
using SBCMS;
using SBASN1Tree;
using SBASN1;
using SBDataStorage;
using SBDataStorageUtils;
using SBRBTree;
using SBConstants;
using SBHTTPSUtils;
using SBX509;
using SBHTTPS;
using SBHTTPSClient;
using SBMIME;
using SBRDN;
using SBSharedResource;
using SBUtils;
using SBStrUtils;
using SBSimpleServer;
using SBMIMEUtils;
using SBStreams;
using SBPDF;
using SBDumper;
using SBZLib;
using SBGZipCommon;
using SBZLibCommon;
using SBDumperUtils;
using SBOAuth2;
using SBOverHTTP;
using SBWebSocket;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBStreams.__Global;
using static SBDumper.__Global;
using static SBBaseClasses.__Global;

namespace SBGoogleDriveDataStorage {
	[SBTypes.PopulateAsyncMethods(true)]

	[ToolboxItem(false)]
	public partial class TElGoogleDriveDataStorage : TElCustomDataStorage {
		/// <summary>
		/// Bearer token and its expiry time; they are kept here but nothing in these methods reads
		/// or sets them.
		/// </summary>
		protected internal string FAccessToken;
		protected internal System.DateTime FAccessTokenExpiresAt;
		/// <summary>
		/// SetChunkedUploadChunkSize only accepts a new value that is a multiple of 262144.
		/// </summary>
		protected internal long FChunkedUploadChunkSize;
		protected internal long FChunkedUploadThreshold;
		protected internal string FClientID;
		protected internal string FClientSecret;
		protected internal TElHTTPSClient FHttpClient;
		/// <summary>
		/// Reply buffer owned by this instance. CheckTransport creates it when needed,
		/// SetHttpClient frees it, and ParseServerResponse empties it after each read.
		/// </summary>
		protected internal MemoryStream FHttpOutput;
		protected internal TElOAuth2Client FOAuth;
		/// <summary>
		/// Transfer counters and callback. CreateProxyStream resets them and the proxy event
		/// handlers below update them.
		/// </summary>
		protected internal long FProxyProcessed;
		protected internal TSBDataStorageProgressFunc FProxyProgressFunc;
		protected internal long FProxyTotal;
		protected internal bool FReadOnly;
		protected internal string FRedirectURL;
		protected internal string FRefreshToken;
		/// <summary>
		/// Chooses the OAuth scope: gdrAppData gets the appdata scope, whatever FReadOnly says.
		/// </summary>
		protected internal TSBGoogleDriveRoot FRoot;
		protected internal bool FUpdateViewedDateOnWrite;
		/// <summary>
		/// When true, PerformPatch sends a real PATCH verb; otherwise it sends a POST with an
		/// X-HTTP-Method-Override header.
		/// </summary>
		protected internal bool FUsePatchMethod;
		protected internal TElGoogleDriveTeamDrives FTeamDrives;
		protected internal bool FUseTeamDrives;
		
		/// <summary>
		/// Runs before any request. It fails with 129039 when no client is set, and attaches
		/// FHttpOutput only if the client has no output stream of its own, creating the buffer on
		/// first use.
		/// </summary>
		protected internal void CheckTransport() {
			if (FHttpClient == null) {
				throw new EElGoogleDriveDataStorageError((int)(129039), "The property TElGoogleDriveDataStorage.HTTPClient does not point to a transport component");
			}
			if (FHttpClient.OutputStream == null) {
				if (FHttpOutput == null) {
					FHttpOutput = new MemoryStream();
				}
				FHttpClient.OutputStream = (Stream)(FHttpOutput);
			}
		}
		
		/// <summary>
		/// Always returns a single-element parent list. A null folder maps to the "root" alias, so
		/// items created without a parent land in the top-level folder.
		/// </summary>
		protected internal string[] ConvertParent(TElGoogleDriveFolder AParent) {
			string[] Result = null;
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone) {
				if (AParent != null) {
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ConvertParent", @"AParent ID: " + AParent.ID);
				}
				else {
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ConvertParent", @"AParent: NULL");
				}
			}
			SetLength(ref Result, 1);
			if (AParent == null) {
				Result[0] = "root";
			}
			else {
				Result[0] = AParent.ID;
			}
			return Result;
		}
		
		/// <summary>
		/// Unlike the folder overload, a null team drive gives an empty string rather than "root".
		/// </summary>
		protected internal string[] ConvertParent(TElGoogleDriveTeamDrive AParent) {
			string[] Result = null;
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone) {
				if (AParent != null) {
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ConvertParent", @"AParent ID: " + AParent.ID);
				}
				else {
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ConvertParent", @"AParent: NULL");
				}
			}
			SetLength(ref Result, 1);
			if (AParent == null) {
				Result[0] = "";
			}
			else {
				Result[0] = AParent.ID;
			}
			return Result;
		}
		
		/// <summary>
		/// Takes the "id" of each object in a parents JSON array. For example,
		/// [{"id":"a"},{"id":"b"}] gives ["a","b"], and a null array gives an empty array.
		/// </summary>
		protected internal string[] ConvertParents(TElJsonArray Arr) {
			string[] Result = null;
			int i = 0;
			int I_1 = 0;
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone && Arr != null) {
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ConvertParents", @"Arr: " + Arr.Write());
			}
			if (Arr == null) {
				SetLength(ref Result, 0);
			}
			else {
				SetLength(ref Result, Arr.Length);
				I_1 = Arr.Length - 1;
				i = 0;
				// The do-while runs i from 0 through Length-1. The guard skips it for an empty
				// array, where I_1 is -1.
				if (i <= I_1) {
					var tmp1 = I_1 + 1;
					do {
						Result[i] = Arr.GetObjectIfExists(i).GetStringValue(@"id");
						i++;
					} while ((i != tmp1));
				}
			}
			// Logs each parent ID on its own line after the array is built.
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone) {
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ConvertParents", @"Result:");
				string[] tmp2 = Result;
				if (tmp2 == null) {
					I_1 = 0;
				}
				else {
					I_1 = tmp2.Length;
				}
				I_1 = I_1 - 1;
				i = 0;
				if (i <= I_1) {
					var tmp3 = I_1 + 1;
					do {
						Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ConvertParents", Result[i]);
						i++;
					} while ((i != tmp3));
				}
			}
			return Result;
		}
		
		/// <summary>
		/// Picks the object class from the JSON mimeType only; the Data fields are not loaded into
		/// the new object here.
		/// </summary>
		protected internal TElGoogleDriveDataStorageObject CreateDataObject(TElJsonObject Data) {
			TElGoogleDriveDataStorageObject Result = null;
			string MIMEType = null;
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone) {
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CreateDataObject", @"Data: " + Data.Text);
			}
			// A missing mimeType falls back to an empty string, which matches neither test below,
			// so the item becomes a plain file.
			MIMEType = Data.GetStringValue(@"mimeType", new string(' ', 0));
			// The folder test must come first, because the folder MIME type also starts with the
			// "application/vnd.google-apps." prefix tested next. For example,
			// "application/vnd.google-apps.spreadsheet" becomes a TElGoogleDocument and
			// "image/png" becomes a TElGoogleDriveFile.
			if (StringEquals(MIMEType, "application/vnd.google-apps.folder")) {
				Result = (TElGoogleDriveDataStorageObject)(new TElGoogleDriveFolder(this));
			}
			else if (StringStartsWith(MIMEType, "application/vnd.google-apps.")) {
				Result = (TElGoogleDriveDataStorageObject)(new TElGoogleDocument(this));
			}
			else {
				Result = (TElGoogleDriveDataStorageObject)(new TElGoogleDriveFile(this));
			}
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone && Result != null) {
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CreateDataObject", @"Result ID: " + Result.ID);
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CreateDataObject", @"Result Kind: " + Result.Kind);
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CreateDataObject", @"Result Parent: " + Result.Parent);
			}
			return Result;
		}
		
		/// <summary>
		/// Builds a new OAuth2 client for the authorization-code flow from the stored client ID,
		/// secret and redirect URL. The caller owns the result.
		/// </summary>
		protected internal TElOAuth2Client CreateOAuthClient() {
			TElOAuth2Client Result = null;
			Result = new TElOAuth2Client();
			Result.AuthURL = @"https://accounts.google.com/o/oauth2/auth";
			Result.ClientID = FClientID;
			Result.ClientSecret = FClientSecret;
			Result.GrantType = TSBOAuth2GrantType.oauthAuthorizationCode;
			// With no redirect URL configured, the out-of-band URN is used, so the authorization
			// code is shown to the user instead of being sent to a local address.
			if (StringIsEmpty(FRedirectURL)) {
				Result.RedirectURL = @"urn:ietf:wg:oauth:2.0:oob";
			}
			else {
				Result.RedirectURL = FRedirectURL;
			}
			if (FRoot == TSBGoogleDriveRoot.gdrAppData) {
				Result.Scope = @"https://www.googleapis.com/auth/drive.appdata";
			}
			else {
				// For ordinary roots, FReadOnly picks the read-only Drive scope; otherwise full
				// Drive access is requested.
				if (FReadOnly) {
					Result.Scope = @"https://www.googleapis.com/auth/drive.readonly";
				}
				else {
					Result.Scope = @"https://www.googleapis.com/auth/drive";
				}
			}
			Result.TokenURL = @"https://accounts.google.com/o/oauth2/token";
			Result.UseURLParams = false;
			return Result;
		}
		
		/// <summary>
		/// Wraps a stream so progress is reported as data passes through. An upload counts bytes
		/// read from the local source, and a download counts bytes written into the local target.
		/// </summary>
		protected internal TElProxyStream CreateProxyStream(Stream Stream, long TotalBytes, bool UploadMode, TSBDataStorageProgressFunc ProgressFunc) {
			TElProxyStream Result = default(TElProxyStream);
			Result = new TElProxyStream(Stream);
			if (UploadMode) {
				Result.OnAfterRead += HandleProxyAfterRead;
			}
			else {
				Result.OnAfterWrite += HandleProxyAfterWrite;
			}
			// Resets the shared counters. Starting a second proxied transfer on the same instance
			// would overwrite the first one's totals.
			FProxyProcessed = 0;
			FProxyTotal = TotalBytes;
			FProxyProgressFunc = ProgressFunc;
			return Result;
		}
		
		/// <summary>
		/// Unlike ReportProgress, this returns the cancel flag instead of throwing, and falls back
		/// to DSDefaultProgressFunc when no callback is given.
		/// </summary>
		protected internal bool DoProgressCancel(TSBDataStorageProgressFunc ProgressFunc, TSBDataStorageOperation Operation, long Total, long Current) {
			bool Result = false;
			if (ProgressFunc != null) {
				ProgressFunc(Operation, Total, Current, null, ref Result);
			}
			else {
				DSDefaultProgressFunc(Operation, Total, Current, null, ref Result);
			}
			return Result;
		}
		
		/// <summary>
		/// Ends a resumable upload with an empty PUT to the session URL and loads the final
		/// metadata into Obj. It does nothing when Obj already has an ID or has no session URL.
		/// </summary>
		protected internal void FinishUploading(TElGoogleDriveFile Obj) {
			int ReplyCode = 0;
			TElJsonObject Reply = null;
			if (!StringIsEmpty(Obj.FID) || StringIsEmpty(Obj.FResumableUploadUrl)) {
			}
			else {
				// Uses the client directly without CheckTransport. It first re-points output at
				// the buffer and clears range, content-type and custom headers that earlier chunk
				// uploads may have left behind.
				FHttpClient.OutputStream = (Stream)(FHttpOutput);
				StreamClear(FHttpOutput);
				FHttpClient.RequestParameters.CustomHeaders.Clear();
				FHttpClient.RequestParameters.ContentType = new string(' ', 0);
				FHttpClient.RequestParameters.ContentRangeStart = 0;
				FHttpClient.RequestParameters.ContentRangeEnd = 0;
				FHttpClient.RequestParameters.ContentRangeFullSize = 0;
				ReplyCode = FHttpClient.Put(Obj.ResumableUploadUrl, new Byte[0]);
				// An empty reply cannot be parsed, so the error carries the HTTP status and reason
				// phrase instead.
				if (StreamSize(FHttpOutput) == 0) {
					throw new EElGoogleDriveDataStorageError((int)129075, FHttpClient.ServerStatusCode, "Failed to complete the resumable upload\r\n" + "Status: {0}; message: {1}", FHttpClient.ServerStatusCode, FHttpClient.ServerReasonPhrase);
				}
				Reply = (TElJsonObject)(ParseServerResponse());
				// RaiseServerError frees Reply and always throws, so the load below runs only for
				// code 200.
				if (ReplyCode != 200) {
					RaiseServerError(ReplyCode, ref Reply);
				}
				try {
					Obj.Load(Reply, false);
				} finally  {
					FreeAndNil(ref Reply);
				}
				// Clearing the session URL makes a repeated call a no-op.
				Obj.FResumableUploadUrl = @"";
			}
		}
		
		/// <summary>
		/// Reports before adding Count, so each report shows the bytes read before this block. For
		/// example, with three 100-byte reads and a total of 300, the reports are 0, 100 and 200,
		/// and 300 is never reported here.
		/// </summary>
		protected internal void HandleProxyAfterRead(object Sender, long Count) {
			ReportProgress(FProxyProgressFunc, TSBDataStorageOperation.dsoWrite, FProxyTotal, FProxyProcessed);
			FProxyProcessed += Count;
		}
		
		protected internal void HandleProxyAfterWrite(object Sender, long Count) {
			// A total of -1 means the size was unknown. It is taken from the reply's ContentLength
			// on the first write, and a 0 report is sent first if nothing has been counted yet.
			if (FProxyTotal == -1) {
				FProxyTotal = FHttpClient.ContentLength;
				if (FProxyProcessed == 0) {
					ReportProgress(FProxyProgressFunc, TSBDataStorageOperation.dsoRead, FProxyTotal, 0);
				}
			}
			// Here the count is added before reporting, so the last report equals the bytes
			// written. For example, 0, 100, 200, 300 for a 300-byte body.
			FProxyProcessed += Count;
			ReportProgress(FProxyProgressFunc, TSBDataStorageOperation.dsoRead, FProxyTotal, FProxyProcessed);
		}
		
		/// <summary>
		/// Always throws. It frees Response in finally and sets the caller's variable to null
		/// through the ref parameter, so callers must not use their reply afterwards.
		/// </summary>
		protected internal void RaiseServerError(int HTTPCode, ref TElJsonObject Response) {
			TElJsonEntity J = null;
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone) {
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "RaiseServerError", @"HTTPCode: " + IntToStr(HTTPCode));
			}
			// A null reply gives 129066. A reply with no "error" object, or one that is not an
			// object, gives 129060. Otherwise it throws EElGoogleDriveServerError built from the
			// error object.
			if (Response == null) {
				throw new EElGoogleDriveDataStorageError((int)129066, (int)HTTPCode, @"Invalid server response received");
			}
			try {
				J = Response.GetValueIfExists("error");
				if ((J == null) || !(J is TElJsonObject)) {
					throw new EElGoogleDriveDataStorageError((int)129060, (int)HTTPCode, @"Invalid server response received");
				}
				throw new EElGoogleDriveServerError((int)129072, (int)HTTPCode, (TElJsonObject)(J as TElJsonObject));
			}
			finally {
				FreeAndNil(ref Response);
			}
		}
		
		/// <summary>
		/// Turns the buffered reply into a JSON object that the caller then owns. An empty buffer
		/// gives error 129069.
		/// </summary>
		protected internal TElJsonObject ParseServerResponse() {
			TElJsonObject Result = default(TElJsonObject);
			TElJsonEntity JSON = null;
			Byte[] JSONText = null;
			if (StreamSize(FHttpOutput) == 0) {
				throw new EElGoogleDriveDataStorageError((int)129069, @"Empty server response received");
			}
			SetLength(ref JSONText, (int)StreamSize(FHttpOutput));
			try {
				FHttpOutput.Position = 0;
				StreamRead(FHttpOutput, JSONText, 0, (int)(GetLength(JSONText)));
				// The buffer is emptied before parsing, so the next request starts clean even if
				// parsing fails.
				StreamClear(FHttpOutput);
				try {
					JSON = (TElJsonEntity)(TElJsonEntity.Read(JSONText));
				}
				catch (Exception E_1) {
					// When DefaultExceptionHandler returns true, the original exception is
					// rethrown; otherwise the parser message is wrapped in error 129069.
					if (DefaultExceptionHandler(E_1, InternalObjectID)) {
						throw ;
					}
					throw new EElGoogleDriveDataStorageError((int)129069, @"Invalid server response received" + "\r\n" + E_1.Message);
				}
			}
			finally {
				ReleaseArray(ref JSONText);
			}
			// A valid JSON value that is not an object, such as an array, is freed and rejected.
			if ((JSON == null) || !(JSON is TElJsonObject)) {
				FreeAndNil(ref JSON);
				throw new EElGoogleDriveDataStorageError((int)129069, @"Invalid server response received");
			}
			Result = (TElJsonObject)(JSON as TElJsonObject);
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone && Result != null) {
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ParseServerResponse", @"Result: " + Result.Text);
			}
			return Result;
		}
		
		/// <summary>
		/// Raises error 129042 when the callback sets Cancel. With no callback it does nothing,
		/// unlike DoProgressCancel, which falls back to a default.
		/// </summary>
		protected internal void ReportProgress(TSBDataStorageProgressFunc ProgressFunc, TSBDataStorageOperation Operation, long Total, long Current) {
			bool Cancel = false;
			if (ProgressFunc != null) {
				ProgressFunc(Operation, Total, Current, null, ref Cancel);
				if (Cancel) {
					throw new EElGoogleDriveDataStorageError((int)129042, @"Operation interrupted by user");
				}
			}
		}
		
		/// <summary>
		/// Detaches the owned buffer only from a client that still writes into it, then frees the
		/// buffer. CheckTransport creates a new one on the next request.
		/// </summary>
		protected internal void SetHttpClient(TElHTTPSClient Value) {
			if (FHttpClient != null) {
				if (FHttpClient.OutputStream == (Stream)(FHttpOutput)) {
					FHttpClient.OutputStream = null;
				}
				FreeAndNil(ref FHttpOutput);
			}
			FHttpClient = (TElHTTPSClient)(Value);
		}
		
		protected internal void SetChunkedUploadChunkSize(long Value) {
			// The mask 262143 is 2^18-1, so a nonzero result means Value is not a multiple of
			// 262144. For example, 524288 passes and 300000 fails. Re-setting the current value
			// skips the check.
			if ((FChunkedUploadChunkSize != Value) && ((Value & 262143) != 0)) {
				throw new EElGoogleDriveDataStorageError((int)129030, @"Upload chunk size must be at least and a multiple of 262144 bytes (256KB)");
			}
			FChunkedUploadChunkSize = (long)(Value);
		}
		
		protected internal void SetChunkedUploadThreshold(long Value) {
			// The threshold must be at least 262144 and not below the chunk size. For example,
			// with a chunk size of 524288, a threshold of 262144 is rejected.
			if ((FChunkedUploadThreshold != Value) && ((Value < 262144) || (Value < FChunkedUploadChunkSize))) {
				throw new EElGoogleDriveDataStorageError((int)129030, @"Chunked upload threshold must be at least 262144 bytes (256KB) and cannot be less then the chunk size");
			}
			FChunkedUploadThreshold = (long)(Value);
		}
		
		protected internal int GetTeamDriveCount() {
			return FTeamDrives.Count;
		}
		
		/// <summary>
		/// Sends a DELETE and returns the HTTP status without checking it, so callers decide what
		/// counts as success. Response stays null when the reply is empty and that is allowed.
		/// </summary>
		protected internal int PerformDelete(string Url, bool AllowEmptyResponse, out TElJsonObject Response) {
			int Result = 0;
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone) {
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformDelete", @"Url: " + Url);
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformDelete", @"AllowEmptyResponse: " + SBBoolToStr(AllowEmptyResponse));
			}
			CheckTransport();
			Response = null;
			StreamClear(FHttpOutput);
			try {
				Result = (int)(FHttpClient.Delete(Url));
			} finally  {
				// IfMatch is cleared even when the request throws, so a precondition set by the
				// caller applies to exactly one request.
				FHttpClient.RequestParameters.IfMatch = new string(' ', 0);
			}
			if (StreamSize(FHttpOutput) == 0) {
				if (AllowEmptyResponse) {
					return Result;
				}
				throw new EElGoogleDriveDataStorageError((int)129069, @"Empty server response received");
			}
			Response = (TElJsonObject)(ParseServerResponse());
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone) {
				if (Response != null) {
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformDelete", @"Response: " + Response.Text);
				}
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformDelete", @"Result: " + IntToStr(Result));
			}
			return Result;
		}
		
		/// <summary>
		/// Same pattern as PerformDelete but with GET. GET never sends If-Match, so IfMatch is not
		/// reset here.
		/// </summary>
		protected internal int PerformGet(string Url, bool AllowEmptyResponse, out TElJsonObject Response) {
			int Result = 0;
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone) {
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformGet", @"Url: " + Url);
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformGet", @"AllowEmptyResponse: " + SBBoolToStr(AllowEmptyResponse));
			}
			CheckTransport();
			Response = null;
			StreamClear(FHttpOutput);
			Result = FHttpClient.Get(Url);
			if (StreamSize(FHttpOutput) == 0) {
				if (AllowEmptyResponse) {
					return Result;
				}
				throw new EElGoogleDriveDataStorageError((int)129069, @"Empty server response received");
			}
			Response = (TElJsonObject)(ParseServerResponse());
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone) {
				if (Response != null) {
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformGet", @"Response: " + Response.Text);
				}
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformGet", @"Result: " + IntToStr(Result));
			}
			return Result;
		}
		
		/// <summary>
		/// Serializes Changes as the JSON body and sends it as a PATCH, either directly or through
		/// a POST that carries a method-override header.
		/// </summary>
		protected internal int PerformPatch(string Url, TElJsonObject Changes, bool AllowEmptyResponse, out TElJsonObject Response) {
			int Result = 0;
			MemoryStream Req = null;
			int OverrHeader = 0;
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone) {
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPatch", @"Url: " + Url);
				if (Changes != null) {
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPatch", @"Changes: " + Changes.Text);
				}
			}
			CheckTransport();
			// -1 means no override header was added. Otherwise it holds the header's index so
			// finally can remove exactly that entry.
			OverrHeader = -1;
			Response = null;
			StreamClear(FHttpOutput);
			Req = new MemoryStream();
			try {
				Changes.Write(Req);
				SetStreamPosition(Req, 0);
				FHttpClient.RequestParameters.ContentType = @"application/json";
				if (FUsePatchMethod) {
					Result = FHttpClient.CustomRequest(Url, "PATCH", Req, false);
				}
				else {
					OverrHeader = FHttpClient.RequestParameters.CustomHeaders.Add(@"X-HTTP-Method-Override: PATCH");
					Result = FHttpClient.Post(Url, Req, false);
				}
			} finally  {
				FHttpClient.RequestParameters.ContentType = new string(' ', 0);
				FHttpClient.RequestParameters.IfMatch = new string(' ', 0);
				if (OverrHeader >= 0) {
					FHttpClient.RequestParameters.CustomHeaders.RemoveAt(OverrHeader);
				}
				FreeAndNil(ref Req);
			}
			if (StreamSize(FHttpOutput) == 0) {
				if (AllowEmptyResponse) {
					return Result;
				}
				throw new EElGoogleDriveDataStorageError((int)129069, @"Empty server response received");
			}
			Response = (TElJsonObject)(ParseServerResponse());
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone) {
				if (Response != null) {
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPatch", @"Response: " + Response.Text);
				}
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPatch", @"Result: " + IntToStr(Result));
			}
			return Result;
		}
		
		/// <summary>
		/// POST with an empty body; it also resets IfMatch afterwards.
		/// </summary>
		protected internal int PerformPost(string Url, bool AllowEmptyResponse, out TElJsonObject Response) {
			int Result = 0;
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone) {
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", @"Url: " + Url);
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", @"AllowEmptyResponse: " + SBBoolToStr(AllowEmptyResponse));
			}
			CheckTransport();
			Response = null;
			StreamClear(FHttpOutput);
			try {
				Result = (int)(FHttpClient.Post(Url, (string)("")));
			} finally  {
				FHttpClient.RequestParameters.IfMatch = new string(' ', 0);
			}
			if (StreamSize(FHttpOutput) == 0) {
				if (AllowEmptyResponse) {
					return Result;
				}
				throw new EElGoogleDriveDataStorageError((int)129069, @"Empty server response received");
			}
			Response = (TElJsonObject)(ParseServerResponse());
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone) {
				if (Response != null) {
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", @"Response: " + Response.Text);
				}
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", @"Result: " + IntToStr(Result));
			}
			return Result;
		}
		
		/// <summary>
		/// POST with a JSON body. A null Info falls through to the body-less overload above.
		/// </summary>
		protected internal int PerformPost(string Url, TElJsonObject Info, bool AllowEmptyResponse, out TElJsonObject Response) {
			int Result = 0;
			MemoryStream Req = null;
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone) {
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", @"Url: " + Url);
				if (Info != null) {
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", @"Info: " + Info.Text);
				}
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", @"AllowEmptyResponse: " + SBBoolToStr(AllowEmptyResponse));
			}
			if (Info == null) {
				Result = PerformPost(Url, AllowEmptyResponse, out Response);
				return Result;
			}
			CheckTransport();
			Response = null;
			StreamClear(FHttpOutput);
			Req = new MemoryStream();
			try {
				Info.Write(Req);
				SetStreamPosition(Req, 0);
				FHttpClient.RequestParameters.ContentType = @"application/json";
				Result = FHttpClient.Post(Url, Req, false);
			} finally  {
				// Resets the content type and If-Match in finally so a JSON body's headers do not
				// leak into a later GET or DELETE.
				FHttpClient.RequestParameters.ContentType = new string(' ', 0);
				FHttpClient.RequestParameters.IfMatch = new string(' ', 0);
				FreeAndNil(ref Req);
			}
			if (StreamSize(FHttpOutput) == 0) {
				if (AllowEmptyResponse) {
					return Result;
				}
				throw new EElGoogleDriveDataStorageError((int)129069, @"Empty server response received");
			}
			Response = (TElJsonObject)(ParseServerResponse());
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone) {
				if (Response != null) {
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", @"Response: " + Response.Text);
				}
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", @"Result: " + IntToStr(Result));
			}
			return Result;
		}
	}
}
