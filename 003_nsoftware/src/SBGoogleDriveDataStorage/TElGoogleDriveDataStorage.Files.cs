/*
 * Sends Google Drive v3 file requests for the storage class: copy, delete, get, create (directly
 * or by opening a resumable upload session), metadata patch, upload-offset query, touch and trash.
 * Most methods build a query URL, add supportsTeamDrives when FUseTeamDrives is set, send JSON
 * through PerformGet, PerformPost, PerformPatch or PerformDelete, and pass any unexpected status
 * to RaiseServerError. Request bodies are temporary JSON objects released in finally blocks.
 * FileInsertPrepareInfo builds the metadata body for both inserts, and FilePatch is the shared
 * path for FileTouch and FileTrash. Debug tracing runs only when the global Dumper exists with a
 * level other than ddlNone.
 */
using System;
using System.Windows.Forms;
using SBBaseClasses;
using SBCustomCertStorage;
using SBDateUtils;
using SBDataStorage;
using SBDumper;
using SBEncoding;
using SBHTTPSClient;
using SBHTTPSCommon;
using SBJSON;
using SBStreams;
using SBStrUtils;
using SBTypes;
using SBUtils;
using SBX509;

namespace SBGoogleDriveDataStorage
{
	public partial class TElGoogleDriveDataStorage : TElCustomDataStorage 
	{

