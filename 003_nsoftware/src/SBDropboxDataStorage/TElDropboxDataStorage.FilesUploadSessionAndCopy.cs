/*
 * Wraps the Dropbox upload-session and copy endpoints. Each method builds a JSON parameter object
 * and sends it through PerformContentPost or PerformPost, then checks the shape of the reply and
 * turns it into a session ID, a job ID, a completion flag or a file-system object. A chunked
 * upload takes three calls in order: FilesUploadSessionStart yields the session ID,
 * FilesUploadSessionAppendV2 sends further chunks against that ID with a byte offset, and
 * FilesUploadSessionFinish commits the data to a path and returns the file object. Copies go
 * through FilesCopy for one item, FilesCopyBatch with FilesCopyBatchCheck for many, or
 * FilesCopyReferenceSave for a copy reference. Each method frees its JSON parameter object in a
 * finally block and logs its arguments through the global dumper when that dumper exists and its
 * level is not minimal.
 */
using System;
using SBDumper;
using SBStringList;
using SBJSON;
using SBUtils;
using SBStrUtils;
using SBDateUtils;
using System.IO;

namespace SBDropboxDataStorage {
    public partial class TElDropboxDataStorage : SBDataStorage.TElCustomDataStorage {

#region ld

/// <summary>
/// Opens an upload session and returns the session_id the service assigns. That ID is the handle
/// the append and finish calls need. The Stream, if given, is handed to PerformContentPost along
/// with the parameters, so a first chunk can travel with the start call. Close is passed through as
/// the "close" flag.
/// </summary>
protected internal string FilesUploadSessionStart(bool Close, string ContentType, Stream Stream) {
	// Logging runs only when a dumper exists and its level is not minimal. Scalar arguments are
	// written at debug level, and the stream contents only at trace level.
	if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlMinimal) {
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionStart", "Close: "+SBUtils.__Global.SBBoolToStr(Close));
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionStart", "ContentType: "+ContentType);
		if (Stream != null) {
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionStart", "Stream:");
			SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionStart", Stream);
		}
	}
	// Result stays "" until session_id is read, so a reply object that lacks that key returns ""
	// rather than throwing.
	string Result = "";
	object Tmp;
	TElJsonObject Params = new TElJsonObject();
	try {
		Params.SetBooleanValue("close", Close);
		TElStringList AdditionalHeaders = new TElStringList();
		try {
			// The Content-Type header line is added only for a non-null, non-empty ContentType.
			// With null or "", the header list is passed empty.
			if (ContentType != null && ContentType.Length > 0)
				AdditionalHeaders.Add("Content-Type:"+ContentType);

			// 200 is the only status code listed as accepted for this request.
			TElJsonEntity SessResponse = PerformContentPost("https://content.dropboxapi.com/2/files/upload_session/start", Params, AdditionalHeaders, new int[]{200}, Stream, null);
			try {
				// Any reply that is not a JSON object, including a null one, is rejected with
				// EElDropboxDataStorageError before session_id is read.
				if (!(SessResponse is TElJsonObject))
					throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
				Result = ((TElJsonObject)(SessResponse)).GetStringValue("session_id", "");
			} finally {
				// The response is freed whether reading succeeded or the type check threw. The
				// header list and then the parameters follow, innermost first.
				Tmp = SessResponse;
				SBUtils.__Global.FreeAndNil(ref Tmp);
			}
		} finally {
			Tmp = AdditionalHeaders;
			SBUtils.__Global.FreeAndNil(ref Tmp);
		}
	} finally {
		Tmp = Params;
		SBUtils.__Global.FreeAndNil(ref Tmp);
	}
	// The session ID is logged only after every local object has been freed.
	if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlMinimal)
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionStart", "Result: "+Result);
	return Result;
}

