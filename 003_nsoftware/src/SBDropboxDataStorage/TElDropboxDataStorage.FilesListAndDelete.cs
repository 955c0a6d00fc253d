/*
 * Wraps several Dropbox API v2 endpoints (account lookup in bulk, folder listing and its
 * continuation, folder creation, metadata lookup, single and batch delete) as methods on the
 * storage class. Every method follows the same path: dump its inputs when a debug dumper is
 * active, build a TElJsonObject request, send it through PerformPost expecting status 200, check
 * the shape of the returned JSON entity, turn it into account-info or file-system objects, free
 * the request and response JSON in nested finally blocks, then dump the results. FLiberalMode,
 * shared by the account and listing methods, decides whether a malformed entry is tolerated or
 * becomes an EElDropboxDataStorageError. The listing pair is meant to be chained: call
 * FilesListFolder once, then pass the returned cursor to FilesListFolderContinue for as long as
 * HasMore comes back true.
 */
using System;
using System.Collections;
using System.IO;

namespace SBDropboxDataStorage
{
	public partial class TElDropboxDataStorage : SBDataStorage.TElCustomDataStorage
	{
		/// <summary>
		/// Resolves a batch of account IDs into TElDropboxAccountInfo objects appended to
		/// AccountInfos, one per element of the response array. The objects placed in AccountInfos
		/// outlive this call and belong to the caller.
		/// </summary>
		protected internal void UsersGetAccountBatch(SBStringList.TElStringList AccountIDs, ArrayList AccountInfos)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && AccountIDs != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "UsersGetAccountBatch", "AccountIDs:");
				int LastIndex = AccountIDs.Count - 1;
				for (int I = 0; I <= LastIndex; I++)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "UsersGetAccountBatch", AccountIDs[I]);
				}
			}
			// Clearing comes before the empty check, so an empty ID list still leaves AccountInfos
			// empty, and anything the caller left in it is dropped rather than mixed with the new
			// results.
			AccountInfos.Clear();
			// With no IDs the method returns before any request is sent.
			if (AccountIDs.Count == 0)
				return;
			SBJSON.TElJsonObject Json = new SBJSON.TElJsonObject();
			try
			{
				// The IDs go out as a single JSON array under "account_ids", so the whole batch
				// costs one round trip.
				Json.SetArray("account_ids", AccountIDs);
				SBJSON.TElJsonEntity Entity = PerformPost("https://api.dropboxapi.com/2/users/get_account_batch", Json, "application/json", 200, false);
				try
				{
					// This endpoint must answer with a top-level array. An object or scalar here
					// is rejected whatever FLiberalMode says.
					if (!(Entity is SBJSON.TElJsonArray))
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					int LastIndex = (Entity as SBJSON.TElJsonArray).Length - 1;
					for (int I = 0; I <= LastIndex; I++)
					{
						// In liberal mode an element that is not an object, or that fails to load,
						// becomes a null slot instead of being skipped. This keeps AccountInfos
						// index-aligned with the response array: for a response of [object, 5,
						// object] the result is [info, null, info]. In strict mode the same input
						// throws 129065 at index 1 and leaves only the first info in the list.
						if ((Entity as SBJSON.TElJsonArray).GetObject(I) is SBJSON.TElJsonObject)
						{
							TElDropboxAccountInfo AccountInfo = new TElDropboxAccountInfo(this);
							try
							{
								AccountInfo.Load((Entity as SBJSON.TElJsonArray).GetObject(I));
								AccountInfos.Add(AccountInfo);
							}
							catch (Exception E)
							{
								if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
									SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "UsersGetAccountBatch", E);
								// The failed object is freed before the mode decision, so it is
								// never left half-loaded in either branch. The object-typed
								// temporary exists because FreeAndNil takes a ref object, and a
								// ref argument must match that type exactly; the value is cast
								// back afterwards.
								object Temp = AccountInfo;
								SBUtils.__Global.FreeAndNil(ref Temp);
								AccountInfo = (TElDropboxAccountInfo)Temp;
								if (FLiberalMode)
									AccountInfos.Add(null);
								else
									throw;
							}
						}
						else if (FLiberalMode)
							AccountInfos.Add(null);
						else
							throw new EElDropboxDataStorageError(129065, "Invalid account info object");
					}
				}
				finally
				{
					// The parsed response is released even when validation or loading throws. Only
					// the AccountInfo objects built from it survive.
					object Temp = Entity;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Entity = (SBJSON.TElJsonEntity)Temp;
				}
			}
			finally
			{
				// The request object is freed last, in the outer finally, so it is released on
				// every exit path, including an exception from PerformPost.
				object Temp = Json;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Json = (SBJSON.TElJsonObject)Temp;
			}
			// Null placeholders from liberal mode are skipped here, because dumping them would
			// dereference null.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && AccountInfos != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "UsersGetAccountBatch", "AccountInfos:");
				int LastIndex = AccountInfos.Count - 1;
				for (int I = 0; I <= LastIndex; I++)
				{
					if (AccountInfos[I] != null)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "UsersGetAccountBatch", "AccountID: " + (AccountInfos[I] as TElDropboxAccountInfo).AccountID);
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "UsersGetAccountBatch", "DisplayName: " + (AccountInfos[I] as TElDropboxAccountInfo).DisplayName);
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "UsersGetAccountBatch", "TeamID: " + (AccountInfos[I] as TElDropboxAccountInfo).TeamID);
					}
				}
			}
		}

		/// <summary>
		/// Fetches the first page of a folder listing and appends each entry to List. Cursor and
		/// HasMore tell the caller whether and how to continue with FilesListFolderContinue.
		/// </summary>
		protected internal void FilesListFolder(string Path, bool Recursive, bool IncludeMediaInfo, bool IncludeDeleted, bool IncludeHasExplicitSharedMembers, SBDataStorage.TElDataStorageObjectList List, ref string Cursor, ref bool HasMore)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolder", "Path: " + Path);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolder", "Recursive: " + SBUtils.__Global.SBBoolToStr(Recursive));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolder", "IncludeMediaInfo: " + SBUtils.__Global.SBBoolToStr(IncludeMediaInfo));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolder", "IncludeDeleted: " + SBUtils.__Global.SBBoolToStr(IncludeDeleted));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolder", "IncludeHasExplicitSharedMembers: " + SBUtils.__Global.SBBoolToStr(IncludeHasExplicitSharedMembers));
			}
			SBJSON.TElJsonObject Json = new SBJSON.TElJsonObject();
			try
			{
				// The four flags are always sent explicitly, so the server's defaults for these
				// options never apply.
				Json.SetStringValue("path", Path);
				Json.SetBooleanValue("recursive", Recursive);
				Json.SetBooleanValue("include_media_info", IncludeMediaInfo);
				Json.SetBooleanValue("include_deleted", IncludeDeleted);
				Json.SetBooleanValue("include_has_explicit_shared_members", IncludeHasExplicitSharedMembers);
				SBJSON.TElJsonEntity Entity = PerformPost("https://api.dropboxapi.com/2/files/list_folder", Json, "application/json", 200, false);
				try
				{
					// Entries, cursor and has_more are all read from this object. Their reading
					// happens before the loop, so an entry failing later does not stop them being
					// read.
					if (!(Entity is SBJSON.TElJsonObject))
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					SBJSON.TElJsonArray Entries = (Entity as SBJSON.TElJsonObject).GetArray("entries");
					string NewCursor = (Entity as SBJSON.TElJsonObject).GetStringValue("cursor");
					bool NewHasMore = (Entity as SBJSON.TElJsonObject).GetBooleanValue("has_more");
					int LastIndex = Entries.Length - 1;
					for (int I = 0; I <= LastIndex; I++)
					{
						try
						{
							// Each entry is converted by CreateFileSystemObjectFromMetadataJSON,
							// which chooses the concrete object type, and then attaches itself to
							// List via AddToList. List is never cleared, so the caller can collect
							// several pages into one list.
							TElDropboxDataStorageFileSystemObject FileSystemObject = CreateFileSystemObjectFromMetadataJSON(Entries[I]);
							FileSystemObject.AddToList(List);
						}
						catch (Exception E)
						{
							if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
								SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolder", E);
							// In liberal mode a bad entry is just skipped, so unlike
							// UsersGetAccountBatch no null slot is added and positions do not line
							// up with the response. In strict mode the original exception is only
							// dumped and replaced by a generic 129060 error. Entries added before
							// the failure stay in List.
							if (!FLiberalMode)
								throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
						}
					}
					// The ref outputs are written only after every entry has been processed. If
					// anything above throws, the caller's Cursor and HasMore keep their previous
					// values and cannot point past entries that were never added.
					Cursor = NewCursor;
					HasMore = NewHasMore;
				}
				finally
				{
					object Temp = Entity;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Entity = (SBJSON.TElJsonEntity)Temp;
				}
			}
			finally
			{
				object Temp = Json;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Json = (SBJSON.TElJsonObject)Temp;
			}
			// The dump walks the whole List, including entries from earlier pages when the caller
			// reuses one list across calls.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				if (List != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolder", "List:");
					int LastIndex = List.Count - 1;
					for (int I = 0; I <= LastIndex; I++)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolder", "Name: " + List[I].Name);
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolder", "PathDisplay: " + (List[I] as TElDropboxDataStorageFileSystemObject).PathDisplay);
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolder", "SearchMatchType: " + SBStrUtils.__Global.IntToStr((int)(List[I] as TElDropboxDataStorageFileSystemObject).SearchMatchType));
					}
				}
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolder", "Cursor: " + Cursor);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolder", "HasMore: " + SBUtils.__Global.SBBoolToStr(HasMore));
			}
		}

		/// <summary>
		/// Fetches the next page of a listing started by FilesListFolder. The incoming cursor and
		/// the returned NewCursor are separate parameters, so the caller can hold on to the old
		/// cursor until this call succeeds. A typical loop: the first call returns HasMore = true
		/// and a cursor, which is passed here; each call's NewCursor feeds the next call until
		/// HasMore comes back false.
		/// </summary>
		protected internal void FilesListFolderContinue(string Cursor, SBDataStorage.TElDataStorageObjectList List, ref string NewCursor, ref bool HasMore)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolderContinue", "Cursor: " + Cursor);
			SBJSON.TElJsonObject Json = new SBJSON.TElJsonObject();
			try
			{
				// Only the cursor is sent, because the listing options chosen in FilesListFolder
				// travel inside it.
				Json.SetStringValue("cursor", Cursor);
				SBJSON.TElJsonEntity Entity = PerformPost("https://api.dropboxapi.com/2/files/list_folder/continue", Json, "application/json", 200, false);
				try
				{
					if (!(Entity is SBJSON.TElJsonObject))
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					SBJSON.TElJsonArray Entries = (Entity as SBJSON.TElJsonObject).GetArray("entries");
					string NewCursorValue = (Entity as SBJSON.TElJsonObject).GetStringValue("cursor");
					bool NewHasMore = (Entity as SBJSON.TElJsonObject).GetBooleanValue("has_more");
					int LastIndex = Entries.Length - 1;
					for (int I = 0; I <= LastIndex; I++)
					{
						try
						{
							// Entry handling matches FilesListFolder: conversion, AddToList, and
							// the same liberal and strict handling of bad entries.
							TElDropboxDataStorageFileSystemObject FileSystemObject = CreateFileSystemObjectFromMetadataJSON(Entries[I]);
							FileSystemObject.AddToList(List);
						}
						catch (Exception E)
						{
							if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
								SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolderContinue", E);
							if (!FLiberalMode)
								throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
						}
					}
					// As in FilesListFolder, the outputs are set only after all entries have been
					// handled, so a failed page leaves NewCursor and HasMore untouched.
					NewCursor = NewCursorValue;
					HasMore = NewHasMore;
				}
				finally
				{
					object Temp = Entity;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Entity = (SBJSON.TElJsonEntity)Temp;
				}
			}
			finally
			{
				object Temp = Json;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Json = (SBJSON.TElJsonObject)Temp;
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				if (List != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolderContinue", "List:");
					int LastIndex = List.Count - 1;
					for (int I = 0; I <= LastIndex; I++)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolderContinue", "Name: " + List[I].Name);
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolderContinue", "PathDisplay: " + (List[I] as TElDropboxDataStorageFileSystemObject).PathDisplay);
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolderContinue", "SearchMatchType: " + SBStrUtils.__Global.IntToStr((int)(List[I] as TElDropboxDataStorageFileSystemObject).SearchMatchType));
					}
				}
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolderContinue", "NewCursor: " + NewCursor);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolderContinue", "HasMore: " + SBUtils.__Global.SBBoolToStr(HasMore));
			}
		}

		/// <summary>
		/// Creates a folder at Path and returns a new TElDropboxDataStorageFolder loaded from the
		/// server's reply. The returned object belongs to the caller. AutoRename is passed through
		/// to the request unchanged.
		/// </summary>
		protected internal TElDropboxDataStorageFolder FilesCreateFolder(string Path, bool AutoRename)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCreateFolder", "Path: " + Path);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCreateFolder", "AutoRename: " + SBUtils.__Global.SBBoolToStr(AutoRename));
			}
			// Result needs no initial value: every path either assigns it inside the try or
			// throws, which satisfies definite assignment at the return.
			TElDropboxDataStorageFolder Result;
			SBJSON.TElJsonObject Json = new SBJSON.TElJsonObject();
			try
			{
				Json.SetStringValue("path", Path);
				Json.SetBooleanValue("autorename", AutoRename);
				SBJSON.TElJsonEntity Entity = PerformPost("https://api.dropboxapi.com/2/files/create_folder", Json, "application/json", 200, false);
				try
				{
					if (!(Entity is SBJSON.TElJsonObject))
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					Result = new TElDropboxDataStorageFolder(this);
					try
					{
						// The folder is loaded from the whole response object, not from a nested
						// field.
						Result.LoadFromJSON(Entity as SBJSON.TElJsonObject);
					}
					catch (Exception)
					{
						// If loading fails, the new folder is freed before rethrowing, so a failed
						// call leaves no partly filled object behind. FLiberalMode plays no part
						// here.
						object Temp = Result;
						SBUtils.__Global.FreeAndNil(ref Temp);
						Result = (TElDropboxDataStorageFolder)Temp;
						throw;
					}
				}
				finally
				{
					object Temp = Entity;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Entity = (SBJSON.TElJsonEntity)Temp;
				}
			}
			finally
			{
				object Temp = Json;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Json = (SBJSON.TElJsonObject)Temp;
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCreateFolder", "Result ID: " + Result.ID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCreateFolder", "Result SharedFolderID: " + Result.SharedFolderID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCreateFolder", "Result PathDisplay: " + Result.PathDisplay);
			}
			return Result;
		}

		/// <summary>
		/// Looks up metadata for a path, ID or revision. If OrigObject is null, a new object is
		/// built from the reply. Otherwise OrigObject itself is refreshed in place and returned, so
		/// the caller gets back the same instance.
		/// </summary>
		protected internal TElDropboxDataStorageFileSystemObject FilesGetMetadata(string Identifier, TSBDropboxDataStorageIdentifierType IdentifierType, bool IncludeMediaInfo, bool IncludeDeleted, bool IncludeHasExplicitSharedMembers, TElDropboxDataStorageFileSystemObject OrigObject)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetMetadata", "Identifier: " + Identifier);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetMetadata", "IdentifierType: " + SBStrUtils.__Global.IntToStr((int) IdentifierType));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetMetadata", "IncludeMediaInfo: " + SBUtils.__Global.SBBoolToStr(IncludeMediaInfo));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetMetadata", "IncludeDeleted: " + SBUtils.__Global.SBBoolToStr(IncludeDeleted));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetMetadata", "IncludeHasExplicitSharedMembers: " + SBUtils.__Global.SBBoolToStr(IncludeHasExplicitSharedMembers));
			}
			TElDropboxDataStorageFileSystemObject Result = null;
			SBJSON.TElJsonObject Json = new SBJSON.TElJsonObject();
			try
			{
				string Path;
				// Whatever the identifier type, the value is sent in the single "path" field,
				// normalised per type. A path must be empty or null (treated as length 0) or start
				// with '/': "/docs" and "" pass, while "docs/a.txt" throws 129078.
				if (IdentifierType == TSBDropboxDataStorageIdentifierType.diPath)
				{
					int IdentifierLength;
					if (Identifier != null)
						IdentifierLength = Identifier.Length;
					else
						IdentifierLength = 0;
					// The index access is reached only when the length is above zero, so a null or
					// empty identifier never causes an out-of-range read.
					if (IdentifierLength > 0 && Identifier[0] != '/')
						throw new EElDropboxDataStorageError(129078, "Invalid object identifier");
					Path = Identifier;
				}
				else if (IdentifierType == TSBDropboxDataStorageIdentifierType.diID)
					Path = Identifier;
				else if (IdentifierType == TSBDropboxDataStorageIdentifierType.diRevision)
					if (SBStrUtils.__Global.StringStartsWith(Identifier, "rev:"))
						Path = Identifier;
					else
						Path = "rev:" + Identifier;
				else
					throw new EElDropboxDataStorageError(129047, "Unsupported operation");
				Json.SetStringValue("path", Path);
				Json.SetBooleanValue("include_media_info", IncludeMediaInfo);
				Json.SetBooleanValue("include_deleted", IncludeDeleted);
				Json.SetBooleanValue("include_has_explicit_shared_members", IncludeHasExplicitSharedMembers);
				SBJSON.TElJsonEntity Entity = PerformPost("https://api.dropboxapi.com/2/files/get_metadata", Json, "application/json", 200, false);
				try
				{
					if (!(Entity is SBJSON.TElJsonObject))
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					if (OrigObject == null)
						Result = CreateFileSystemObjectFromMetadataJSON(Entity);
					else
					{
						// The reply's ".tag" is checked against OrigObject's kind before loading.
						// On a mismatch, such as a folder reply for a file object, error 129067 is
						// thrown and OrigObject is left exactly as it was.
						string NewTag = (Entity as SBJSON.TElJsonObject).GetStringValue(".tag");
						if (!OrigObject.MatchesTag(NewTag))
							throw new EElDropboxDataStorageError(129067, "Invalid object kind");
						// Loading into the caller's object means no new instance is created here,
						// and nothing needs freeing if this succeeds.
						OrigObject.LoadFromJSON(Entity as SBJSON.TElJsonObject);
						Result = OrigObject;
					}
				}
				finally
				{
					object Temp = Entity;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Entity = (SBJSON.TElJsonEntity)Temp;
				}
			}
			finally
			{
				object Temp = Json;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Json = (SBJSON.TElJsonObject)Temp;
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetMetadata", "Result Name: " + Result.Name);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetMetadata", "Result PathDisplay: " + Result.PathDisplay);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetMetadata", "Result SearchMatchType: " + SBStrUtils.__Global.IntToStr((int) Result.SearchMatchType));
			}
			return Result;
		}

		/// <summary>
		/// Deletes the object at Path and returns an object built from the metadata in the reply,
		/// or null. Unlike the listing methods, this one never throws for a malformed reply,
		/// whatever FLiberalMode says.
		/// </summary>
		protected internal TElDropboxDataStorageFileSystemObject FilesDelete(string Path)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDelete", "Path: " + Path);
			TElDropboxDataStorageFileSystemObject Result;
			SBJSON.TElJsonObject Json = new SBJSON.TElJsonObject();
			try
			{
				Json.SetStringValue("path", Path);
				SBJSON.TElJsonEntity Entity = PerformPost("https://api.dropboxapi.com/2/files/delete", Json, "application/json", 200, false);
				try
				{
					// A reply that is not an object, or that
					// CreateFileSystemObjectFromMetadataJSON cannot convert, yields null. The
					// conversion exception is only dumped. Errors raised by PerformPost itself
					// still propagate.
					if (Entity is SBJSON.TElJsonObject)
					{
						try
						{
							Result = CreateFileSystemObjectFromMetadataJSON(Entity);
						}
						catch (Exception E)
						{
							if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
								SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDelete", E);
							Result = null;
						}
					}
					else
						Result = null;
				}
				finally
				{
					object Temp = Entity;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Entity = (SBJSON.TElJsonEntity)Temp;
				}
			}
			finally
			{
				object Temp = Json;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Json = (SBJSON.TElJsonObject)Temp;
			}
			// Dumping is skipped when Result is null, because it reads properties of the returned
			// object.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDelete", "Result Name: " + Result.Name);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDelete", "Result PathDisplay: " + Result.PathDisplay);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDelete", "Result SearchMatchType: " + SBStrUtils.__Global.IntToStr((int) Result.SearchMatchType));
			}
			return Result;
		}

		/// <summary>
		/// Submits a batch delete for all Paths in one request. It returns an empty string when the
		/// server reports the batch as already complete, or the asynchronous job ID when the work
		/// was deferred.
		/// </summary>
		protected internal string FilesDeleteBatch(SBStringList.TElStringList Paths)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Paths != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDeleteBatch", "Paths:");
				int LastIndex = Paths.Count - 1;
				for (int I = 0; I <= LastIndex; I++)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDeleteBatch", Paths[I]);
				}
			}
			string Result;
			SBJSON.TElJsonObject Json = new SBJSON.TElJsonObject();
			try
			{
				// Each path becomes its own {"path": ...} object inside an "entries" array. For
				// ["/a", "/b"] the body is {"entries": [{"path": "/a"}, {"path": "/b"}]}. An empty
				// Paths list is not short-circuited: the request goes out with an empty array.
				SBJSON.TElJsonArray List = new SBJSON.TElJsonArray();
				try
				{
					int LastIndex = Paths.Count - 1;
					for (int I = 0; I <= LastIndex; I++)
					{
						SBJSON.TElJsonObject ListElement = new SBJSON.TElJsonObject();
						ListElement.SetStringValue("path", Paths[I]);
						List.Append(ListElement);
					}
					Json.SetArray("entries", List);
				}
				finally
				{
					// The temporary array is released in its own finally, before the request is
					// sent, whether or not building it succeeded.
					object Temp = List;
					SBUtils.__Global.FreeAndNil(ref Temp);
					List = (SBJSON.TElJsonArray)Temp;
				}
				SBJSON.TElJsonEntity Entity = PerformPost("https://api.dropboxapi.com/2/files/delete_batch", Json, "application/json", 200, false);
				try
				{
					if (!(Entity is SBJSON.TElJsonObject))
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					// The "" default means a missing tag falls through to the 129035 error instead
					// of failing inside the lookup.
					string TagStr = (Entity as SBJSON.TElJsonObject).GetStringValue(".tag", "");
					// A "complete" reply gives "", so callers must treat an empty result as "done"
					// rather than as a missing job ID.
					if (SBStrUtils.__Global.StringEquals(TagStr, "complete"))
						Result = "";
					else if (SBStrUtils.__Global.StringEquals(TagStr, "async_job_id"))
						Result = (Entity as SBJSON.TElJsonObject).GetStringValue("async_job_id", "");
					else
						throw new EElDropboxDataStorageError(129035, "Unexpected message");
				}
				finally
				{
					object Temp = Entity;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Entity = (SBJSON.TElJsonEntity)Temp;
				}
			}
			finally
			{
				object Temp = Json;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Json = (SBJSON.TElJsonObject)Temp;
			}
			// The result is dumped as is, so an empty line after "Result: " marks a batch that
			// completed synchronously.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDeleteBatch", "Result: " + Result);
			return Result;
		}
	}
}