		/// <summary>
		/// Copies the file SourceID and returns the server's JSON description of the new copy; a
		/// 200 status is the only one accepted as success.
		/// </summary>
		protected internal TElJsonObject FileCopy(string SourceID, string CopyName, string CopyDescription, bool CopyStarred, string[] Destinations, bool KeepRevisionForever, string Fields)
		{
			// Every trace block in this file is guarded this way, so parameters are formatted only
			// when dumping is active.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileCopy", "SourceID: " + SourceID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileCopy", "CopyName: " + CopyName);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileCopy", "CopyDescription: " + CopyDescription);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileCopy", "CopyStarred: " + SBUtils.__Global.SBBoolToStr(CopyStarred));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileCopy", "Destinations:");
				int i;
				i = 0;
				// A null Destinations counts as length 0, so the guard is false and
				// Destinations.Length below is never read on null; otherwise the do-while writes
				// each index from 0 to Length-1 once.
				if (i <= (Destinations != null ? Destinations.Length : 0) - 1)
				{
					int i_MaximumIndex = Destinations.Length - 1;
					do
					{
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
							"TElGoogleDriveDataStorage", "FileCopy", Destinations[i]);
						i++;
					}
					while (i != i_MaximumIndex + 1);
				}
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileCopy", "KeepRevisionForever: " + SBUtils.__Global.SBBoolToStr(KeepRevisionForever));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileCopy", "Fields: " + Fields);
			}
			// Only SourceID is checked; every other argument may be empty.
			if (SBStrUtils.__Global.StringIsEmpty(SourceID))
				throw new EElGoogleDriveDataStorageError(129030, "Invalid operation parameter(s)");
			// The "/copy" suffix is passed to FileComposeUrl together with Fields;
			// keepRevisionForever and supportsTeamDrives are then appended directly to the string
			// it returns.
			string S = FileComposeUrl(SourceID, ("/copy"), Fields);
			if (KeepRevisionForever)
				S = S + "keepRevisionForever=" + ("true");
			if (FUseTeamDrives)
				S = S + "&supportsTeamDrives=" + ("true");
			// Info is the request body and is released in the finally block below, even if the
			// POST or RaiseServerError throws.
			TElJsonObject Info = new TElJsonObject();
			TElJsonObject Obj;
			try
			{
				// Empty name and description are left out of the body rather than sent as empty
				// strings.
				if (!SBStrUtils.__Global.StringIsEmpty(CopyName))
					Info.SetStringValue("name", CopyName);
				if (!SBStrUtils.__Global.StringIsEmpty(CopyDescription))
					Info.SetStringValue("description", CopyDescription);
				// starred is written only when true, so a false value is never sent explicitly.
				if (CopyStarred)
					Info.SetBooleanValue("starred", CopyStarred);
				// A non-empty Destinations becomes the "parents" array of the copy; a null or
				// empty one leaves "parents" out of the body.
				if (Destinations != null && Destinations.Length > 0)
				{
					TElJsonArray Arr = new TElJsonArray();
					try
					{
						int i;
						i = 0;
						if (i <= Destinations.Length - 1)
						{
							int i_MaximumIndex2 = Destinations.Length - 1;
							do
							{
								Arr.Append(Destinations[i]);
								i++;
							}
							while (i != i_MaximumIndex2 + 1);
						}
					}
					catch
					{
						// If Append throws, the partly filled array is handed to FreeAndNil before
						// the exception is rethrown, because at that point it is not yet attached
						// to Info.
						object TempObj = Arr;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						Arr = (TElJsonArray)TempObj;
						throw;
					}
					// After this assignment Arr is reached through Info and is not freed
					// separately in this method.
					Info["parents"] = Arr;
				}
				// The third argument is false here; FileInsert's session request is the only call
				// in this file that passes true to PerformPost.
				int Status = PerformPost(S, Info, false, out Obj);
				if (Status != 200)
					RaiseServerError(Status, ref Obj);
			}
			finally
			{
				object TempObj2 = Info;
				SBUtils.__Global.FreeAndNil(ref TempObj2);
				Info = (TElJsonObject)TempObj2;
			}
			// Obj is returned to the caller unfreed, so the caller is responsible for it.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && (Obj != null))
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileCopy", "Result: " + Obj.Text);
			return Obj;
		}

		/// <summary>
		/// Deletes the file permanently, unlike FileTrash, and expects 204 No Content.
		/// </summary>
		protected internal void FileDelete(string FileID)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileDelete", "FileID: " + FileID);
			if (SBStrUtils.__Global.StringIsEmpty(FileID))
				throw new EElGoogleDriveDataStorageError(129030, "Invalid operation parameter(s)");
			// Empty suffix and fields give the bare file URL, and supportsTeamDrives is appended
			// straight after it.
			string S = FileComposeUrl(FileID, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString);
			if (FUseTeamDrives)
				S = S + "supportsTeamDrives=" + ("true");
			// The response object is only needed for error reporting, so on success it is handed
			// to FreeAndNil at once.
			int Status = PerformDelete(S, true, out TElJsonObject Obj);
			if (Status != 204)
				RaiseServerError(Status, ref Obj);
			object TempObj = Obj;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			Obj = (TElJsonObject)TempObj;
		}

		/// <summary>
		/// Fetches file metadata. If Obj is given, the response is loaded into Obj and Result is
		/// then handed to FreeAndNil, so such callers should read the data from Obj. Without Obj
		/// the caller gets Result and must release it.
		/// </summary>
		protected internal TElJsonObject FileGet(string FileID, string Fields, TElGoogleDriveDataStorageObject Obj)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileGet", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileGet", "Fields: " + Fields);
			}
			// Unlike FileCopy and FileDelete, FileID is not checked for emptiness before the URL
			// is built.
			string S = FileComposeUrl(FileID, SBStrUtils.__Global.EmptyString, Fields);
			if (FUseTeamDrives)
				S = S + "supportsTeamDrives=" + ("true");
			int Status = PerformGet(S, false, out TElJsonObject Result);
			if (Status != 200)
				RaiseServerError(Status, ref Result);
			if (Obj != null)
			{
				try
				{
					// The second argument is true only when Fields was given, so Obj can tell a
					// field-limited response from one built with the default field list.
					Obj.Load(Result, !SBStrUtils.__Global.StringIsEmpty(Fields));
				}
				finally
				{
					// Placed in finally, so Result is handed to FreeAndNil even if Load throws.
					object TempObj = Result;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					Result = (TElJsonObject)TempObj;
				}
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && (Result != null))
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileGet", "Result: " + Result.Text);
			return Result;
		}

		/// <summary>
		/// Builds the JSON metadata body shared by both FileInsert overloads. The caller owns the
		/// returned object; both callers free it in a finally block.
		/// </summary>
		protected internal TElJsonObject FileInsertPrepareInfo(string Name, string Description, string MimeType, bool Starred, string[] Parents)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileInsertPrepareInfo", "Name: " + Name);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileInsertPrepareInfo", "Description: " + Description);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileInsertPrepareInfo", "MimeType: " + MimeType);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileInsertPrepareInfo", "Starred: " + SBUtils.__Global.SBBoolToStr(Starred));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileInsertPrepareInfo", "Parents:");
				int i;
				i = 0;
				if (i <= (Parents != null ? Parents.Length : 0) - 1)
				{
					int i_MaximumIndex = Parents.Length - 1;
					do
					{
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
							"TElGoogleDriveDataStorage", "FileInsertPrepareInfo", Parents[i]);
						i++;
					}
					while (i != i_MaximumIndex + 1);
				}
			}
			// Callers free Info after their request, but an exception thrown here while filling it
			// leaves it unfreed, since no try block covers it.
			TElJsonObject Info = new TElJsonObject();
			// name is always written, even when empty, while description and mimeType are written
			// only when non-empty.
			Info.SetStringValue("name", Name);
			if (!SBStrUtils.__Global.StringIsEmpty(Description))
				Info.SetStringValue("description", Description);
			if (!SBStrUtils.__Global.StringIsEmpty(MimeType))
				Info.SetStringValue("mimeType", MimeType);
			// Each parent id is appended in order; for example {"a","b"} gives
			// "parents":["a","b"]. A null or empty array adds no key.
			if (Parents != null && Parents.Length > 0)
			{
				TElJsonArray Arr = new TElJsonArray();
				try
				{
					int i;
					i = 0;
					if (i <= Parents.Length - 1)
					{
						int i_MaximumIndex2 = Parents.Length - 1;
						do
						{
							Arr.Append(Parents[i]);
							i++;
						}
						while (i != i_MaximumIndex2 + 1);
					}
				}
				catch
				{
					object TempObj = Arr;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					Arr = (TElJsonArray)TempObj;
					throw;
				}
				Info["parents"] = Arr;
			}
			// As in FileCopy, starred appears only when true.
			if (Starred)
				Info.SetBooleanValue("starred", Starred);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && (Info != null))
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileInsertPrepareInfo", "Result: " + Info.Text);
			return Info;
		}

		/// <summary>
		/// Opens a resumable upload session and returns its session URI (the Location response
		/// header) instead of file metadata. The returned string is the kind of UploadUrl that
		/// FileResume queries.
		/// </summary>
		protected internal string FileInsert(string Name, string Description, string MimeType, bool Starred, string[] Parents)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileInsert", "Name: " + Name);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileInsert", "Description: " + Description);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileInsert", "MimeType: " + MimeType);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileInsert", "Starred: " + SBUtils.__Global.SBBoolToStr(Starred));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileInsert", "Parents:");
				int i;
				i = 0;
				if (i <= (Parents != null ? Parents.Length : 0) - 1)
				{
					int i_MaximumIndex = Parents.Length - 1;
					do
					{
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
							"TElGoogleDriveDataStorage", "FileInsert", Parents[i]);
						i++;
					}
					while (i != i_MaximumIndex + 1);
				}
			}
			// Unlike the other methods, the URL is fixed here, not built by FileComposeUrl, and it
			// carries no fields or keepRevisionForever parameters.
			string S = "https://www.googleapis.com/upload/drive/v3/files?uploadType=resumable";
			if (FUseTeamDrives)
				S = S + "&supportsTeamDrives=" + ("true");
			TElJsonObject Result = null;
			// FileInsertPrepareInfo runs before the try block, so if building the body fails there
			// is nothing for the finally below to free.
			TElJsonObject Info = FileInsertPrepareInfo(Name, Description, MimeType, Starred, Parents);
			try
			{
				// true is passed only in this call, and 200 is taken as a successfully opened
				// session.
				int Status = PerformPost(S, Info, true, out Result);
				if (Status != 200)
					RaiseServerError(Status, ref Result);
			}
			finally
			{
				object TempObj = Info;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Info = (TElJsonObject)TempObj;
			}
			// The JSON body of the session response is not used; only the response headers matter,
			// so it is freed straight away.
			object TempObj2 = Result;
			SBUtils.__Global.FreeAndNil(ref TempObj2);
			Result = (TElJsonObject)TempObj2;
			// This reads the headers left by the PerformPost above, so no other request may go
			// through FHttpClient between the POST and this line.
			string Loc = TElHTTPUtils.GetHeaderByName(FHttpClient.ResponseHeaders, "Location");
			// A 200 response without a Location header cannot be resumed, so it is reported with
			// its own error code.
			if (SBStrUtils.__Global.StringIsEmpty(Loc))
				throw new EElGoogleDriveDataStorageError(129057, "Failed to start a resumable upload session: no session id returned");
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileInsert", "Result: " + Loc);
			return Loc;
		}

		/// <summary>
		/// Creates a file from metadata only in one POST and returns the created file's JSON, which
		/// the caller must release.
		/// </summary>
		protected internal TElJsonObject FileInsert(string Name, string Description, string MimeType, bool Starred, string[] Parents, bool KeepRevisionForever, string Fields)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileInsert", "Name: " + Name);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileInsert", "Description: " + Description);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileInsert", "MimeType: " + MimeType);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileInsert", "Starred: " + SBUtils.__Global.SBBoolToStr(Starred));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileInsert", "Parents:");
				int i;
				i = 0;
				if (i <= (Parents != null ? Parents.Length : 0) - 1)
				{
					int i_MaximumIndex = Parents.Length - 1;
					do
					{
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
							"TElGoogleDriveDataStorage", "FileInsert", Parents[i]);
						i++;
					}
					while (i != i_MaximumIndex + 1);
				}
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileInsert", "KeepRevisionForever: " + SBUtils.__Global.SBBoolToStr(KeepRevisionForever));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileInsert", "Fields: " + Fields);
			}
			// Every parameter here ends with "&" except supportsTeamDrives, which is appended
			// last.
			string S = "https://www.googleapis.com/drive/v3/files?";
			// An empty Fields falls back to "*", so the server is asked for all file fields rather
			// than its default subset.
			if (!SBStrUtils.__Global.StringIsEmpty(Fields))
				S = S + "fields=" + SBEncoding.__Global.URLEncode(Fields) + "&";
			else
				S = S + "fields=" + SBEncoding.__Global.URLEncode("*") + "&";
			if (KeepRevisionForever)
				S = S + "keepRevisionForever=" + "true" + "&";
			if (FUseTeamDrives)
				S = S + "supportsTeamDrives=" + ("true");
			TElJsonObject Info = FileInsertPrepareInfo(Name, Description, MimeType, Starred, Parents);
			TElJsonObject Obj;
			try
			{
				int Status = PerformPost(S, Info, false, out Obj);
				if (Status != 200)
					RaiseServerError(Status, ref Obj);
			}
			finally
			{
				object TempObj = Info;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Info = (TElJsonObject)TempObj;
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && (Obj != null))
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileInsert", "Result: " + Obj.Text);
			return Obj;
		}

		/// <summary>
		/// Sends Info as a PATCH to a file's metadata and optionally moves the file between
		/// parents. FileTouch and FileTrash both call it with empty parent arguments. Obj, if
		/// given, is loaded and Result is then handed to FreeAndNil, exactly as in FileGet.
		/// </summary>
		protected internal TElJsonObject FilePatch(string FileID, string OldParents, string NewParents, bool KeepRevisionForever, TElJsonObject Info, string Fields, TElGoogleDriveDataStorageObject Obj)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FilePatch", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FilePatch", "OldParents: " + OldParents);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FilePatch", "NewParents: " + NewParents);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FilePatch", "KeepRevisionForever: " + SBUtils.__Global.SBBoolToStr(KeepRevisionForever));
				if (Info != null)
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
						"TElGoogleDriveDataStorage", "FilePatch", "Info: " + Info.Text);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FilePatch", "Fields: " + Fields);
			}
			// Info belongs to the caller and is never freed here; a null Info is skipped only by
			// the trace above and is passed on to PerformPatch unchanged.
			string S = FileComposeUrl(FileID, SBStrUtils.__Global.EmptyString, Fields);
			// uploadType is appended directly to the string returned by FileComposeUrl, with no
			// separator added in front of it.
			S = S + "uploadType=resumable" + "&";
			// Parent ids are moved only when both OldParents and NewParents are non-empty; with
			// only one of them set, the parents are left unchanged. The ids are inserted without
			// URL encoding.
			if (!SBStrUtils.__Global.StringIsEmpty(OldParents) && !SBStrUtils.__Global.StringIsEmpty(NewParents))
				S = S + "removeParents=" + OldParents + "&" + "addParents" + "=" + NewParents + "&";
			if (KeepRevisionForever)
				S = S + "keepRevisionForever=" + "true" + "&";
			if (FUseTeamDrives)
				S = S + "supportsTeamDrives=" + ("true");
			int Status = PerformPatch(S, Info, false, out TElJsonObject Result);
			if (Status != 200)
				RaiseServerError(Status, ref Result);
			if (Obj != null)
			{
				try
				{
					// Load is always told the response is field-limited here, whether Fields was
					// empty or not.
					Obj.Load(Result, true);
				}
				finally
				{
					object TempObj = Result;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					Result = (TElJsonObject)TempObj;
				}
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && (Result != null))
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FilePatch", "Result: " + Result.Text);
			return Result;
		}

		/// <summary>
		/// Asks the server how much of a resumable upload it already holds and returns the byte
		/// offset to continue from: 0 if no Range header comes back, or the last received byte plus
		/// one.
		/// </summary>
		protected internal long FileResume(string UploadUrl)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileResume", "UploadUrl: " + UploadUrl);
			// Result stays 0 when the reply has no Range header, meaning the upload should restart
			// at the first byte.
			long Result = 0L;
			// The output stream is cleared so the size check below sees only the body of this PUT.
			SBStreams.__Global.StreamClear(FHttpOutput);
			// The content-range fields and custom headers are reset on the shared request
			// parameters, so settings from an earlier request do not leak into this empty status
			// query.
			FHttpClient.RequestParameters.ContentRangeStart = 0;
			FHttpClient.RequestParameters.ContentRangeEnd = 0;
			FHttpClient.RequestParameters.ContentRangeFullSize = 0;
			FHttpClient.RequestParameters.CustomHeaders.Clear();
			FHttpClient.RequestParameters.CustomHeaders.Add("Content-Range: bytes */*");
			int Status = FHttpClient.Put(UploadUrl, SBUtils.__Global.EmptyArray());
			// 308 is the only status treated as "upload incomplete"; every other status, success
			// codes included, goes to the error path.
			if (Status != 308)
			{
				// A non-empty body is parsed so RaiseServerError can report the server's own
				// message; an empty body goes straight to the generic error below.
				if (SBStreams.__Global.StreamSize(FHttpOutput) != 0)
				{
					TElJsonObject Object;
					try
					{
						Object = ParseServerResponse();
					}
					catch (System.Exception E)
					{
						// The exception is rethrown only if DefaultExceptionHandler returns true;
						// otherwise parsing is abandoned and the generic error below is raised.
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
							throw;
						Object = null;
					}
					if (Object != null)
						RaiseServerError(Status, ref Object);
				}
				// The status code and reason phrase are read back from FHttpClient and formatted
				// into the message.
				throw new EElGoogleDriveDataStorageError(
129070,
129029,
"Cannot resume file upload\r\nReason:\r\nHTTP request to Google Drive server failed\r\nStatus: {0}; message: {1}",
FHttpClient.ServerStatusCode,
FHttpClient.ServerReasonPhrase);
			}
			// The Range header gives the bytes already received, for example "bytes=0-42".
			string Loc = TElHTTPUtils.GetHeaderByName(FHttpClient.ResponseHeaders, "Range");
			if (SBStrUtils.__Global.StringIsEmpty(Loc))
				return Result;
			// The last '-' is searched first; if there is none, the last space is used instead.
			// Everything after the chosen separator must be an integer.
			int StartIdx = SBStrUtils.__Global.StringLastIndexOf(Loc, '-');
			if (StartIdx < 0)
				StartIdx = SBStrUtils.__Global.StringLastIndexOf(Loc, ' ');
			if (StartIdx < 0)
			{
				throw new EElGoogleDriveDataStorageError(129070, 129071,
					"Cannot resume file upload\r\nReason:\r\ninvalid Range field format \"{0}\"", Loc);
			}
			// Trace for "bytes=0-42": the last '-' is found, Loc becomes "42", and after the
			// increment Result is 43, the first byte still to be sent.
			Loc = SBStrUtils.__Global.StringSubstring(Loc, StartIdx + 1);
			if (!SBStrUtils.__Global.TryStrToInt64(Loc, out Result))
				throw new EElGoogleDriveDataStorageError(129070, 129071,
					"Cannot resume file upload\r\nReason:\r\ninvalid integer in Range field \"{0}\"", Loc);
			// The header gives an inclusive end index, so one is added to get the count of bytes
			// received, which is also the next offset.
			Result = Result + 1;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileResume", "Result: " + SBStrUtils.__Global.IntToStr(Result));
			return Result;
		}

		/// <summary>
		/// Sets the file's modifiedTime to the current time through FilePatch and returns what
		/// FilePatch returns.
		/// </summary>
		protected internal TElJsonObject FileTouch(string FileID, string Fields, TElGoogleDriveDataStorageObject Obj)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileTouch", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileTouch", "Fields: " + Fields);
			}
			TElJsonObject Info = new TElJsonObject();
			TElJsonObject Result;
			try
			{
				// The timestamp is taken from DateTimeNow when the request is built and written in
				// RFC 3339 form.
				Info.SetStringValue("modifiedTime",
					(SBDateUtils.__Global.DateTimeToRFC3339(SBDateUtils.__Global.DateTimeNow(), true)));
				// The empty parent strings and false keep FilePatch from moving the file or adding
				// keepRevisionForever.
				Result = FilePatch(FileID, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, false, Info, Fields, Obj);
			}
			finally
			{
				object TempObj = Info;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Info = (TElJsonObject)TempObj;
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && (Result != null))
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileTouch", "Result: " + Result.Text);
			return Result;
		}

		/// <summary>
		/// Moves the file to the trash through FilePatch rather than deleting it. FileDelete is the
		/// call that removes a file outright.
		/// </summary>
		protected internal TElJsonObject FileTrash(string FileID, string Fields, TElGoogleDriveDataStorageObject Obj)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileTrash", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileTrash", "Fields: " + Fields);
			}
			TElJsonObject Info = new TElJsonObject();
			TElJsonObject Result;
			try
			{
				// The body contains only "trashed": true, so no other metadata is changed.
				Info.SetBooleanValue("trashed", true);
				Result = FilePatch(FileID, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, false, Info, Fields, Obj);
			}
			finally
			{
				object TempObj = Info;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Info = (TElJsonObject)TempObj;
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && (Result != null))
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
					"TElGoogleDriveDataStorage", "FileTrash", "Result: " + Result.Text);
			return Result;
		}
	}
}