/// <summary>
/// Sends one more chunk to an existing session. The cursor pairs SessionID with CurrOffset, which
/// the caller keeps equal to the bytes the session has already received. For example, after a
/// 4194304-byte start chunk and one 4194304-byte append, the next call passes 8388608. This method
/// raises no error of its own; any failure comes from PerformContentPost.
/// </summary>
protected internal void FilesUploadSessionAppendV2(string SessionID, long CurrOffset, bool Close, string ContentType, Stream Stream) {
	if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlMinimal) {
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionAppendV2", "SessionID: "+SessionID);
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionAppendV2", "CurrOffset: "+SBStrUtils.__Global.IntToStr(CurrOffset));
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionAppendV2", "Close: "+SBUtils.__Global.SBBoolToStr(Close));
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionAppendV2", "ContentType: "+ContentType);
		if (Stream != null) {
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionAppendV2", "Stream:");
			SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionAppendV2", Stream);
		}
	}
	object Tmp;
	TElJsonObject Params = new TElJsonObject();
	try {
		Params.SetBooleanValue("close", Close);
		// Cursor is built as a separate object and attached to Params under "cursor". It is then
		// freed in finally whether or not attaching succeeded.
		TElJsonObject Cursor = new TElJsonObject();
		try {
			Cursor.SetStringValue("session_id", SessionID);
			Cursor.SetIntegerValue("offset", CurrOffset);
			Params.SetObject("cursor", Cursor);
		} finally {
			Tmp = Cursor;
			SBUtils.__Global.FreeAndNil(ref Tmp);
		}

		TElStringList AdditionalHeaders = new TElStringList();
		try {
			if (ContentType != null && ContentType.Length > 0)
				AdditionalHeaders.Add("Content-Type:"+ContentType);

			TElJsonEntity Response = PerformContentPost("https://content.dropboxapi.com/2/files/upload_session/append_v2", Params, AdditionalHeaders, new int[]{200}, Stream, null);
			// Unlike the start and finish calls, the reply type is not checked here, because
			// nothing is read from it. A null reply is simply skipped.
			if (Response != null) {
				Tmp = Response;
				SBUtils.__Global.FreeAndNil(ref Tmp);
			}

		} finally {
			Tmp = AdditionalHeaders;
			SBUtils.__Global.FreeAndNil(ref Tmp);
		}
	} finally {
		Tmp = Params;
		SBUtils.__Global.FreeAndNil(ref Tmp);
	}
}

