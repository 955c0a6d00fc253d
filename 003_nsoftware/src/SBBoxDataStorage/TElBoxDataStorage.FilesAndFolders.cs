/*
 * Wraps file, folder, version and group operations of a cloud storage REST API as protected
 * helpers of the partial storage class. Each method that does its own request work follows the
 * same path: it builds a URL with a compose helper, sends it through PerformGet, PerformPost or
 * PerformDelete, and checks for one exact success status (200 for reads, 201 for creates, uploads
 * and promotion, 204 for deletes). Any other status goes to RaiseServerError together with the
 * reply. Other file and folder operations just forward to shared Object* routines, where file
 * wrappers pass false and folder wrappers pass true. Those methods log their inputs and results
 * through the global Dumper, but only when it exists and its level is nonzero.
 */
namespace SBBoxDataStorage
{
	using SBDataStorage;
	using System;
	using System.Text;
	using SBUtils;
	using System.IO;
	using SBJSON;
	using SBStrUtils;
	using SBDumper;
	using SBStringList;
	using SBDateUtils;
	using SBEncoding;
public partial class TElBoxDataStorage : TElCustomDataStorage
{
	/// <summary>
	/// Uploads a new file's content into the folder ParentId and returns the parsed server reply.
	/// Parent, file name and, when set, the two content timestamps go out as form parameters beside
	/// the stream. A null Data is replaced by an empty MemoryStream, so an empty file is uploaded.
	/// Any status other than 201 goes to RaiseServerError.
	/// </summary>
	protected internal TElJsonObject FileInsert(string ParentId, string Name, System.DateTime ContentCreatedAt, System.DateTime ContentModifiedAt, Stream Data, string Fields)
	{
		TElJsonObject FileInsert = default(TElJsonObject);
		// Logging is gated on both a non-null Dumper and a nonzero level, so nothing is written
		// when logging is off. The stream contents are dumped at trace level, while scalar
		// arguments are dumped at debug level.
		if (SBDumper.__Global.Dumper != null && ((int) SBDumper.__Global.Dumper.Level != 0))
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileInsert", "ParentId: " + ParentId);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileInsert", "Name: " + Name);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileInsert", "ContentCreatedAt: " + SBDateUtils.__Global.DateTimeToString(ContentCreatedAt));
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileInsert", "ContentModifiedAt: " + SBDateUtils.__Global.DateTimeToString(ContentModifiedAt));
			if (Data != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileInsert", "Data:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileInsert", Data);
			}
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileInsert", "Fields: " + Fields);
		}
		// An empty object id is passed because the file does not exist yet. The URL is built with
		// the upload flag set to true, which the metadata-only version URLs below do not use.
		string ObjectUrl = FileComposeUrl(SBStrUtils.__Global.EmptyString, "/content", Fields, true);
		TElStringList ContentParams = new TElStringList();
		int Response = 0;
		// Remembers whether this method created the stream, so that the finally block frees only
		// its own MemoryStream and never a stream the caller still owns.
		bool LMemStreamNeeded = Data == null;
		if (LMemStreamNeeded)
			Data = new MemoryStream();
		try
		{
			ContentParams.Add("parent_id=" + ParentId);
			ContentParams.Add("filename=" + Name);
			// Empty date values are left out of the request entirely rather than sent as a zero
			// date. The overload without dates relies on this.
			if (!SBDateUtils.__Global.IsEmptyDateTime(ContentCreatedAt))
				ContentParams.Add("content_created_at=" + SBDateUtils.__Global.DateTimeToISO8601Time(ContentCreatedAt, false));
			if (!SBDateUtils.__Global.IsEmptyDateTime(ContentModifiedAt))
				ContentParams.Add("content_modified_at=" + SBDateUtils.__Global.DateTimeToISO8601Time(ContentModifiedAt, false));
			// No ETag is sent on insert. Name is passed both as a form parameter and as an
			// argument to PerformPost.
			Response = PerformPost(ObjectUrl, SBStrUtils.__Global.EmptyString, Name, ContentParams, Data, out FileInsert);
			if (Response != 201)
				RaiseServerError(Response, ref FileInsert);
		}
		finally
		{
			// The list is routed through an object variable because a ref argument must match the
			// parameter type exactly, and is then cast back after FreeAndNil.
			object TempObj = ContentParams;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			ContentParams = (TElStringList) TempObj;
			SBUtils.__Global.ReleaseString(ref ObjectUrl);
			// A caller-supplied stream is left alone here; only the placeholder MemoryStream from
			// above is freed.
			if (LMemStreamNeeded)
			{
				TempObj = Data;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Data = (Stream) TempObj;
			}
		}
		if (SBDumper.__Global.Dumper != null && ((int) SBDumper.__Global.Dumper.Level != 0))
			if (FileInsert != null)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileInsert", "Result: " + FileInsert.Text);
		return FileInsert;
	}
	
	/// <summary>
	/// Convenience overload that passes empty dates, so neither content_created_at nor
	/// content_modified_at is sent.
	/// </summary>
	protected internal TElJsonObject FileInsert(string ParentId, string Name, Stream Data, string Fields)
	{
		return FileInsert(ParentId, Name, SBDateUtils.__Global.EmptyDateTime(), SBDateUtils.__Global.EmptyDateTime(), Data, Fields);
	}
	
	/// <summary>
	/// Permanently removes a file through the shared purge routine, with false selecting the file
	/// variant.
	/// </summary>
	protected internal void FilePurge(string FileId, string ETag)
	{
		ObjectPurge(FileId, ETag, false);
	}
	
	/// <summary>
	/// Restores a file through the shared restore routine, optionally under a new parent and name,
	/// and lets that routine fill Obj.
	/// </summary>
	protected internal TElJsonObject FileRestore(string FileId, string NewParentId, string NewName, TElBoxDataStorageObject Obj)
	{
		return ObjectRestore(FileId, NewParentId, NewName, false, Obj);
	}
	
	/// <summary>
	/// Metadata update of a file. The JSON Data is passed unchanged to the shared update routine
	/// with false selecting the file variant.
	/// </summary>
	protected internal TElJsonObject FileUpdate(string FileId, string ETag, string Fields, TElJsonObject Data, TElBoxDataStorageObject Obj)
	{
		return ObjectUpdate(FileId, ETag, Fields, false, Data, Obj);
	}
	
	/// <summary>
	/// Content upload overload without a modification date, so no content_modified_at parameter is
	/// sent.
	/// </summary>
	protected internal TElJsonObject FileUpdate(string FileId, string ETag, string Name, Stream Data, string Fields, TElBoxFile Obj)
	{
		return FileUpdate(FileId, ETag, Name, SBDateUtils.__Global.EmptyDateTime(), Data, Fields, Obj);
	}
	
	/// <summary>
	/// Uploads new content for an existing file and returns the server reply. When Obj is given,
	/// the reply must describe exactly one entry, and that entry is loaded into Obj.
	/// </summary>
	protected internal TElJsonObject FileUpdate(string FileId, string ETag, string Name, System.DateTime ContentModifiedAt, Stream Data, string Fields, TElBoxFile Obj)
	{
		if (SBDumper.__Global.Dumper != null && ((int) SBDumper.__Global.Dumper.Level != 0))
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileUpdate", "FileId: " + FileId);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileUpdate", "ETag: " + ETag);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileUpdate", "Name: " + Name);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileUpdate", "ContentModifiedAt: " + SBDateUtils.__Global.DateTimeToString(ContentModifiedAt));
			if (Data != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileUpdate", "Data:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileUpdate", Data);
			}
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileUpdate", "Fields: " + Fields);
			if (Obj != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileUpdate", "Obj ID: " + Obj.ID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileUpdate", "Obj Name: " + Obj.Name);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileUpdate", "Obj Description: " + Obj.Description);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileUpdate", "Obj ParentID: " + Obj.ParentID);
			}
			else
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileUpdate", "Obj : NULL");
		}
		// Unlike FileInsert, the file id goes into the URL. The ETag is passed to PerformPost so
		// the server can reject the upload if the file has changed.
		string ObjectUrl = FileComposeUrl(FileId, "/content", Fields, true);
		TElStringList ContentParams = new TElStringList();
		TElJsonObject SReply = default(TElJsonObject);
		int Response = 0;
		try
		{
			ContentParams.Add("filename=" + Name);
			if (!SBDateUtils.__Global.IsEmptyDateTime(ContentModifiedAt))
				ContentParams.Add("content_modified_at=" + SBDateUtils.__Global.DateTimeToISO8601Time(ContentModifiedAt, false));
			// A 201 reply is required here as well, even though this updates an existing file.
			Response = PerformPost(ObjectUrl, ETag, Name, ContentParams, Data, out SReply);
			if (Response != 201)
				RaiseServerError(Response, ref SReply);
		}
		finally
		{
			object TempObj = ContentParams;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			ContentParams = (TElStringList) TempObj;
			SBUtils.__Global.ReleaseString(ref ObjectUrl);
		}
		if (SBDumper.__Global.Dumper != null && ((int) SBDumper.__Global.Dumper.Level != 0))
			if (SReply != null)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileUpdate", "Result: " + SReply.Text);
		// The reply is checked in three steps: total_count must be exactly 1 (a missing value
		// counts as 0), entries must exist, and entries must hold an object at index 0. Any failed
		// step raises error 129069. For example, a reply with total_count 2 fails at the first
		// check even if entries is present.
		if (Obj != null)
		{
			try
			{
				if (SReply.GetIntegerValue("total_count", 0) != 1)
					throw new EElBoxDataStorageError(129069, "Invalid server response received");
				if (SReply.GetArrayIfExists("entries") == null)
					throw new EElBoxDataStorageError(129069, "Invalid server response received");
				TElJsonObject EObj = (SReply.GetArrayIfExists("entries").GetObjectIfExists(0));
				if (EObj == null)
					throw new EElBoxDataStorageError(129069, "Invalid server response received");
				// Obj is refreshed from the first entry, with true passed as the second argument
				// of Load.
				Obj.Load(EObj, true);
			}
			finally
			{
				// When Obj is given, the reply is passed to FreeAndNil after it has been loaded,
				// so such callers read the result from Obj. The reply is released even when
				// validation throws.
				object TempObj = SReply;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				SReply = (TElJsonObject) TempObj;
			}
		}
		return SReply;
	}
	
	/// <summary>
	/// Deletes one stored version of a file by addressing the versions path of that file with the
	/// version id. A status of 204 is required.
	/// </summary>
	protected internal void FileVersionDelete(string FileId, string VersionId, string ETag)
	{
		if (SBDumper.__Global.Dumper != null && ((int) SBDumper.__Global.Dumper.Level != 0))
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileVersionDelete", "FileId: " + FileId);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileVersionDelete", "VersionId: " + VersionId);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileVersionDelete", "ETag: " + ETag);
		}
		// For a VersionId "v1" the extra path becomes "/versions/v1". No fields are requested and
		// the upload flag is false.
		string FullPath = "/versions/" + VersionId;
		string Url = FileComposeUrl(FileId, FullPath, SBStrUtils.__Global.EmptyString, false);
		SBUtils.__Global.ReleaseString(ref FullPath);
		TElJsonObject Result = default(TElJsonObject);
		int StatusCode = PerformDelete(Url, ETag, true, out Result);
		SBUtils.__Global.ReleaseString(ref Url);
		if (StatusCode != 204)
		{
			RaiseServerError(StatusCode, ref Result);
		}
		// Any reply body received on success is released here, because the method returns nothing.
		object TempObj = Result;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		Result = (TElJsonObject) TempObj;
	}
	
	/// <summary>
	/// Fetches the version list of a file with a plain GET and no ETag, and returns the reply only
	/// when the status is 200.
	/// </summary>
	protected internal TElJsonObject FileVersionList(string FileId)
	{
		if (SBDumper.__Global.Dumper != null && ((int) SBDumper.__Global.Dumper.Level != 0))
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileVersionList", "FileId: " + FileId);
		string FullPath = "/versions";
		string Url = FileComposeUrl(FileId, FullPath, SBStrUtils.__Global.EmptyString, false);
		TElJsonObject Result = default(TElJsonObject);
		int StatusCode = PerformGet(Url, SBStrUtils.__Global.EmptyString, false, out Result);
		if (StatusCode != 200)
		{
			RaiseServerError(StatusCode, ref Result);
		}
		SBUtils.__Global.ReleaseString(ref Url);
		if (SBDumper.__Global.Dumper != null && ((int) SBDumper.__Global.Dumper.Level != 0))
			if (Result != null)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileVersionList", "Result: " + Result.Text);
		return Result;
	}
	
	/// <summary>
	/// Makes an older version current by posting a small JSON body of the form
	/// {"type":"file_version","id":VersionId} to the file's "/versions/current" path. A status of
	/// 201 is required.
	/// </summary>
	protected internal TElJsonObject FileVersionPromote(string FileId, string VersionId)
	{
		TElJsonObject FileVersionPromote = default(TElJsonObject);
		if (SBDumper.__Global.Dumper != null && ((int) SBDumper.__Global.Dumper.Level != 0))
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileVersionPromote", "FileId: " + FileId);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileVersionPromote", "VersionId: " + VersionId);
		}
		string FullPath = "/versions/current";
		string Url = FileComposeUrl(FileId, FullPath, SBStrUtils.__Global.EmptyString, false);
		SBUtils.__Global.ReleaseString(ref FullPath);
		// The request body is built locally and always freed in the finally block. Only the server
		// reply is returned.
		TElJsonObject NewFileVersion = new TElJsonObject();
		try
		{
			NewFileVersion.SetStringValue("type", "file_version");
			NewFileVersion.SetStringValue("id", VersionId);
			int StatusCode = PerformPost(Url, SBStrUtils.__Global.EmptyString, NewFileVersion, false, out FileVersionPromote);
			if (StatusCode != 201)
			{
				RaiseServerError(StatusCode, ref FileVersionPromote);
			}
		}
		finally
		{
			object TempObj = NewFileVersion;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			NewFileVersion = (TElJsonObject) TempObj;
			SBUtils.__Global.ReleaseString(ref Url);
		}
		if (SBDumper.__Global.Dumper != null && ((int) SBDumper.__Global.Dumper.Level != 0))
			if (FileVersionPromote != null)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileVersionPromote", "Result: " + FileVersionPromote.Text);
		return FileVersionPromote;
	}
	
	/// <summary>
	/// Builds a folder URL from the fixed folders base: "/" plus the id when one is given, then
	/// AdditionalPath as given, then "?". An encoded fields parameter followed by "&amp;" is added
	/// only when Fields is non-empty.
	/// </summary>
	protected internal string FolderComposeUrl(string FolderId, string AdditionalPath, string Fields)
	{
		if (SBDumper.__Global.Dumper != null && ((int) SBDumper.__Global.Dumper.Level != 0))
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FolderComposeUrl", "FolderId: " + FolderId);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FolderComposeUrl", "AdditionalPath: " + AdditionalPath);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FolderComposeUrl", "Fields: " + Fields);
		}
		System.Text.StringBuilder sb = new System.Text.StringBuilder("https://api.box.com/2.0/folders");
		if (!SBStrUtils.__Global.StringIsEmpty(FolderId))
		{
			sb.Append('/');
			sb.Append(FolderId);
		}
		if (!SBStrUtils.__Global.StringIsEmpty(AdditionalPath))
			sb.Append(AdditionalPath);
		// The result always ends in "?" or "&", so callers can append "key=value" pairs directly.
		// For example, FolderId "42", AdditionalPath "/items" and Fields "name" give the folders
		// base followed by "/42/items?fields=name&". With all three inputs empty, only the base
		// and "?" remain.
		sb.Append('?');
		if (!SBStrUtils.__Global.StringIsEmpty(Fields))
		{
			sb.Append("fields");
			sb.Append('=');
			// Only the Fields value is URL-encoded. FolderId and AdditionalPath are appended
			// exactly as given, so they must already be valid URL text.
			sb.Append(SBEncoding.__Global.URLEncode(Fields));
			sb.Append('&');
		}
		string Result = sb.ToString();
		object TempObj = sb;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		sb = (System.Text.StringBuilder) TempObj;
		if (SBDumper.__Global.Dumper != null && ((int) SBDumper.__Global.Dumper.Level != 0))
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FolderComposeUrl", "Result: " + Result);
		return Result;
	}
	
	/// <summary>
	/// Copies a folder through the shared copy routine, with true selecting the folder variant.
	/// </summary>
	protected internal TElJsonObject FolderCopy(string FolderId, string ETag, string NewParentId, string NewName, string Fields)
	{
		return ObjectCopy(FolderId, ETag, NewParentId, NewName, Fields, true);
	}
	
	/// <summary>
	/// Creates a folder by posting {"name":Name,"parent":{"id":ParentId}} to the bare folders URL
	/// (empty id, path and fields). A status of 201 is required.
	/// </summary>
	protected internal TElJsonObject FolderCreate(string ParentId, string Name)
	{
		TElJsonObject FolderCreate = default(TElJsonObject);
		if (SBDumper.__Global.Dumper != null && ((int) SBDumper.__Global.Dumper.Level != 0))
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FolderCreate", "ParentId: " + ParentId);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FolderCreate", "Name: " + Name);
		}
		TElJsonObject NewFolder = new TElJsonObject();
		try
		{
			NewFolder.SetStringValue("name", Name);
			TElJsonObject Parent = new TElJsonObject();
			Parent.SetStringValue("id", ParentId);
			// Parent is attached to NewFolder and not freed separately, so it is released together
			// with NewFolder in the finally block.
			NewFolder["parent"] = Parent;
			string Url = FolderComposeUrl(SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString);
			int Response = PerformPost(Url, SBStrUtils.__Global.EmptyString, NewFolder, false, out FolderCreate);
			if (Response != 201)
				RaiseServerError(Response, ref FolderCreate);
			SBUtils.__Global.ReleaseString(ref Url);
		}
		finally
		{
			object TempObj = NewFolder;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			NewFolder = (TElJsonObject) TempObj;
		}
		if (SBDumper.__Global.Dumper != null && ((int) SBDumper.__Global.Dumper.Level != 0))
			if (FolderCreate != null)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FolderCreate", "Result: " + FolderCreate.Text);
		return FolderCreate;
	}
	
	/// <summary>
	/// Deletes a folder, requires a 204 reply and frees any reply body. When Recursive is true,
	/// "recursive=true" is appended to the query string.
	/// </summary>
	protected internal void FolderDelete(string FolderId, string ETag, bool Recursive)
	{
		if (SBDumper.__Global.Dumper != null && ((int) SBDumper.__Global.Dumper.Level != 0))
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FolderDelete", "FolderId: " + FolderId);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FolderDelete", "ETag: " + ETag);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FolderDelete", "Recursive: " + SBUtils.__Global.SBBoolToStr(Recursive));
		}
		string Params = FolderComposeUrl(FolderId, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString);
		// This works because FolderComposeUrl ends its result with "?" when Fields is empty.
		// FolderId "42" becomes the base followed by "/42?recursive=true".
		if (Recursive)
			Params = Params + "recursive=" + "true";
		TElJsonObject Result = default(TElJsonObject);
		int StatusCode = PerformDelete(Params, ETag, true, out Result);
		SBUtils.__Global.ReleaseString(ref Params);
		if (StatusCode != 204)
			RaiseServerError(StatusCode, ref Result);
		object TempObj = Result;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		Result = (TElJsonObject) TempObj;
	}
	
	/// <summary>
	/// Reads one folder through the shared get routine, with true selecting the folder variant.
	/// Trashed is passed on unchanged.
	/// </summary>
	protected internal TElJsonObject FolderGet(string FolderId, string ETag, string Fields, bool Trashed, TElBoxDataStorageObject Obj)
	{
		return ObjectGet(FolderId, ETag, Fields, true, Trashed, Obj);
	}
	
	/// <summary>
	/// Lists the items of a folder through its "/items" path and returns the reply only when the
	/// status is 200. Offset and Limit are added to the query only when they are nonzero, so 0
	/// leaves them out.
	/// </summary>
	protected internal TElJsonObject FolderList(string FolderId, string Fields, int Offset, int Limit)
	{
		if (SBDumper.__Global.Dumper != null && ((int) SBDumper.__Global.Dumper.Level != 0))
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FolderList", "FolderId: " + FolderId);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FolderList", "Fields: " + Fields);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FolderList", "Offset: " + SBStrUtils.__Global.IntToStr(Offset));
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FolderList", "Limit: " + SBStrUtils.__Global.IntToStr(Limit));
		}
		TElJsonObject ContentList = null;
		string Url = FolderComposeUrl(FolderId, "/items", Fields);
		System.Text.StringBuilder sb = new System.Text.StringBuilder(Url);
		// Each pair relies on the "?" or "&" that ends the composed URL. For example, Offset 100
		// and Limit 50 with no fields give "/items?offset=100&limit=50". With Offset 100 and Limit
		// 0 the URL ends in "offset=100&".
		if (Offset != 0)
		{
			sb.Append("offset");
			sb.Append('=');
			sb.Append(Offset.ToString());
			sb.Append('&');
		}
		if (Limit != 0)
		{
			sb.Append("limit");
			sb.Append('=');
			sb.Append(Limit.ToString());
		}
		Url = sb.ToString();
		object TempObj = sb;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		sb = (System.Text.StringBuilder) TempObj;
		int Response = PerformGet(Url, SBStrUtils.__Global.EmptyString, false, out ContentList);
		if (Response != 200)
			RaiseServerError(Response, ref ContentList);
		SBUtils.__Global.ReleaseString(ref Url);
		if (SBDumper.__Global.Dumper != null && ((int) SBDumper.__Global.Dumper.Level != 0))
			if (ContentList != null)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FolderList", "Result: " + ContentList.Text);
		return ContentList;
	}
	
	/// <summary>
	/// Permanently removes a folder through the shared purge routine, with true selecting the
	/// folder variant.
	/// </summary>
	protected internal void FolderPurge(string FolderId, string ETag)
	{
		ObjectPurge(FolderId, ETag, true);
	}
	
	/// <summary>
	/// Restores a folder through the shared restore routine, optionally under a new parent and
	/// name, and lets that routine fill Obj.
	/// </summary>
	protected internal TElJsonObject FolderRestore(string FolderId, string NewParentId, string NewName, TElBoxDataStorageObject Obj)
	{
		return ObjectRestore(FolderId, NewParentId, NewName, true, Obj);
	}
	
	/// <summary>
	/// Metadata update of a folder, passing the JSON Data to the shared update routine with true
	/// selecting the folder variant.
	/// </summary>
	protected internal TElJsonObject FolderUpdate(string FolderId, string ETag, string Fields, TElJsonObject Data, TElBoxDataStorageObject Obj)
	{
		return ObjectUpdate(FolderId, ETag, Fields, true, Data, Obj);
	}
	
	/// <summary>
	/// Builds a group URL in the same way as FolderComposeUrl but from the groups base. The result
	/// likewise always ends in "?" or "&amp;".
	/// </summary>
	protected internal string GroupComposeUrl(string GroupId, string AdditionalPath, string Fields)
	{
		if (SBDumper.__Global.Dumper != null && ((int) SBDumper.__Global.Dumper.Level != 0))
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupComposeUrl", "GroupId: " + GroupId);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupComposeUrl", "AdditionalPath: " + AdditionalPath);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupComposeUrl", "Fields: " + Fields);
		}
		System.Text.StringBuilder sb = new System.Text.StringBuilder("https://api.box.com/2.0/groups");
		if (!SBStrUtils.__Global.StringIsEmpty(GroupId))
		{
			sb.Append('/');
			sb.Append(GroupId);
		}
		if (!SBStrUtils.__Global.StringIsEmpty(AdditionalPath))
			sb.Append(AdditionalPath);
		sb.Append('?');
		if (!SBStrUtils.__Global.StringIsEmpty(Fields))
		{
			sb.Append("fields");
			sb.Append('=');
			sb.Append(SBEncoding.__Global.URLEncode(Fields));
			sb.Append('&');
		}
		string Result = sb.ToString();
		object TempObj = sb;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		sb = (System.Text.StringBuilder) TempObj;
		if (SBDumper.__Global.Dumper != null && ((int) SBDumper.__Global.Dumper.Level != 0))
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupComposeUrl", "Result: " + Result);
		return Result;
	}
	
	/// <summary>
	/// Creates a group by posting the caller's Props object unchanged as the JSON body. A status of
	/// 201 is required. Props is not freed here, so the caller keeps it.
	/// </summary>
	protected internal TElJsonObject GroupCreate(TElJsonObject Props, string Fields)
	{
		if (SBDumper.__Global.Dumper != null && ((int) SBDumper.__Global.Dumper.Level != 0))
		{
			if (Props != null)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupCreate", "Props: " + Props.Text);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupCreate", "Fields: " + Fields);
		}
		string Url = GroupComposeUrl(SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, Fields);
		TElJsonObject Result = default(TElJsonObject);
		int Response = PerformPost(Url, SBStrUtils.__Global.EmptyString, Props, false, out Result);
		if (Response != 201)
			RaiseServerError(Response, ref Result);
		SBUtils.__Global.ReleaseString(ref Url);
		if (SBDumper.__Global.Dumper != null && ((int) SBDumper.__Global.Dumper.Level != 0))
			if (Result != null)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupCreate", "Result: " + Result.Text);
		return Result;
	}
	
	/// <summary>
	/// Deletes a group by id with no ETag and requires a 204 reply.
	/// </summary>
	protected internal void GroupDelete(string GroupId)
	{
		if (SBDumper.__Global.Dumper != null && ((int) SBDumper.__Global.Dumper.Level != 0))
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, base.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupDelete", "GroupId: " + GroupId);
		string Url = GroupComposeUrl(GroupId, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString);
		TElJsonObject Result = default(TElJsonObject);
		int Response = PerformDelete(Url, SBStrUtils.__Global.EmptyString, true, out Result);
		if (Response != 204)
			RaiseServerError(Response, ref Result);
		SBUtils.__Global.ReleaseString(ref Url);
	}
	}
}
