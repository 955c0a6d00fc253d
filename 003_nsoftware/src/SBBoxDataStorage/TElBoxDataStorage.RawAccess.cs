/*
 * Implements the per-object raw operations and the OAuth2 sign-in of a cloud data storage backend
 * that talks to the Box server over a shared HTTP client. Copy, read and write each run between
 * DSStartOperation and DSFinishOperation: copy goes through FolderCopy or FileCopy, read is a GET
 * on the file's content URL, and write goes through FileInsert or FileUpdate. Reads point
 * FHttpClient.OutputStream at a proxy stream for the duration of the call and set it back to
 * FHttpOutput afterwards; FHttpOutput otherwise collects response bodies, such as the OAuth token
 * replies. StartAuthorization must come before CompleteAuthorization, because it leaves the FOAuth
 * client that the second call needs; both store the tokens and switch the client to OAuth2, and
 * CloseSession clears the access token.
 */
namespace SBBoxDataStorage
{
	using System;
	using System.IO;
	using SBUtils;
	using SBConstants;
	using SBX509;
	using SBTypes;
	using SBSSHConstants;
	using SBSSHCommon;
	using SBSSHAlgorithms;
	using SBSSHKeyStorage;
	using SBSSHCommon;
	using SBSSHKeyStorage;
	using SBSSHCommon;
	using SBSSHKeyStorage;
	using SBSSHCommon;
	using SBSSHKeyStorage;
	using SBSSHCommon;
	using SBSSHKeyStorage;
	using SBSSHCommon;
	using SBSSHCommon;
	using SBSSHKeyStorage;
	using SBSSHCommon;
	using SBSSHKeyStorage;
	using SBSSHCommon;
	using SBSFTPCommon;
	using SBSSHAgent;
	using SBSSHClient;
	using SBSSHCommon;
	using SBSSHAlgorithms;
	using SBSSHFileStorage;
	using SBSFTPConstants;
	using SBSFTPCommon;
	using SBSSHCommon;
	using SBSFTPCommon;
	using SBSFTPConstants;
	using SBSSHCommon;
	using SBSFTPCommon;
	using SBSSHClient;
	using SBSSHTransport;
	using SBSSHAuthenticationClient;
	using SBSFTPCommon;
	using SBSSHFileStorage;
	using SBSSHKeyStorage;
	using SBSSHClient;
	using SBSSHTransport;
	using SBSSHCommon;
	using SBSSHConstants;
	using SBSSHFileStorage;
	using SBSSHTransport;
	using SBSSHCommon;
	using SBSFTPCommon;
	using SBSFTPConstants;
	using SBUtils;
	using SBX509;
	using SBCustomCertStorage;
	using SBX509;
	using SBTypes;
	
	using SBCloudCommon;
	using SBCloudConstants;
	using SBX509;
	using SBSSHFileStorage;
	using SBSSHKeyStorage;
	using SBUtils;
	using SBSSHKeyStorage;
	using SBSSHFileStorage;
	using SBDataStorageConstants;
	using SBDumperConstants;
	using SBDataStorage;
	using SBHTTPSClient;
	using SBHTTPSConstants;
	using SBConstants;
	using SBOAuth2;
	using SBOAuth2Constants;
	using SBStringList;
	using SBSSHConstants;
	using SBHTTPServer;
	using SBDataStorageUtils;
	using SBDumperUtils;
	using SBJSON;
	using SBMIME;
	using SBMIMEConstants;

	/// <summary>
	/// Box data storage.
	/// </summary>
	public partial class TElBoxDataStorage : SBDataStorage.TElCustomDataStorage
	{
		
