/*
 * Wraps six Dropbox API v2 file calls: polling a batch-delete job, permanently deleting a path,
 * searching, listing revisions, downloading and uploading. Each method builds a JSON request,
 * sends it with PerformPost to the api host or PerformContentPost to the content host, checks the
 * reply, and turns file metadata into TElDropboxDataStorageFileSystemObject instances. Request,
 * response and header list are released in nested finally blocks, innermost first, so they are
 * freed even when the call or the parsing throws. When metadata cannot be parsed, search,
 * revisions, download and upload rethrow unless LiberalMode is set, in which case they log and
 * carry on. Debug logging at entry and exit runs only when a global dumper exists and its level is
 * nonzero.
 */
namespace SBDropboxDataStorage {
	using SBDataStorage;
	public partial class TElDropboxDataStorage : TElCustomDataStorage {
		/// <summary>
		/// Polls a batch-delete job once and reports whether it has finished: true for a ".tag" of
		/// "complete", false for "in_progress", and an EElDropboxDataStorageError (129035) for any
		/// other tag. Callers needing the final state must call it repeatedly until it returns
		/// true.
		/// </summary>
		protected internal bool FilesDeleteBatchCheck(string AsyncJobID) {
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDeleteBatchCheck", ("AsyncJobID: " + AsyncJobID));
			bool Complete = false;
			SBJSON.TElJsonObject Request = new SBJSON.TElJsonObject();
			try {
				Request.SetStringValue("async_job_id", AsyncJobID);
				// Only status 200 is accepted as success.
				SBJSON.TElJsonEntity Response = PerformPost("https://api.dropboxapi.com/2/files/delete_batch/check", Request, "application/json", 200, false);
				try {
					// A response that is not a JSON object throws code 129060. This includes a
					// null response, since the is test is false for null.
					if (!(Response is SBJSON.TElJsonObject))
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					// The empty default means a reply with no ".tag" falls through to the
					// "Unexpected message" branch rather than being read as in progress.
					string RespTag = (Response as SBJSON.TElJsonObject).GetStringValue(".tag", "");
					if (SBStrUtils.__Global.StringEquals(RespTag, "complete"))
						Complete = true;
					else if (SBStrUtils.__Global.StringEquals(RespTag, "in_progress"))
						Complete = false;
					else
						throw new EElDropboxDataStorageError(129035, "Unexpected message");
				}
				finally {
					{
						// FreeAndNil takes a ref object, so the typed local is copied into an
						// object temp and the result is copied back. This leaves Response holding
						// whatever FreeAndNil left in the temp.
						object Tmp = Response;
						SBUtils.__Global.FreeAndNil(ref Tmp);
						Response = (SBJSON.TElJsonEntity)Tmp;
					}
				}
			}
			finally {
				{
					// The request is released in the outer finally, after the response, so it is
					// freed even when PerformPost itself throws.
					object Tmp = Request;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					Request = (SBJSON.TElJsonObject)Tmp;
				}
			}
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDeleteBatchCheck", ("Result: " + SBUtils.__Global.SBBoolToStr(Complete)));
			return Complete;
		}
		