/// <summary>
/// Commits an upload session to Path and returns the resulting file metadata as an object. It sends
/// the same cursor shape as the append call, with CurrOffset being the byte count before this final
/// Stream chunk, plus a "commit" object describing the target. When OrigObject is given, it is
/// refilled from the reply and that same instance is returned instead of a new
/// TElDropboxDataStorageFile.
/// </summary>
protected internal TElDropboxDataStorageFileSystemObject FilesUploadSessionFinish(string SessionID, long CurrOffset, string Path, TSBDropboxDataStorageWriteMode WriteMode, string Rev, bool AutoRename, DateTime ClientModified, bool Mute, string ContentType, Stream Stream, TElDropboxDataStorageFileSystemObject OrigObject) {
	if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlMinimal) {
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionFinish", "SessionID: "+SessionID);
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionFinish", "CurrOffset: "+SBStrUtils.__Global.IntToStr(CurrOffset));
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionFinish", "Path: "+Path);
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionFinish", "WriteMode: "+SBStrUtils.__Global.IntToStr((int)WriteMode));
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionFinish", "Rev: "+Rev);
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionFinish", "AutoRename: "+SBUtils.__Global.SBBoolToStr(AutoRename));
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionFinish", "ClientModified: "+SBDateUtils.__Global.DateTimeToString(ClientModified));
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionFinish", "Mute: "+SBUtils.__Global.SBBoolToStr(Mute));
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionFinish", "ContentType: "+ContentType);
		if (Stream != null) {
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionFinish", "Stream:");
			SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionFinish", Stream);
		}
	}
	TElDropboxDataStorageFileSystemObject Result = null;
	object Tmp;
	// Params here holds only "cursor" and "commit"; no "close" key is sent, unlike in the start
	// and append calls.
	TElJsonObject Params = new TElJsonObject();
	try {
		TElJsonObject Cursor = new TElJsonObject();
		try {
			Cursor.SetStringValue("session_id", SessionID);
			Cursor.SetIntegerValue("offset", CurrOffset);
			Params.SetObject("cursor", Cursor);
		} finally {
			Tmp = Cursor;
			SBUtils.__Global.FreeAndNil(ref Tmp);
		}

		TElJsonObject Commit = new TElJsonObject();
		try {
			Commit.SetStringValue("path", Path);
			// WriteMode sets the commit "mode". wmAdd and wmOverwrite become plain strings, while
			// wmUpdate becomes an object whose ".tag" is "update" and whose "update" value is Rev.
			// Any other enum value adds no "mode" key at all, and Rev is read only in the wmUpdate
			// branch.
			switch (WriteMode) {
				case TSBDropboxDataStorageWriteMode.wmAdd:
					Commit.SetStringValue("mode", "add");
					break;
				case TSBDropboxDataStorageWriteMode.wmOverwrite:
					Commit.SetStringValue("mode", "overwrite");
					break;
				case TSBDropboxDataStorageWriteMode.wmUpdate:
				{
					// JMode is freed right after it is attached, just as Cursor and Commit are.
					TElJsonObject JMode = new TElJsonObject();
					try {
						JMode.SetStringValue(".tag", "update");
						JMode.SetStringValue("update", Rev);
						Commit.SetObject("mode", JMode);
					} finally {
						Tmp = JMode;
						SBUtils.__Global.FreeAndNil(ref Tmp);
					}
					break;
				}
			}
			// autorename and mute are always sent, even when false.
			Commit.SetBooleanValue("autorename", AutoRename);
			Commit.SetBooleanValue("mute", Mute);
			// client_modified is sent only for a non-empty date, formatted as ISO 8601 text. An
			// empty ClientModified leaves the field out of the commit.
			if (!SBDateUtils.__Global.IsEmptyDateTime(ClientModified))
				Commit.SetStringValue("client_modified", SBDateUtils.__Global.DateTimeToISO8601Time(ClientModified, false));
			Params.SetObject("commit", Commit);
		} finally {
			Tmp = Commit;
			SBUtils.__Global.FreeAndNil(ref Tmp);
		}

		TElStringList AdditionalHeaders = new TElStringList();
		try {
			if (ContentType != null && ContentType.Length > 0)
				AdditionalHeaders.Add("Content-Type:"+ContentType);

			TElJsonEntity Response = PerformContentPost("https://content.dropboxapi.com/2/files/upload_session/finish", Params, AdditionalHeaders, new int[]{200}, Stream, null);
			try {
				if (!(Response is TElJsonObject))
					throw new EElDropboxDataStorageError(129060, "Invalid JSON response");

				// With OrigObject, the caller's instance is loaded in place. Otherwise a new
				// TElDropboxDataStorageFile is created for this storage, so a freshly built result
				// is always that file type.
				if (OrigObject != null)
					Result = OrigObject;
				else
					Result = new TElDropboxDataStorageFile(this);
				try {
					Result.LoadFromJSON((TElJsonObject)(Response));
				} catch(Exception E) {
					if (OrigObject == null) {
						Tmp = Result;
						SBUtils.__Global.FreeAndNil(ref Tmp);
						Result = (TElDropboxDataStorageFileSystemObject)Tmp;
					}
					if (!LiberalMode)
						throw;
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlMinimal)
						SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionFinish", E);
				}
			} finally {
				Tmp = Response;
				SBUtils.__Global.FreeAndNil(ref Tmp);
			}
		} finally {
			Tmp = AdditionalHeaders;
			SBUtils.__Global.FreeAndNil(ref Tmp);
		}
	} finally {
		Tmp = Params;
		SBUtils.__Global.FreeAndNil(ref Tmp);
	}
	// Result details are logged only when a result exists, so a LiberalMode failure that cleared
	// Result logs nothing here.
	if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlMinimal && Result != null) {
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionFinish", "Result Name: "+Result.Name);
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionFinish", "Result PathDisplay: "+Result.PathDisplay);
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionFinish", "Result SearchMatchType: "+SBStrUtils.__Global.IntToStr((int)Result.SearchMatchType));
	}
	return Result;
}