		/// <summary>
		/// Copies a file or folder on the server and returns a new object built from the JSON the
		/// server sends back. When Params is null, DestId and NewName are passed on as empty
		/// strings and a default field list is chosen by object kind. Otherwise all three values
		/// come from TElBoxCopyObjectParams. The reply node is always freed, and the new object is
		/// freed again if loading it fails. DSFinishOperation runs only when no exception is
		/// raised.
		/// </summary>
		protected internal override SBDataStorage.TElCustomDataStorageObject DSRawCopyObject(SBDataStorage.TElCustomDataStorageObject Obj, object Params, byte[] Metadata, bool PreserveMetadata, SBDataStorage.TSBDataStorageProgressFunc ProgressFunc)
		{
			// The is test is false for null, so this also rejects a null Obj and DestObj below can
			// never be null.
			if (!(Obj is TElBoxDataStorageObject))
				throw new SBBoxDataStorage.EElBoxDataStorageError(129030, "Invalid operation parameter(s)");
			TElBoxDataStorageObject DestObj = Obj != null ? Obj as TElBoxDataStorageObject : null;
			// Decides both which copy call is made and which default field list is requested.
			bool IsFolder = DestObj is TElBoxFolder;
			string DestId;
			string NewName;
			string Fields;
			if (Params == null)
			{
				DestId = SBStrUtils.__Global.EmptyString;
				NewName = SBStrUtils.__Global.EmptyString;
				// The two lists differ: folders ask for folder_upload_email, sync_state and
				// has_collaborations, while files ask for sha1, version_number and comment_count.
				if (IsFolder)
					Fields = "sequence_id,etag,name,created_at,modified_at,description,size,created_by,modified_by,trashed_at,purged_at,content_created_at,content_modified_at,owned_by,shared_link,folder_upload_email,parent,path_collection,item_status,sync_state,has_collaborations";
				else
					Fields = "sequence_id,etag,sha1,name,description,size,created_at,modified_at,trashed_at,purged_at,content_created_at,content_modified_at,created_by,modified_by,owned_by,shared_link,parent,path_collection,item_status,version_number,comment_count";
			}
			else
			{
				// A non-null Params of any other type is rejected with the same error code used
				// for a wrong Obj.
				if (!(Params is TElBoxCopyObjectParams))
					throw new SBBoxDataStorage.EElBoxDataStorageError(129030, "Invalid operation parameter(s)");
				DestId = (Params != null ? Params as TElBoxCopyObjectParams : null).GetDestID();
				NewName = (Params != null ? Params as TElBoxCopyObjectParams : null).GetNewName();
				Fields = (Params != null ? Params as TElBoxCopyObjectParams : null).GetFields();
			}
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLogLevel.llNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawCopyObject", "DestId: " + DestId);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawCopyObject", "NewName: " + NewName);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawCopyObject", "Fields: " + Fields);
			}
			// This is placed after validation and logging, so a rejected call never starts an
			// operation.
			DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoCopy);
			SBJSON.TElJsonObject Node;
			// The source ETag is passed with the source ID so the copy call can tie the request to
			// the version that was read.
			if (IsFolder)
				Node = FolderCopy(DestObj.ID, DestObj.ETag, DestId, NewName, Fields);
			else
				Node = FileCopy(DestObj.ID, DestObj.ETag, DestId, NewName, Fields);
			SBDataStorage.TElCustomDataStorageObject Result;
			try
			{
				// CreateDataObject picks the concrete object type from the node, and Load then
				// fills it from the same node.
				Result = CreateDataObject(Node);
				try
				{
					(Result as TElBoxDataStorageObject).Load(Node, false);
				}
				catch( System.Exception )
				{
					// If Load fails, the half-built result is freed before the exception is
					// rethrown, so the caller never receives an object it would have to release.
					object o = (object)Result;
					SBUtils.__Global.FreeAndNil(ref o);
					Result = (SBDataStorage.TElCustomDataStorageObject)o;
					throw;
				}
			}
			finally
			{
				// The node belongs to this method and is freed whether or not the object could be
				// created.
				object o = (object)Node;
				SBUtils.__Global.FreeAndNil(ref o);
				Node = (SBJSON.TElJsonObject)o;
			}
			DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoCopy);
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLogLevel.llNone))
			{
				if (Result != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSAcquireObject", "Result Name: " + Result.Name);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSAcquireObject", "Result Secured: " + SBUtils.__Global.SBBoolToStr(Result.Secured));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSAcquireObject", "Result RawSize: " + SBStrUtils.__Global.IntToStr(Result.RawSize));
				}
			}
			return Result;
		}
		
		/// <summary>
		/// Downloads a file's content, whole or as a byte range, into Stream and sets Read to the
		/// number of bytes the stream grew by. The HTTP body reaches Stream through a proxy stream
		/// built from Size and ProgressFunc. The client's headers and output are put back in the
		/// finally block even when the request fails. A 202 reply raises a "not ready" error that
		/// carries the Retry-After value, and any status other than 200 or 206 raises an HTTP
		/// error.
		/// </summary>
		protected internal override void DSRawReadBlock(long Offset, long Size, Stream Stream, ref long Read, SBDataStorage.TElCustomDataStorageObject Obj, object Params, SBDataStorage.TSBDataStorageProgressFunc ProgressFunc)
		{
			if (!(Obj is TElBoxDataStorageObject))
				throw new SBBoxDataStorage.EElBoxDataStorageError(129030, "Invalid operation parameter(s)");
			// Folders pass the type check above but have no content to read.
			if (Obj is TElBoxFolder)
				throw new SBBoxDataStorage.EElBoxDataStorageError(129074, "Cannot read from a folder object");
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLogLevel.llNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawReadBlock", "Offset: " + SBStrUtils.__Global.IntToStr(Offset));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawReadBlock", "Size: " + SBStrUtils.__Global.IntToStr(Size));
				// The stream is dumped at trace level only, and only when one is given.
				if (Stream != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawReadBlock", "Stream:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawReadBlock", Stream);
				}
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawReadBlock", "Obj ETag: " + (Obj as TElBoxDataStorageObject).ETag);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawReadBlock", "Obj ID: " + (Obj as TElBoxDataStorageObject).ID);
			}
			// Must run before FHttpClient is used below.
			CheckTransport();
			DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoRead);
			// Read is worked out as a position difference, so bytes already in the stream before
			// the call are not counted.
			long StartPos = SBStreams.__Global.StreamPosition(Stream);
			// Stays -1 unless a Range header is added, so the finally block removes only a header
			// this call put there.
			int HeaderIndex = -1;
			SBDataStorageUtils.TElProxyStream outStream = CreateProxyStream(Stream, Size, false, ProgressFunc);
			string AStr = null;
			int AResult;
			try
			{
				// While the GET runs, the response body goes into the proxy stream instead of the
				// shared FHttpOutput buffer.
				FHttpClient.OutputStream = outStream;
				// With FUseETags on, If-Match asks the server to serve only the version whose ETag
				// this object holds.
				if (FUseETags)
					FHttpClient.RequestParameters.IfMatch = (Obj as TElBoxFile).ETag;
				// Worked cases: Offset 100 and Size 50 give "bytes=100-149". Offset -1 and Size 50
				// become "bytes=0-49". Offset 100 with Size 0 or less gives the open range
				// "bytes=100-". With both values negative no header is sent and the whole file is
				// fetched.
				if ((Offset >= 0) || (Size > 0))
				{
					if (Offset < 0)
						Offset = 0;
					AStr = "Range: bytes=" + SBStrUtils.__Global.IntToStr(Offset) + "-";
					if (Size > 0)
						AStr += SBStrUtils.__Global.IntToStr(Offset + Size - 1);
					HeaderIndex = FHttpClient.RequestParameters.CustomHeaders.Add(AStr);
				}
				// Builds the content address from the file ID with the "/content" suffix.
				AStr = FileComposeUrl((Obj as TElBoxFile).ID, "/content", SBStrUtils.__Global.EmptyString, false);
				AResult = FHttpClient.Get(AStr);
			}
			finally
			{
				// This cleanup runs after success or failure. It clears If-Match and closes the
				// connection, then puts FHttpOutput back as the output before the proxy is freed,
				// so the client never holds a freed stream. It also removes the Range header added
				// by this call.
				SBUtils.__Global.ReleaseString(ref AStr);
				FHttpClient.RequestParameters.IfMatch = SBStrUtils.__Global.EmptyString;
				FHttpClient.Close(true);
				FHttpClient.OutputStream = FHttpOutput;
				object o = (object)outStream;
				SBUtils.__Global.FreeAndNil(ref o);
				outStream = (SBDataStorageUtils.TElProxyStream)o;
				if (HeaderIndex >= 0)
					FHttpClient.RequestParameters.CustomHeaders.RemoveAt(HeaderIndex);
			}
			// A 202 reply means the content is not available yet. The response headers are scanned
			// case-insensitively from the first to the last, the loop stops at the first
			// Retry-After line, and the trimmed rest of that line goes into the error message.
			if (AResult == 202)
			{
				int I = FHttpClient.ResponseHeaders.Count - 1;
				HeaderIndex = 0;
				if (HeaderIndex <= I)
				{
					I++;
					do
					{
						if (SBStrUtils.__Global.StringStartsWith(FHttpClient.ResponseHeaders[HeaderIndex], "Retry-After:", true))
						{
							AStr = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(FHttpClient.ResponseHeaders[HeaderIndex], 11));
							break;
						}
						HeaderIndex++;
					}
					while (!(HeaderIndex == I));
				}
				throw new SBBoxDataStorage.EElBoxDataStorageError(129083, "File content is not ready yet. Please try again in {0} seconds", AStr);
			}
			// 200 is a full body and 206 is a partial (range) body. Any other status raises an
			// error with the status and the server's reason phrase.
			if ((AResult != 200) && (AResult != 206))
				throw new SBBoxDataStorage.EElBoxDataStorageError(129029, AResult, "HTTP request to Box server failed. Status: {0}. Message: {1}.", AResult, FHttpClient.ServerReasonPhrase);
			// Example: if the stream stood at 500 before the call and at 650 afterwards, Read is
			// 150.
			Read = SBStreams.__Global.StreamPosition(Stream) - StartPos;
			DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoRead);
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLogLevel.llNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawReadBlock", "Read: " + SBStrUtils.__Global.IntToStr(Read));
		}
		
		/// <summary>
		/// Passing -1 for both offset and size means no Range header is sent, so the whole content
		/// is fetched. The byte count is thrown away.
		/// </summary>
		protected internal override void DSRawReadObject(Stream Stream, SBDataStorage.TElCustomDataStorageObject Obj, object Params, SBDataStorage.TSBDataStorageProgressFunc ProgressFunc)
		{
			long Dummy = 0;
			DSRawReadBlock(-1, -1, Stream, ref Dummy, Obj, Params, ProgressFunc);
		}
		
		/// <summary>
		/// Partial writes are not supported by this storage; content can only be written as a whole
		/// object through DSRawWriteObject.
		/// </summary>
		protected internal override void DSRawWriteBlock(Stream Stream, long Count, long Offset, byte[] Metadata, bool OverwriteMetadata, ref long Written, SBDataStorage.TElCustomDataStorageObject Obj, object Params, SBDataStorage.TSBDataStorageProgressFunc ProgressFunc)
		{
			throw new SBBoxDataStorage.EElBoxDataStorageError(129026, "Unsupported operation");
		}
		
		/// <summary>
		/// Uploads a whole stream, either as a new file or as new content for an existing one.
		/// TElBoxCreateFileParams gives a new file under ParentID. TElBoxUpdateFileParams gives an
		/// update by ID with its ETag. With no Params, Obj must be a TElBoxFile, which is updated
		/// by its own ID, name and ETag, with empty dates. An empty ID sends the call to
		/// FileInsert, and any other ID sends it to FileUpdate.
		/// </summary>
		protected internal override void DSRawWriteObject(Stream Stream, long Count, byte[] Metadata, SBDataStorage.TElCustomDataStorageObject Obj, object Params, SBDataStorage.TSBDataStorageProgressFunc ProgressFunc)
		{
			// A null or empty Metadata array is accepted. Any metadata content is rejected because
			// this method cannot store it.
			if ((Metadata != null) && (Metadata.Length != 0))
				throw new SBBoxDataStorage.EElBoxDataStorageError(129030, "Invalid operation parameter(s)");
			string ID;
			string FileName;
			string ETag;
			string ParentID;
			System.DateTime CreatedAt;
			System.DateTime ModifiedAt;
			// The last else below belongs to this Params test, so Obj is looked at only when
			// Params is null.
			if (Params != null)
				if (Params is TElBoxCreateFileParams)
				{
					ID = SBStrUtils.__Global.EmptyString;
					FileName = (Params != null ? Params as TElBoxCreateFileParams : null).GetFileName();
					ETag = SBStrUtils.__Global.EmptyString;
					ParentID = (Params != null ? Params as TElBoxCreateFileParams : null).GetParentID();
					CreatedAt = (Params != null ? Params as TElBoxCreateFileParams : null).GetCreatedAt();
					ModifiedAt = (Params != null ? Params as TElBoxCreateFileParams : null).GetModifiedAt();
				}
				else
					if (Params is TElBoxUpdateFileParams)
				{
					// An update takes no parent and no creation time, so those are set to empty
					// values.
					ID = (Params != null ? Params as TElBoxUpdateFileParams : null).GetID();
					FileName = (Params != null ? Params as TElBoxUpdateFileParams : null).GetFileName();
					ETag = (Params != null ? Params as TElBoxUpdateFileParams : null).GetETag();
					ParentID = SBStrUtils.__Global.EmptyString;
					CreatedAt = SBDateUtils.__Global.EmptyDateTime();
					ModifiedAt = (Params != null ? Params as TElBoxUpdateFileParams : null).GetModifiedAt();
				}
				else
					throw new SBBoxDataStorage.EElBoxDataStorageError(129030, "Invalid operation parameter(s)");
			else
				if ((Obj != null) && (Obj is TElBoxFile))
			{
				// The existing file's own name and ETag are reused, and no modification time is
				// sent.
				ID = (Obj != null ? Obj as TElBoxFile : null).ID;
				FileName = (Obj != null ? Obj as TElBoxFile : null).Name;
				ETag = (Obj != null ? Obj as TElBoxFile : null).ETag;
				ParentID = SBStrUtils.__Global.EmptyString;
				CreatedAt = SBDateUtils.__Global.EmptyDateTime();
				ModifiedAt = SBDateUtils.__Global.EmptyDateTime();
			}
			else
				throw new SBBoxDataStorage.EElBoxDataStorageError(129030, "Invalid operation parameter(s)");
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLogLevel.llNone))
			{
				if (Stream != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawWriteObject", "Stream:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawWriteObject", Stream);
				}
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawWriteObject", "Count: " + SBStrUtils.__Global.IntToStr(Count));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawWriteObject", "ID: " + ID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawWriteObject", "FileName: " + FileName);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawWriteObject", "ETag: " + ETag);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawWriteObject", "ParentID: " + ParentID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawWriteObject", "CreatedAt: " + SBDateUtils.__Global.DateTimeToString(CreatedAt));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawWriteObject", "ModifiedAt: " + SBDateUtils.__Global.DateTimeToString(ModifiedAt));
			}
			// Started only after every parameter has been checked.
			DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoWrite);
			// Bytes left from the current position, narrowed to Count only when Count is positive
			// and smaller. Example: for a size of 1000 at position 200 the result is 800; a Count
			// of 300 gives 300, and a Count of 0 or 900 leaves 800.
			long LimitSize = SBDataStorageUtils.__Global.TryGetStreamSize(Stream) - SBStreams.__Global.StreamPosition(Stream);
			if ((Count > 0) && (Count < LimitSize))
				LimitSize = Count;
			// The upload reads through this proxy, which is built from LimitSize and ProgressFunc.
			SBDataStorageUtils.TElProxyStream upStream = CreateProxyStream(Stream, LimitSize, true, ProgressFunc);
			SBJSON.TElJsonObject Node;
			object o;
			try
			{
				// An empty ID means a create, so FileInsert runs and its reply is checked.
				// Otherwise FileUpdate is given Obj as a TElBoxFile, which is null when no file
				// object was passed.
				if (SBStrUtils.__Global.StringIsEmpty(ID))
				{
					// The reply is accepted only if total_count is exactly 1 and entries is an
					// array whose first element is an object. Any other shape raises the
					// invalid-response error.
					Node = FileInsert(ParentID, FileName, CreatedAt, ModifiedAt, upStream, "sequence_id,etag,sha1,name,description,size,created_at,modified_at,trashed_at,purged_at,content_created_at,content_modified_at,created_by,modified_by,owned_by,shared_link,parent,path_collection,item_status,version_number,comment_count");
					try
					{
						if (Node.GetIntegerValue("total_count", (long)0) != 1)
							throw new SBBoxDataStorage.EElBoxDataStorageError(129069, "Invalid server response received");
						if (Node.GetArrayIfExists("entries") == null)
							throw new SBBoxDataStorage.EElBoxDataStorageError(129069, "Invalid server response received");
						SBJSON.TElJsonObject ItemNode = Node.GetArrayIfExists("entries").GetObjectIfExists(0);
						if (ItemNode == null)
							throw new SBBoxDataStorage.EElBoxDataStorageError(129069, "Invalid server response received");
						// Obj is passed by value, so this assignment does not reach the caller.
						// The new file object is handed out only through
						// TElBoxCreateFileParams.ResultObject.
						Obj = CreateDataObject(ItemNode);
						try
						{
							(Obj as TElBoxDataStorageObject).Load(ItemNode, false);
							if (Params is TElBoxCreateFileParams)
								(Params as TElBoxCreateFileParams).ResultObject = Obj as TElBoxDataStorageObject;
						}
						catch( System.Exception )
						{
							// If loading fails, the new object is freed before the exception is
							// rethrown.
							o = (object)Obj;
							SBUtils.__Global.FreeAndNil(ref o);
							Obj = (SBDataStorage.TElCustomDataStorageObject)o;
							throw;
						}
					}
					finally
					{
						// The reply node is freed whether or not the object could be built.
						o = (object)Node;
						SBUtils.__Global.FreeAndNil(ref o);
						Node = (SBJSON.TElJsonObject)o;
					}
				}
				else
					FileUpdate(ID, ETag, FileName, ModifiedAt, upStream, "sequence_id,etag,sha1,name,description,size,created_at,modified_at,trashed_at,purged_at,content_created_at,content_modified_at,created_by,modified_by,owned_by,shared_link,parent,path_collection,item_status,version_number,comment_count", Obj as TElBoxFile);
			}
			finally
			{
				// The upload proxy is freed on every path. DSFinishOperation below is reached only
				// when no exception is raised.
				o = (object)upStream;
				SBUtils.__Global.FreeAndNil(ref o);
				upStream = (SBDataStorageUtils.TElProxyStream)o;
			}
			DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoWrite);
		}
		
		/// <summary>
		/// Frees a storage object and sets the caller's reference to null through the ref
		/// parameter. Null and objects of other types are rejected.
		/// </summary>
		protected internal override void DSReleaseObject(ref SBDataStorage.TElCustomDataStorageObject Obj, object Params)
		{
			if (!(Obj is TElBoxDataStorageObject))
				throw new SBBoxDataStorage.EElBoxDataStorageError(129030, "Invalid operation parameter(s)");
			object o = (object)Obj;
			SBUtils.__Global.FreeAndNil(ref o);
			Obj = (SBDataStorage.TElCustomDataStorageObject)o;
		}
		
		/// <summary>
		/// Always throws, whatever arguments it is given.
		/// </summary>
		protected internal override void DSSetSecMetadata(byte[] Metadata, SBDataStorage.TElCustomDataStorageObject Obj, object Params)
		{
			throw new SBBoxDataStorage.EElBoxDataStorageError(129067, "This operation must not be executed");
		}
		
		/// <summary>
		/// Constructs the TElBoxDataStorage object.
		/// </summary>
		public TElBoxDataStorage()
		{
			// FHttpClient and FHttpOutput start out null. FEmbeddedMetadataMode, FOverwrite and
			// FUseETags start out true, and FUseETags makes reads send If-Match.
			FAccessToken = SBStrUtils.__Global.EmptyString;
			FAccessTokenExpiresAt = SBDateUtils.__Global.EmptyDateTime();
			FClientID = SBStrUtils.__Global.EmptyString;
			FClientSecret = SBStrUtils.__Global.EmptyString;
			FEmbeddedMetadataMode = true;
			FHttpClient = null;
			FHttpOutput = null;
			FOAuth = null;
			FOverwrite = true;
			FRedirectURL = SBStrUtils.__Global.EmptyString;
			FRefreshToken = SBStrUtils.__Global.EmptyString;
			FUseETags = true;
			// The group and user collections are given this storage instance when they are
			// created.
			FGroups = new TElBoxGroups(this);
			FUsers = new TElBoxUsers(this);
		}
		
		/// <summary>
		/// Deallocates the TElBoxDataStorage class instance.
		/// </summary>
		public override void Destroy()
		{
			// Sets the HTTPClient property to null first, then frees the objects this class owns
			// and releases the credential strings. base.Destroy runs last.
			HTTPClient = null;
			object o = FHttpOutput;
			SBUtils.__Global.FreeAndNil(ref o);
			FHttpOutput = (System.IO.MemoryStream)o;
			o = FOAuth;
			SBUtils.__Global.FreeAndNil(ref o);
			FOAuth = (SBOAuth2.TElOAuth2Client)o;
			o = FGroups;
			SBUtils.__Global.FreeAndNil(ref o);
			FGroups = (SBBoxDataStorage.TElBoxGroups)o;
			o = FUsers;
			SBUtils.__Global.FreeAndNil(ref o);
			FUsers = (SBBoxDataStorage.TElBoxUsers)o;
			SBUtils.__Global.ReleaseString(ref FAccessToken);
			SBUtils.__Global.ReleaseString(ref FClientID);
			SBUtils.__Global.ReleaseString(ref FClientSecret);
			SBUtils.__Global.ReleaseString(ref FRedirectURL);
			SBUtils.__Global.ReleaseString(ref FRefreshToken);
			base.Destroy();
		}
		
		/// <summary>
		/// Initiates authorization process.
		/// </summary>
		/// <returns>URL of the web page to open.</returns>
		public string StartAuthorization()
		{
			// Returns an empty string when no browser step is needed, either because an access
			// token is already held or because a refresh succeeded. Otherwise it returns the
			// address of the authorization page, and FOAuth stays alive for CompleteAuthorization.
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLogLevel.llNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "StartAuthorization", "Starting authorization");
			string Result = SBStrUtils.__Global.EmptyString;
			// Any earlier pending authorization is dropped first. After the early return below
			// FOAuth is null, so a later CompleteAuthorization fails with the not-started error.
			object o = (object)FOAuth;
			SBUtils.__Global.FreeAndNil(ref o);
			FOAuth = (SBOAuth2.TElOAuth2Client)o;
			if (!SBStrUtils.__Global.StringIsEmpty(FAccessToken))
				return Result;
			// Clears the old session before a new one is set up, and CheckTransport runs after it,
			// before the client is configured.
			CloseSession();
			CheckTransport();
			// OAuth2 mode is switched off and the password is cleared, so the token requests below
			// do not carry an old access token.
			FHttpClient.UseOAuth2 = false;
			FHttpClient.RequestParameters.Password = SBStrUtils.__Global.EmptyString;
			FHttpClient.MaxRedirections = 3;
			FHttpClient.KeepAlivePolicy = SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapPreferKeepAlive;
			FHttpClient.HTTPVersion = SBHTTPSConstants.TSBHTTPVersion.hvHTTP11;
			// A fresh client using the authorization-code grant, with the stored ID, secret and
			// redirect URL.
			FOAuth = new SBOAuth2.TElOAuth2Client();
			FOAuth.AuthURL = "https://www.box.com/api/oauth2/authorize";
			FOAuth.ClientID = FClientID;
			FOAuth.ClientSecret = FClientSecret;
			FOAuth.GrantType = SBOAuth2.TSBOAuth2GrantType.oauthAuthorizationCode;
			FOAuth.RedirectURL = FRedirectURL;
			FOAuth.TokenURL = "https://www.box.com/api/oauth2/token";
			FOAuth.UseURLParams = false;
			SBOAuth2.TElOAuth2Request OAuthRequest;
			// With a stored refresh token, a silent refresh is tried first, before the user is
			// sent to the browser.
			if (!SBStrUtils.__Global.StringIsEmpty(FRefreshToken))
			{
				FOAuth.RefreshToken = FRefreshToken;
				OAuthRequest = FOAuth.Refresh();
				try
				{
					// The refresh request's headers are used for this POST only and are cleared in
					// the finally block whether or not the POST succeeds.
					FHttpClient.RequestParameters.CustomHeaders.Assign(OAuthRequest.Header);
					SBStreams.__Global.StreamClear(FHttpOutput);
					try
					{
						FHttpClient.Post(OAuthRequest.URL, OAuthRequest.Body);
					}
					finally
					{
						FHttpClient.RequestParameters.CustomHeaders.Clear();
					}
					byte[] BodyBin = null;
					// The reply sits in FHttpOutput with its position at the end, so the position
					// is set back to 0 before the bytes are copied out. The buffer is then
					// cleared.
					SBUtils.__Global.SetLength(ref BodyBin, (int)SBStreams.__Global.StreamSize(FHttpOutput));
					if ((BodyBin != null) && (BodyBin.Length > 0))
					{
						FHttpOutput.Position = 0;
						
						SBStreams.__Global.StreamRead(FHttpOutput, BodyBin, 0, BodyBin.Length);
						SBStreams.__Global.StreamClear(FHttpOutput);
					}
					// The refresh request is freed before the variable is reused for the result of
					// Process.
					object o4 = OAuthRequest;
					SBUtils.__Global.FreeAndNil(ref o4);
					OAuthRequest = (SBOAuth2.TElOAuth2Request)o4;
					try
					{
						// A null result from Process means the token exchange is complete. The
						// tokens are then stored (the refresh token is replaced only when a new
						// one came back), the access token becomes the client's OAuth2 credential,
						// and FOAuth is freed. A non-null result falls through to the browser
						// flow.
						OAuthRequest = FOAuth.Process(FHttpClient.ResponseHeaders, BodyBin);
						if (OAuthRequest == null)
						{
							FAccessToken = FOAuth.AccessToken;
							FAccessTokenExpiresAt = FOAuth.ExpiresAt;
							if (!SBStrUtils.__Global.StringIsEmpty(FOAuth.RefreshToken))
								FRefreshToken = FOAuth.RefreshToken;
							FHttpClient.RequestParameters.Password = FAccessToken;
							FHttpClient.UseOAuth2 = true;
							FHttpClient.RequestParameters.CustomHeaders.Clear();
							o4 = FOAuth;
							SBUtils.__Global.FreeAndNil(ref o4);
							FOAuth = (SBOAuth2.TElOAuth2Client)o4;
							return Result;
						}
					}
					catch( SBOAuth2.EElOAuth2ServerError E )
					{
						// Only an invalid_grant error is absorbed. It drops the stored refresh
						// token so that the browser flow below starts clean, and every other
						// server error propagates.
						if (E.Error != "invalid_grant")
							throw;
						SBUtils.__Global.ReleaseString(ref FRefreshToken);
					}
				}
				finally
				{
					object o3 = OAuthRequest;
					SBUtils.__Global.FreeAndNil(ref o3);
					OAuthRequest = (SBOAuth2.TElOAuth2Request)o3;
				}
			}
			// A redirect URL is needed only for the browser flow, so a refresh can succeed without
			// one.
			if (SBStrUtils.__Global.StringIsEmpty(FRedirectURL))
				throw new SBBoxDataStorage.EElBoxDataStorageError(129030, "Redirect URL must not be empty");
			// Start produces the page address, and the request object is freed right after its URL
			// is taken.
			OAuthRequest = FOAuth.Start();
			try
			{
				Result = OAuthRequest.URL;
			}
			finally
			{
				object o2 = OAuthRequest;
				SBUtils.__Global.FreeAndNil(ref o2);
				OAuthRequest = (SBOAuth2.TElOAuth2Request)o2;
			}
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLogLevel.llNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "StartAuthorization", "Result: " + Result);
			return Result;
		}
		
		/// <summary>
		/// Completes authorization process.
		/// </summary>
		/// <param name="AuthorizationCode">Authorization code returned by the auth server.</param>
		public void CompleteAuthorization(string AuthorizationCode)
		{
			// Exchanges the code from the redirect for tokens, using the FOAuth client that
			// StartAuthorization left behind. The code is wrapped in a synthetic request line so
			// that FOAuth.Process reads it like an incoming redirect, and the token request that
			// comes back is then POSTed. A second Process call on the reply must return null, or
			// authorization fails.
			byte[] BodyBin = null;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLogLevel.llNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CompleteAuthorization", "AuthorizationCode: " + (SBStrUtils.__Global.StringIsEmpty(AuthorizationCode) ? "" : "<hidden>"));
			// Holds only between a StartAuthorization that returned a URL and the first
			// completion, because both success paths free FOAuth.
			if (FOAuth == null)
				throw new SBBoxDataStorage.EElBoxDataStorageError(129056, "Authorization not started; call StartAuthorization() method first");
			if (SBStrUtils.__Global.StringIsEmpty(AuthorizationCode))
				throw new SBBoxDataStorage.EElBoxDataStorageError(129058, "Authorization code must not be empty");
			CheckTransport();
			SBOAuth2.TElOAuth2Request OAuthRequest = new SBOAuth2.TElOAuth2Request();
			try
			{
				SBStringList.TElStringList Headers = new SBStringList.TElStringList();
				try
				{
					// The code is URL-encoded so that characters such as & or spaces cannot break
					// the request line.
					Headers.Add("GET /?code=" + SBEncoding.__Global.URLEncode(AuthorizationCode) + " HTTP/1.1");
					// The empty request created above is freed here and replaced by the result of
					// Process.
					object o = OAuthRequest;
					SBUtils.__Global.FreeAndNil(ref o);
					OAuthRequest = (SBOAuth2.TElOAuth2Request)o;
					OAuthRequest = FOAuth.Process(Headers, SBUtils.__Global.EmptyArray());
				}
				finally
				{
					object o = Headers;
					SBUtils.__Global.FreeAndNil(ref o);
					Headers = (SBStringList.TElStringList)o;
				}
				FHttpClient.RequestParameters.CustomHeaders.Assign(OAuthRequest.Header);
				SBStreams.__Global.StreamClear(FHttpOutput);
				try
				{
					FHttpClient.Post(OAuthRequest.URL, OAuthRequest.Body);
				}
				finally
				{
					FHttpClient.RequestParameters.CustomHeaders.Clear();
				}
				// The same read-back as in the refresh path: the size is taken from the buffer,
				// the position is rewound, the bytes are copied and the buffer is cleared.
				SBUtils.__Global.SetLength(ref BodyBin, (int)SBStreams.__Global.StreamSize(FHttpOutput));
				if ((BodyBin != null) && (BodyBin.Length > 0))
				{
					FHttpOutput.Position = 0;
					
					SBStreams.__Global.StreamRead(FHttpOutput, BodyBin, 0, BodyBin.Length);
					SBStreams.__Global.StreamClear(FHttpOutput);
				}
				object o2 = OAuthRequest;
				SBUtils.__Global.FreeAndNil(ref o2);
				OAuthRequest = (SBOAuth2.TElOAuth2Request)o2;
				OAuthRequest = FOAuth.Process(FHttpClient.ResponseHeaders, BodyBin);
				// A non-null request means the server did not finish the exchange, which is
				// treated as a failed authorization.
				if (OAuthRequest != null)
					throw new SBBoxDataStorage.EElBoxDataStorageError(129052, "Authorization failed");
				SBUtils.__Global.ReleaseArray(ref BodyBin);
			}
			finally
			{
				object o3 = OAuthRequest;
				SBUtils.__Global.FreeAndNil(ref o3);
				OAuthRequest = (SBOAuth2.TElOAuth2Request)o3;
			}
			// Unlike the refresh path, the refresh token is overwritten here even when the server
			// returned none.
			FAccessToken = FOAuth.AccessToken;
			FAccessTokenExpiresAt = FOAuth.ExpiresAt;
			FRefreshToken = FOAuth.RefreshToken;
			FHttpClient.RequestParameters.Password = FAccessToken;
			FHttpClient.UseOAuth2 = true;
			// FOAuth is freed, so a repeated CompleteAuthorization needs a new StartAuthorization.
			object o1 = (object)FOAuth;
			SBUtils.__Global.FreeAndNil(ref o1);
			FOAuth = (SBOAuth2.TElOAuth2Client)o1;
		}
		
		/// <summary>
		/// Closes the session and releases any resources that were allocated for it.
		/// </summary>
		public void CloseSession()
		{
			// Detaches the client's output and closes the connection, frees the OAuth client and
			// the response buffer, and clears the access token and its expiry time. The refresh
			// token, client ID and secret are kept, so a later StartAuthorization can try a silent
			// refresh.
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLogLevel.llNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CloseSession", "Closing session");
			if (FHttpClient != null)
			{
				FHttpClient.OutputStream = null;
				FHttpClient.Close(false);
			}
			object o = (object)FOAuth;
			SBUtils.__Global.FreeAndNil(ref o);
			FOAuth = (SBOAuth2.TElOAuth2Client)o;
			o = (object)FHttpOutput;
			SBUtils.__Global.FreeAndNil(ref o);
			FHttpOutput = (System.IO.MemoryStream)o;
			FAccessToken = SBStrUtils.__Global.EmptyString;
			FAccessTokenExpiresAt = SBDateUtils.__Global.EmptyDateTime();
		}
		
		/// <summary>
		/// Looks up a file and creates a TElBoxFile object describing it.
		/// </summary>
		/// <param name="ID">The ID of the file.</param>
		/// <returns>A TElBoxFile object.</returns>
		public TElBoxFile AcquireFile(string ID)
		{
			// Wraps DSAcquireObject with file-specific parameters and always frees those
			// parameters. The as cast returns null when the acquired object is not a TElBoxFile,
			// and that case is logged as NULL.
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLogLevel.llNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireFile", "ID: " + ID);
			TElBoxFile Result;
			// The ID is passed with an empty second value and the standard file field list, the
			// same list the copy and upload paths use.
			TElBoxAcquireObjectParams AcquireFileParameters = new TElBoxAcquireObjectParams(ID, SBStrUtils.__Global.EmptyString, "sequence_id,etag,sha1,name,description,size,created_at,modified_at,trashed_at,purged_at,content_created_at,content_modified_at,created_by,modified_by,owned_by,shared_link,parent,path_collection,item_status,version_number,comment_count", false, false);
			try
			{
				Result = DSAcquireObject(AcquireFileParameters) as TElBoxFile;
			}
			finally
			{
				object o = (object)AcquireFileParameters;
				SBUtils.__Global.FreeAndNil(ref o);
				AcquireFileParameters = (TElBoxAcquireObjectParams)o;
			}
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLogLevel.llNone))
			{
				if (Result != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireFile", "Result ID: " + Result.ID);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireFile", "Result ETag: " + Result.ETag);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireFile", "Result Description: " + Result.Description);
				}
				else
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireFile", "Result: NULL");
			}
			return Result;
		}
	}
	
}