		/// <summary>
		/// Permanently deletes one path and returns the metadata object built from the reply, or
		/// null. Unlike the other methods, a malformed reply never throws: a non-object reply or a
		/// conversion failure yields null whatever LiberalMode is. Exceptions from PerformPost are
		/// not caught here.
		/// </summary>
		protected internal TElDropboxDataStorageFileSystemObject FilesPermanentlyDelete(string Path) {
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesPermanentlyDelete", ("Path: " + Path));
			TElDropboxDataStorageFileSystemObject Result = null;
			
			SBJSON.TElJsonObject Request = new SBJSON.TElJsonObject();
			try {
				Request.SetStringValue("path", Path);
				SBJSON.TElJsonEntity Response = PerformPost("https://api.dropboxapi.com/2/files/permanently_delete", Request, "application/json", 200, false);
				try {
					if (Response is SBJSON.TElJsonObject) {
						try {
							// The whole response object is treated as the metadata of the deleted
							// entry.
							Result = CreateFileSystemObjectFromMetadataJSON(Response);
						}
						catch (System.Exception ExceptionVariable) {
							if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
								SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesPermanentlyDelete", ExceptionVariable);
							// Conversion errors are logged and swallowed, so callers must test the
							// result for null.
							Result = null;
						}
					}
					else {
						// A non-object reply gives null instead of the 129060 error that the
						// sibling methods raise.
						Result = null;
					}
				}
				finally {
					{
						object Tmp = Response;
						SBUtils.__Global.FreeAndNil(ref Tmp);
						Response = (SBJSON.TElJsonEntity)Tmp;
					}
				}
			}
			finally {
				{
					object Tmp = Request;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					Request = (SBJSON.TElJsonObject)Tmp;
				}
			}
			
			// The Result != null test keeps the exit logging from dereferencing a null result.
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0) && (Result != null)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesPermanentlyDelete", ("Result Name: " + Result.Name));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesPermanentlyDelete", ("Result PathDisplay: " + Result.PathDisplay));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesPermanentlyDelete", ("Result SearchMatchType: " + SBStrUtils.__Global.IntToStr((int) Result.SearchMatchType)));
			}
			return Result;
		}
		
		/// <summary>
		/// Runs one page of a search and appends the matches to Objects; the list is not cleared
		/// first. MoreResultsAvailable and NextStart describe the following page. Example: with
		/// Start 0 and MaxResults 20, a reply with more=true and start=20 sets NextStart to 20,
		/// which the caller passes as Start on the next call.
		/// </summary>
		protected internal void FilesSearch(string Path, string Query, int Start, int MaxResults, TSBDropboxSearchMode SearchMode, TElDataStorageObjectList Objects, ref bool MoreResultsAvailable, ref int NextStart) {
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesSearch", ("Path: " + Path));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesSearch", ("Query: " + Query));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesSearch", ("Start: " + SBStrUtils.__Global.IntToStr(Start)));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesSearch", ("MaxResults: " + SBStrUtils.__Global.IntToStr(MaxResults)));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesSearch", ("SearchMode: " + SBStrUtils.__Global.IntToStr((int) SearchMode)));
			}
			SBJSON.TElJsonObject Request = new SBJSON.TElJsonObject();
			try {
				Request.SetStringValue("path", Path);
				Request.SetStringValue("query", Query);
				Request.SetIntegerValue("start", Start);
				Request.SetIntegerValue("max_results", MaxResults);
				// The search mode enum is sent as its string form through SearchModeToStr.
				Request.SetStringValue("mode", __Global.SearchModeToStr(SearchMode));
				SBJSON.TElJsonEntity Response = PerformPost("https://api.dropboxapi.com/2/files/search", Request, "application/json", 200, false);
				try {
					if (!(Response is SBJSON.TElJsonObject))
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					// If "matches" is missing, nothing is added, but the paging fields below are
					// still read.
					SBJSON.TElJsonArray Matches = (Response as SBJSON.TElJsonObject).GetArrayIfExists("matches");
					if (Matches != null) {
						// Counted loop over indexes 0..Length-1: stop starts at the last index, is
						// bumped by one, and the do-while runs until i reaches it. For Length 3,
						// stop goes 2 then 3 and i takes 0, 1, 2. An empty array fails the i <=
						// stop test and runs no iterations.
						int stop = Matches.Length - 1;
						int i = 0;
						if (i <= stop) {
							stop++;
							do {
								
								// Array items that are not objects, and matches without a
								// "metadata" object, are skipped without error.
								if (Matches[i] is SBJSON.TElJsonObject) {
									SBJSON.TElJsonObject ThisMatch = Matches[i] as SBJSON.TElJsonObject;
									SBJSON.TElJsonObject Metadata = ThisMatch.GetObjectIfExists("metadata");
									
									if (Metadata != null) {
										try {
											// Only the inner "metadata" object is converted; the
											// surrounding match wrapper is not passed on.
											TElDropboxDataStorageFileSystemObject Object = CreateFileSystemObjectFromMetadataJSON(Metadata);
											Object.AddToList(Objects);
										}
										catch (System.Exception ExceptionVariable) {
											// In strict mode the exception propagates and the
											// paging outputs are left unset, but objects from
											// earlier matches stay in Objects.
											if (!LiberalMode)
												throw ;
											if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
												SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesSearch", ExceptionVariable);
										}
									}
								};
								i ++;
							}
							while(!(i == stop));
						}
					};
					// When the fields are absent, the defaults of false and 0 make a reply without
					// paging data look like a final page.
					MoreResultsAvailable = (Response as SBJSON.TElJsonObject).GetBooleanValue("more", false);
					// The reply carries a 64-bit integer that is narrowed to int for NextStart.
					NextStart = (int) (Response as SBJSON.TElJsonObject).GetIntegerValue("start", ((long) (0)));
				}
				finally {
					{
						object Tmp = Response;
						SBUtils.__Global.FreeAndNil(ref Tmp);
						Response = (SBJSON.TElJsonEntity)Tmp;
					}
				}
			}
			finally {
				{
					object Tmp = Request;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					Request = (SBJSON.TElJsonObject)Tmp;
				}
			}
			// The exit log walks the whole of Objects, so it also lists any entries that were
			// already in the list before this call.
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0)) {
				if (Objects != null) {
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesSearch", "Objects:");
					int stop = Objects.Count - 1;
					int i = 0;
					if (i <= stop) {
						stop++;
						do {
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesSearch", ("Name: " + Objects[i].Name));
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesSearch", ("PathDisplay: " + (Objects[i] as TElDropboxDataStorageFileSystemObject).PathDisplay));
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesSearch", ("SearchMatchType: " + SBStrUtils.__Global.IntToStr((int) (Objects[i] as TElDropboxDataStorageFileSystemObject).SearchMatchType)));
							i ++;
						}
						while(!(i == stop));
					}
				}
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesSearch", ("MoreResultsAvailable: " + SBUtils.__Global.SBBoolToStr(MoreResultsAvailable)));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesSearch", ("NextStart: " + SBStrUtils.__Global.IntToStr(NextStart)));
			}
		}
		
		/// <summary>
		/// Lists the revisions of one path, appending each revision to Objects as a new
		/// TElDropboxDataStorageFile and setting IsDeleted from the reply. A non-positive
		/// MaxRevisions is sent as 100.
		/// </summary>
		protected internal void FilesListRevisions(string Path, int MaxRevisions, TElDataStorageObjectList Objects, ref bool IsDeleted) {
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListRevisions", ("Path: " + Path));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListRevisions", ("MaxRevisions: " + SBStrUtils.__Global.IntToStr(MaxRevisions)));
			}
			SBJSON.TElJsonObject Request = new SBJSON.TElJsonObject();
			try {
				// Example: MaxRevisions 0 or -5 is sent as limit 100, while 30 is sent unchanged.
				// The entry log above shows the caller's value, before this default is applied.
				if (MaxRevisions <= 0)
					MaxRevisions = 100;
				Request.SetStringValue("path", Path);
				Request.SetIntegerValue("limit", MaxRevisions);
				SBJSON.TElJsonEntity Response = PerformPost("https://api.dropboxapi.com/2/files/list_revisions", Request, "application/json", 200, false);
				try {
					if (!(Response is SBJSON.TElJsonObject))
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					// IsDeleted is assigned before the entries are parsed, so it is already set
					// even if a later entry throws in strict mode.
					IsDeleted = (Response as SBJSON.TElJsonObject).GetBooleanValue("is_deleted", false);
					SBJSON.TElJsonArray Entries = (Response as SBJSON.TElJsonObject).GetArrayIfExists("entries");
					if (Entries != null) {
						int stop = Entries.Length - 1;
						int i = 0;
						if (i <= stop) {
							stop++;
							do {
								
								if (Entries[i] is SBJSON.TElJsonObject) {
									// Every entry becomes a file object built here directly;
									// CreateFileSystemObjectFromMetadataJSON is not used for
									// revisions.
									TElDropboxDataStorageFileSystemObject Object = new TElDropboxDataStorageFile(this);
									try {
										Object.LoadFromJSON(Entries[i] as SBJSON.TElJsonObject);
										Object.AddToList(Objects);
									}
									catch (System.Exception ExceptionVariable) {
										{
											// The object built for a failed entry is freed here,
											// before the error is rethrown or logged, so it is not
											// left allocated in either mode.
											object Tmp = Object;
											SBUtils.__Global.FreeAndNil(ref Tmp);
											Object = (TElDropboxDataStorageFileSystemObject)Tmp;
										}
										if (!LiberalMode)
											throw ;
										if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
											SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListRevisions", ExceptionVariable);
									}
								};
								i ++;
							}
							while(!(i == stop));
						}
					}
				}
				finally {
					{
						object Tmp = Response;
						SBUtils.__Global.FreeAndNil(ref Tmp);
						Response = (SBJSON.TElJsonEntity)Tmp;
					}
				}
			}
			finally {
				{
					object Tmp = Request;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					Request = (SBJSON.TElJsonObject)Tmp;
				}
			}
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0)) {
				if (Objects != null) {
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListRevisions", "Objects:");
					int stop = Objects.Count - 1;
					int i = 0;
					if (i <= stop) {
						stop++;
						do {
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListRevisions", ("Name: " + Objects[i].Name));
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListRevisions", ("PathDisplay: " + (Objects[i] as TElDropboxDataStorageFileSystemObject).PathDisplay));
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListRevisions", ("SearchMatchType: " + SBStrUtils.__Global.IntToStr((int) (Objects[i] as TElDropboxDataStorageFileSystemObject).SearchMatchType)));
							i ++;
						}
						while(!(i == stop));
					}
				}
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListRevisions", ("IsDeleted: " + SBUtils.__Global.SBBoolToStr(IsDeleted)));
			}
		}
		
		/// <summary>
		/// Downloads a path into Stream, optionally limited to a byte range, and returns the file
		/// metadata sent with the content. The metadata is loaded into OrigObject when it is
		/// supplied, otherwise into a new file object. An Offset or Size of -1 means unspecified.
		/// </summary>
		protected internal TElDropboxDataStorageFileSystemObject FilesDownload(string Path, long Offset, long Size, System.IO.Stream Stream, TElDropboxDataStorageFileSystemObject OrigObject) {
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDownload", ("Path: " + Path));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDownload", ("Offset: " + SBStrUtils.__Global.IntToStr(Offset)));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDownload", ("Size: " + SBStrUtils.__Global.IntToStr(Size)));
				// At trace level, the stream contents as they stand before the download are
				// dumped.
				if (Stream != null) {
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDownload", "Stream:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDownload", Stream);
				}
			}
			TElDropboxDataStorageFileSystemObject Result = null;
			
			SBJSON.TElJsonObject Request = new SBJSON.TElJsonObject();
			try {
				Request.SetStringValue("path", Path);
				SBStringList.TElStringList AdditionalHeaders = new SBStringList.TElStringList();
				try {
					// Builds an HTTP Range header. Offset 100 with Size 50 gives "bytes=100-149";
					// Offset -1 with Size 50 gives "bytes=0-49"; Offset 100 with Size -1 gives the
					// open range "bytes=100-". When both are -1, no header is sent and the whole
					// file is requested.
					if ((Offset != -1) || (Size != -1)) {
						string Range = "bytes=";
						// Offset is reset to 0 before the end position is computed, so an
						// unspecified offset still yields the correct last byte, Size - 1.
						if (Offset == -1)
							Offset = (long) 0;
						Range += (SBStrUtils.__Global.IntToStr(Offset) + "-");
						if (Size != -1)
							Range += SBStrUtils.__Global.IntToStr(Offset + Size - 1);
						// The header is added with no space after the colon.
						AdditionalHeaders.Add(("Range:" + Range));
					}
					// Status 206 is accepted alongside 200 because a ranged request returns
					// partial content. Stream is passed as the output sink, with null as the
					// upload body.
					SBJSON.TElJsonEntity Response = PerformContentPost("https://content.dropboxapi.com/2/files/download", Request, AdditionalHeaders, new int[] {200, 206}, null, Stream);
					try {
						if (!(Response is SBJSON.TElJsonObject))
							throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
						// Reusing OrigObject updates the caller's object in place instead of
						// returning a new one.
						if (OrigObject != null)
							Result = OrigObject;
						else
							Result = new TElDropboxDataStorageFile(this);
						try {
							Result.LoadFromJSON(Response as SBJSON.TElJsonObject);
						}
						catch (System.Exception ExceptionVariable) {
							{
								// Only an object created here is freed on failure; a
								// caller-supplied OrigObject is never freed. In liberal mode a
								// failed load therefore returns null when OrigObject was null, and
								// otherwise returns OrigObject as far as it was loaded.
								if (OrigObject == null) {
									object Tmp = Result;
									SBUtils.__Global.FreeAndNil(ref Tmp);
									Result = (TElDropboxDataStorageFileSystemObject)Tmp;
								}
							}
							if (!LiberalMode)
								throw ;
							if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
								SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDownload", ExceptionVariable);
						}
					}
					finally {
						{
							object Tmp = Response;
							SBUtils.__Global.FreeAndNil(ref Tmp);
							Response = (SBJSON.TElJsonEntity)Tmp;
						}
					}
				}
				finally {
					{
						// The extra header list is released whether or not the content call
						// succeeds.
						object Tmp = AdditionalHeaders;
						SBUtils.__Global.FreeAndNil(ref Tmp);
						AdditionalHeaders = (SBStringList.TElStringList)Tmp;
					}
				}
			}
			finally {
				{
					object Tmp = Request;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					Request = (SBJSON.TElJsonObject)Tmp;
				}
			}
			
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0) && (Result != null)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDownload", ("Result Name: " + Result.Name));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDownload", ("Result PathDisplay: " + Result.PathDisplay));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDownload", ("Result SearchMatchType: " + SBStrUtils.__Global.IntToStr((int) Result.SearchMatchType)));
			}
			return Result;
		}
		
		/// <summary>
		/// Uploads Stream to a path and returns the metadata of the stored file, filled into
		/// OrigObject or a new file object under the same ownership rules as FilesDownload.
		/// WriteMode picks the conflict mode, and Rev is used only for update mode.
		/// </summary>
		protected internal TElDropboxDataStorageFileSystemObject FilesUpload(string Path, string ContentType, TSBDropboxDataStorageWriteMode WriteMode, string Rev, bool AutoRename, System.DateTime ClientModified, bool Mute, System.IO.Stream Stream, TElDropboxDataStorageFileSystemObject OrigObject) {
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUpload", ("Path: " + Path));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUpload", ("ContentType: " + ContentType));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUpload", ("WriteMode: " + SBStrUtils.__Global.IntToStr((int) WriteMode)));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUpload", ("Rev: " + Rev));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUpload", ("AutoRename: " + SBUtils.__Global.SBBoolToStr(AutoRename)));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUpload", ("ClientModified: " + SBDateUtils.__Global.DateTimeToString(ClientModified)));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUpload", ("Mute: " + SBUtils.__Global.SBBoolToStr(Mute)));
				if (Stream != null) {
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUpload", "Stream:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUpload", Stream);
				}
			}
			TElDropboxDataStorageFileSystemObject Result = null;
			
			SBJSON.TElJsonObject Request = new SBJSON.TElJsonObject();
			try {
				Request.SetStringValue("path", Path);
				// Add and overwrite are sent as plain strings. Update is sent as an object such as
				// {".tag":"update","update":Rev}. Any WriteMode value not handled here leaves
				// "mode" out of the request.
				switch (WriteMode) {
					case TSBDropboxDataStorageWriteMode.wmAdd:
					
						Request.SetStringValue("mode", "add");
						break;
					
					case TSBDropboxDataStorageWriteMode.wmOverwrite:
					
						Request.SetStringValue("mode", "overwrite");
						break;
					
					case TSBDropboxDataStorageWriteMode.wmUpdate:
					
						{
							// The update object is a temporary that is released in the finally
							// once it has been set on the request.
							SBJSON.TElJsonObject UpdValue = new SBJSON.TElJsonObject();
							try {
								UpdValue.SetStringValue(".tag", "update");
								UpdValue.SetStringValue("update", Rev);
								Request.SetObject("mode", UpdValue);
							}
							finally {
								{
									object Tmp = UpdValue;
									SBUtils.__Global.FreeAndNil(ref Tmp);
									UpdValue = (SBJSON.TElJsonObject)Tmp;
								}
							}
						}
						break;
				}
				Request.SetBooleanValue("autorename", AutoRename);
				Request.SetBooleanValue("mute", Mute);
				// client_modified is sent only when a date was given, formatted as ISO 8601 by
				// DateTimeToISO8601Time.
				if (!(SBDateUtils.__Global.IsEmptyDateTime(ClientModified)))
					Request.SetStringValue("client_modified", SBDateUtils.__Global.DateTimeToISO8601Time(ClientModified, false));
				SBStringList.TElStringList AdditionalHeaders = new SBStringList.TElStringList();
				try {
					// An empty ContentType adds no header, so the request is sent without a
					// Content-Type header added here.
					if (!(SBStrUtils.__Global.StringIsEmpty(ContentType)))
						AdditionalHeaders.Add(("Content-Type: " + ContentType));
					// Here Stream is the request body and there is no output stream; only status
					// 200 is accepted.
					SBJSON.TElJsonEntity Response = PerformContentPost("https://content.dropboxapi.com/2/files/upload", Request, AdditionalHeaders, new int[] {200}, Stream, null);
					try {
						if (!(Response is SBJSON.TElJsonObject))
							throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
						// The result object is chosen the same way as in FilesDownload, so the
						// caller's OrigObject is updated in place when given.
						if (OrigObject != null)
							Result = OrigObject;
						else
							Result = new TElDropboxDataStorageFile(this);
						try {
							Result.LoadFromJSON(Response as SBJSON.TElJsonObject);
						}
						catch (System.Exception ExceptionVariable) {
							{
								// As in FilesDownload, only a locally created object is freed on a
								// load failure, so a caller's OrigObject is never freed here.
								if (OrigObject == null) {
									object Tmp = Result;
									SBUtils.__Global.FreeAndNil(ref Tmp);
									Result = (TElDropboxDataStorageFileSystemObject)Tmp;
								}
							}
							if (!LiberalMode)
								throw ;
							if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
								SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUpload", ExceptionVariable);
						}
					}
					finally {
						{
							object Tmp = Response;
							SBUtils.__Global.FreeAndNil(ref Tmp);
							Response = (SBJSON.TElJsonEntity)Tmp;
						}
					}
				}
				finally {
					{
						object Tmp = AdditionalHeaders;
						SBUtils.__Global.FreeAndNil(ref Tmp);
						AdditionalHeaders = (SBStringList.TElStringList)Tmp;
					}
				}
			}
			finally {
				{
					object Tmp = Request;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					Request = (SBJSON.TElJsonObject)Tmp;
				}
			}
			
			// Result can be null here when liberal mode swallowed a load failure on a new object,
			// so the logging is guarded.
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0) && (Result != null)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUpload", ("Result Name: " + Result.Name));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUpload", ("Result PathDisplay: " + Result.PathDisplay));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUpload", ("Result SearchMatchType: " + SBStrUtils.__Global.IntToStr((int) Result.SearchMatchType)));
			}
			return Result;
		}
	}
}