/// <summary>
/// Copies one item from SourcePath to DestPath with a single JSON request and returns an object
/// built from the reply. Unlike the upload calls, a reply that is not a JSON object yields null
/// instead of an exception. A parse failure yields null in LiberalMode and is rethrown otherwise,
/// so callers must handle a null result.
/// </summary>
protected internal TElDropboxDataStorageFileSystemObject FilesCopy(string SourcePath, string DestPath, bool AllowSharedFolder, bool AutoRename) {
	if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlMinimal) {
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopy", "SourcePath: "+SourcePath);
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopy", "DestPath: "+DestPath);
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopy", "AllowSharedFolder: "+SBUtils.__Global.SBBoolToStr(AllowSharedFolder));
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopy", "AutoRename: "+SBUtils.__Global.SBBoolToStr(AutoRename));
	}
	TElDropboxDataStorageFileSystemObject Result = null;
	object Tmp;
	TElJsonObject Params = new TElJsonObject();
	try {
		Params.SetStringValue("from_path", SourcePath);
		Params.SetStringValue("to_path", DestPath);
		Params.SetBooleanValue("allow_shared_folder", AllowSharedFolder);
		Params.SetBooleanValue("autorename", AutoRename);

		// Metadata requests use PerformPost with an explicit application/json body type rather
		// than the content post used for uploads, and 200 is passed as the expected status.
		TElJsonEntity Response = PerformPost("https://api.dropboxapi.com/2/files/copy", Params, "application/json", 200, false);
		try {
			if (Response is TElJsonObject) {
				try {
					// The whole Response is passed to CreateFileSystemObjectFromMetadataJSON,
					// whereas FilesCopyReferenceSave passes only its "metadata" member.
					Result = CreateFileSystemObjectFromMetadataJSON(Response);
				} catch(Exception E) {
					if (!LiberalMode)
						throw;
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlMinimal)
						SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopy", E);
					Result = null;
				}
			} else
				Result = null;
		} finally {
			Tmp = Response;
			SBUtils.__Global.FreeAndNil(ref Tmp);
		}
	} finally {
		Tmp = Params;
		SBUtils.__Global.FreeAndNil(ref Tmp);
	}
	if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlMinimal && Result != null) {
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopy", "Result Name: "+Result.Name);
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopy", "Result PathDisplay: "+Result.PathDisplay);
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopy", "Result SearchMatchType: "+SBStrUtils.__Global.IntToStr((int)Result.SearchMatchType));
	}
	return Result;
}

/// <summary>
/// Starts one server-side copy of many pairs, matched by index, so SourcePaths[I] is copied to
/// DestPaths[I]. It returns "" when the reply tag is "complete" and the job ID when the tag is
/// "async_job_id", and throws for any other tag. A non-empty result is the ID that
/// FilesCopyBatchCheck takes for polling.
/// </summary>
protected internal string FilesCopyBatch(TElStringList SourcePaths, TElStringList DestPaths, bool AllowSharedFolder, bool AutoRename) {
	if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlMinimal) {
		if (SourcePaths != null) {
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyBatch", "SourcePaths:");
			for (int I = 0, _stop = SourcePaths.Count - 1; I <= _stop; I++) {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyBatch", SourcePaths[I]);
			}
		}
		if (DestPaths != null) {
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyBatch", "DestPaths:");
			for (int I = 0, _stop = DestPaths.Count - 1; I <= _stop; I++) {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyBatch", DestPaths[I]);
			}
		}
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyBatch", "AllowSharedFolder: "+SBUtils.__Global.SBBoolToStr(AllowSharedFolder));
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyBatch", "AutoRename: "+SBUtils.__Global.SBBoolToStr(AutoRename));
	}
	// Lists of different lengths are rejected before any request is sent. For example, 3 sources
	// with 2 destinations throws, while 2 with 2 builds two entries. Two empty lists pass and send
	// an empty "entries" array.
	if (SourcePaths.Count != DestPaths.Count)
		throw new EElDropboxDataStorageError(129030, "Bad parameters");

	string Result = "";
	object Tmp;
	TElJsonObject Params = new TElJsonObject();
	try {
		TElJsonArray Entries = new TElJsonArray();
		try {
			// Each entry is appended to the array and not freed here. Only the array itself is
			// freed, in finally, after it has been attached to Params.
			for (int I = 0, _stop = SourcePaths.Count - 1; I <= _stop; I++) {
				TElJsonObject Entry = new TElJsonObject();
				Entry.SetStringValue("from_path", SourcePaths[I]);
				Entry.SetStringValue("to_path", DestPaths[I]);
				Entries.Append(Entry);
			}
			Params.SetArray("entries", Entries);
		} finally {
			Tmp = Entries;
			SBUtils.__Global.FreeAndNil(ref Tmp);
		}
		Params.SetBooleanValue("allow_shared_folder", AllowSharedFolder);
		Params.SetBooleanValue("autorename", AutoRename);

		TElJsonEntity JResult = PerformPost("https://api.dropboxapi.com/2/files/copy_batch", Params, "application/json", 200, false);
		try {
			if (!(JResult is TElJsonObject))
				throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
			
			// A missing ".tag" reads as "". That matches neither accepted case, so it ends in the
			// unexpected-message error.
			string SResult = ((TElJsonObject)(JResult)).GetStringValue(".tag", "");
			if (SBStrUtils.__Global.StringEquals(SResult, "complete"))
				Result = "";
			else if (SBStrUtils.__Global.StringEquals(SResult, "async_job_id"))
				Result = ((TElJsonObject)(JResult)).GetStringValue("async_job_id", "");
			else
				throw new EElDropboxDataStorageError(129035, "Unexpected message");

		} finally {
			Tmp = JResult;
			SBUtils.__Global.FreeAndNil(ref Tmp);
		}
	} finally {
		Tmp = Params;
		SBUtils.__Global.FreeAndNil(ref Tmp);
	}
	if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlMinimal)
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyBatch", "Result: "+Result);
	return Result;
}

/// <summary>
/// Polls a batch copy job started by FilesCopyBatch. It returns true when the tag is "complete" and
/// false when it is "in_progress"; any other tag, including an empty one, throws. A false result
/// only means the job is still running, so the call is repeated until it returns true or throws.
/// </summary>
protected internal bool FilesCopyBatchCheck(string AsyncJobID) {
	if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlMinimal)
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyBatchCheck", "AsyncJobID: "+AsyncJobID);

	bool Result = false;
	object Tmp;
	TElJsonObject Params = new TElJsonObject();
	try {
		Params.SetStringValue("async_job_id", AsyncJobID);
		TElJsonEntity JResult = PerformPost("https://api.dropboxapi.com/2/files/copy_batch/check", Params, "application/json", 200, false);
		try {
			if (!(JResult is TElJsonObject))
				throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
			
			string SResult = ((TElJsonObject)(JResult)).GetStringValue(".tag", "");
			if (SBStrUtils.__Global.StringEquals(SResult, "complete"))
				Result = true;
			else if (SBStrUtils.__Global.StringEquals(SResult, "in_progress"))
				Result = false;
			else
				throw new EElDropboxDataStorageError(129035, "Unexpected message");

		} finally {
			Tmp = JResult;
			SBUtils.__Global.FreeAndNil(ref Tmp);
		}
	} finally {
		Tmp = Params;
		SBUtils.__Global.FreeAndNil(ref Tmp);
	}
	if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlMinimal)
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyBatchCheck", "Result: "+SBUtils.__Global.SBBoolToStr(Result));
	return Result;
}

/// <summary>
/// Saves the content named by a copy reference string to DestPath and returns an object built from
/// the "metadata" member of the reply. A reply that is not a JSON object throws. A parse failure
/// returns null in LiberalMode and is rethrown otherwise.
/// </summary>
protected internal TElDropboxDataStorageFileSystemObject FilesCopyReferenceSave(string CopyRef, string DestPath) {
	if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlMinimal) {
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyReferenceSave", "CopyRef: "+CopyRef);
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyReferenceSave", "DestPath: "+DestPath);
	}
	TElDropboxDataStorageFileSystemObject Result = null;
	object Tmp;
	TElJsonObject Params = new TElJsonObject();
	try {
		Params.SetStringValue("copy_reference", CopyRef);
		Params.SetStringValue("path", DestPath);
		TElJsonEntity Response = PerformPost("https://api.dropboxapi.com/2/files/copy_reference/save", Params, "application/json", 200, false);
		try {
			if (Response is TElJsonObject) {
				// Only the "metadata" sub-object is parsed, not the whole reply as in FilesCopy.
				// It is not freed separately; only the enclosing Response is freed, in finally.
				TElJsonEntity Metadata = ((TElJsonObject)(Response)).GetObjectIfExists("metadata");
				try {
					Result = CreateFileSystemObjectFromMetadataJSON((TElJsonObject)(Metadata));
				} catch(Exception E) {
					if (!LiberalMode)
						throw;
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlMinimal)
						SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyReferenceSave", E);
					Result = null;
				}
			} else
				throw new EElDropboxDataStorageError(129061, "Failed to get copy reference");
		} finally {
			Tmp = Response;
			SBUtils.__Global.FreeAndNil(ref Tmp);
		}
	} finally {
		Tmp = Params;
		SBUtils.__Global.FreeAndNil(ref Tmp);
	}
	// As in the other methods, details are logged only for a non-null Result after all local
	// objects are freed.
	if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlMinimal && Result != null) {
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyReferenceSave", "Result Name: "+Result.Name);
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyReferenceSave", "Result PathDisplay: "+Result.PathDisplay);
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyReferenceSave", "Result SearchMatchType: "+SBStrUtils.__Global.IntToStr((int)Result.SearchMatchType));
	}
	return Result;
}


#endregion

    }
}
