/*
 * Wraps the Dropbox sharing calls that fetch metadata for one shared file or folder and that page
 * through shared folders, mountable folders and received files. Each method builds a JSON request
 * object and, when an actions set is given, adds an actions array made from it. It posts the
 * request through PerformPost and turns the JSON reply into TElDropboxDataStorageSharedFile or
 * TElDropboxDataStorageSharedFolder objects via LoadFromJSON. The list methods append to a list
 * the caller supplies and return a cursor plus a HasMore flag, so a folder listing starts with
 * SharingListFolders and goes on with SharingListFoldersContinue while HasMore is true. The
 * class-wide LiberalMode decides whether an entry that fails to load stops the call or is logged
 * and skipped. Temporary JSON objects are released in finally blocks, and diagnostics go to the
 * global dumper only when it exists and its level is nonzero.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Net.Sockets;
namespace SBDropboxDataStorage {
	using SBDataStorage;
	using SBConstants;
	public partial class TElDropboxDataStorage : SBDataStorage.TElCustomDataStorage {
            #region Protected auxiliary functions
            /// <summary>
            /// Fetches metadata for one shared file named by Identifier and returns it as a
            /// shared-file object. When OrigObject is given, it is reloaded in place and returned,
            /// so the caller keeps the same instance; otherwise a new instance bound to this
            /// storage is created. In LiberalMode a load failure is logged instead of thrown: a
            /// newly created object is released through FreeAndNil and Result is taken back from
            /// it, while a passed OrigObject is returned as it stands after the failed load.
            /// </summary>
            protected internal SBDropboxDataStorage.TElDropboxDataStorageSharedFile SharingGetFileMetadata(string Identifier, SBBaseClasses.TElSet Actions, SBDropboxDataStorage.TElDropboxDataStorageSharedFile OrigObject) {
                SBJSON.TElJsonObject VArg;
                SBJSON.TElJsonArray VA;
                SBJSON.TElJsonEntity VRes;
                SBDropboxDataStorage.TElDropboxDataStorageSharedFile Result;
                Object TempObj;
                // Every dumper block in this file uses this guard, so the string concatenation for
                // diagnostics only runs when a global dumper exists and its level is nonzero.
                if (((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != 0)) {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetFileMetadata", ("Identifier: " + Identifier));
                }
                // VArg is the request body. It is created before the outer try so that the outer
                // finally releases it on every path, including exceptions thrown by PerformPost or
                // by parsing.
                VArg = new SBJSON.TElJsonObject();
                try {
                    VArg.SetStringValue("file", Identifier);
                    // A null Actions set leaves the actions key out of the request. Any non-null
                    // set adds the key with whatever FileActionsToJsonArray produces for it.
                    if (Actions != null) {
                        VA = __Global.FileActionsToJsonArray(Actions);
                        if (((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != 0)) {
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetFileMetadata", ("Actions: " + VA.Write()));
                        }
                        // VA is released in the finally whether or not SetArray throws, and
                        // nothing reads VA after this block.
                        try {
                            VArg.SetArray("actions", VA);
                        } finally {
                            TempObj = VA;
                            SBUtils.__Global.FreeAndNil(ref TempObj);
                            VA = (SBJSON.TElJsonArray)TempObj;
                        }
                    }
                    // Passes true as the last argument, while the three list methods below pass
                    // false; the content type and the number 200 are the same in every call in
                    // this file.
                    VRes = PerformPost("https://api.dropboxapi.com/2/sharing/get_file_metadata", VArg, "application/json", 200, true);
                    try {
                        // A reply that is not a JSON object (an array, a scalar, or null, since
                        // `is` fails on null) is rejected with error 129060 whatever LiberalMode
                        // is set to. The inner finally still releases VRes.
                        if (!(VRes is SBJSON.TElJsonObject)) {
                            throw new SBDropboxDataStorage.EElDropboxDataStorageError(129060, "Invalid JSON response");
                        }
                        // Reusing OrigObject lets a caller refresh an existing object without
                        // swapping references; LoadFromJSON writes into it directly.
                        if (OrigObject != null) {
                            Result = OrigObject;
                        } else {
                            Result = new SBDropboxDataStorage.TElDropboxDataStorageSharedFile(this);
                        }
                        try {
                            Result.LoadFromJSON(VRes as SBJSON.TElJsonObject);
                        } catch (Exception E) {
                            // Only an object created by this method is freed on failure. A
                            // caller-supplied OrigObject is never freed here, because the caller
                            // still holds it.
                            if (OrigObject == null) {
                                TempObj = Result;
                                SBUtils.__Global.FreeAndNil(ref TempObj);
                                Result = (SBDropboxDataStorage.TElDropboxDataStorageSharedFile)TempObj;
                            }
                            // Outside LiberalMode the original exception propagates unchanged, and
                            // both finally blocks still release VRes and VArg on the way out.
                            if (!LiberalMode) {
                                throw;
                            }
                            // In LiberalMode the exception is only written to the dumper, and
                            // execution falls through to cleanup and the return.
                            if (((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != 0)) {
                                SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetFileMetadata", E );
                            }
                        }
                    } finally {
                        TempObj = VRes;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
                        VRes = (SBJSON.TElJsonEntity)TempObj;
                    }
                } finally {
                    TempObj = VArg;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
                    VArg = (SBJSON.TElJsonObject)TempObj;
                }
                // The Result null check keeps this summary from reading fields after a failed load
                // freed a newly created object in LiberalMode.
                if (((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != 0) && Result != null) {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetFileMetadata", ("Result ID: " + Result.ID));
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetFileMetadata", ("Result PathDisplay: " + Result.PathDisplay));
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetFileMetadata", ("Result ParentSharedFolderID: " + Result.ParentSharedFolderID));
                }
                return Result;
            }

            /// <summary>
            /// Same flow as SharingGetFileMetadata, but keyed by the shared_folder_id field and
            /// producing a shared-folder object. OrigObject reuse, LiberalMode handling and cleanup
            /// follow the same rules.
            /// </summary>
            protected internal SBDropboxDataStorage.TElDropboxDataStorageSharedFolder SharingGetFolderMetadata(string SharedFolderID, SBBaseClasses.TElSet Actions, SBDropboxDataStorage.TElDropboxDataStorageSharedFolder OrigObject) {
                SBJSON.TElJsonObject VArg;
                SBJSON.TElJsonArray VA;
                SBJSON.TElJsonEntity VRes;
                SBDropboxDataStorage.TElDropboxDataStorageSharedFolder Result;
                Object TempObj;
                if (((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != 0)) {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetFolderMetadata", ("SharedFolderID: " + SharedFolderID));
                }
                VArg = new SBJSON.TElJsonObject();
                try {
                    VArg.SetStringValue("shared_folder_id", SharedFolderID);
                    if (Actions != null) {
                        // Folder actions go through FolderActionsToJsonArray, not the file-action
                        // converter used for file metadata.
                        VA = __Global.FolderActionsToJsonArray(Actions);
                        if (((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != 0)) {
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetFolderMetadata", ("Actions: " + VA.Write()));
                        }
                        try {
                            VArg.SetArray("actions", VA);
                        } finally {
                            TempObj = VA;
                            SBUtils.__Global.FreeAndNil(ref TempObj);
                            VA = (SBJSON.TElJsonArray)TempObj;
                        }
                    }
                    VRes = PerformPost("https://api.dropboxapi.com/2/sharing/get_folder_metadata", VArg, "application/json", 200, true);
                    try {
                        // Non-object and null replies are rejected with error 129060 before any
                        // folder object is created, so nothing needs freeing on this path besides
                        // VRes and VArg.
                        if (!(VRes is SBJSON.TElJsonObject)) {
                            throw new SBDropboxDataStorage.EElDropboxDataStorageError(129060, "Invalid JSON response");
                        }
                        if (OrigObject != null) {
                            Result = OrigObject;
                        } else {
                            Result = new SBDropboxDataStorage.TElDropboxDataStorageSharedFolder(this);
                        }
                        try {
                            Result.LoadFromJSON(VRes as SBJSON.TElJsonObject);
                        } catch (Exception E) {
                            // A caller-supplied OrigObject is left alive on failure; only an
                            // instance made here is freed.
                            if (OrigObject == null) {
                                TempObj = Result;
                                SBUtils.__Global.FreeAndNil(ref TempObj);
                                Result = (SBDropboxDataStorage.TElDropboxDataStorageSharedFolder)TempObj;
                            }
                            // Rethrowing keeps the original exception type and message for the
                            // caller in strict mode.
                            if (!LiberalMode) {
                                throw;
                            }
                            if (((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != 0)) {
                                SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetFolderMetadata", E );
                            }
                        }
                    } finally {
                        TempObj = VRes;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
                        VRes = (SBJSON.TElJsonEntity)TempObj;
                    }
                } finally {
                    TempObj = VArg;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
                    VArg = (SBJSON.TElJsonObject)TempObj;
                }
                // Result is null only after a newly created folder failed to load in LiberalMode,
                // and the guard skips the field dump in that case.
                if (((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != 0) && Result != null) {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetFolderMetadata", ("Result SharedFolderID: " + Result.SharedFolderID));
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetFolderMetadata", ("Result PathLower: " + Result.PathLower));
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetFolderMetadata", ("Result ParentSharedFolderID: " + Result.ParentSharedFolderID));
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetFolderMetadata", ("Result PreviewURL: " + Result.PreviewURL));
                }
                return Result;
            }

            /// <summary>
            /// Fetches the next page of a folder listing started by SharingListFolders, posting
            /// only the cursor. ListMountableFoldersMode must match the mode of the call that
            /// produced Cursor, because it picks which /continue URL receives the cursor. Parsed
            /// folders are appended to List without clearing it. NewCursor and HasMore are assigned
            /// only after every entry has been processed, so when an exception escapes, both keep
            /// the values they came in with.
            /// </summary>
            protected internal void SharingListFoldersContinue(bool ListMountableFoldersMode, string Cursor, SBDataStorage.TElDataStorageObjectList List, ref string NewCursor, ref bool HasMore) {
                string VAction;
                SBJSON.TElJsonObject VArg;
                SBJSON.TElJsonEntity VRes;
                SBJSON.TElJsonArray VResEntries;
                string VResCursorStr;
                int I;
                SBDropboxDataStorage.TElDropboxDataStorageSharedFolder EntryObj;
                Object TempObj;
                if (((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != 0)) {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFoldersContinue", ("ListMountableFoldersMode: " + SBUtils.__Global.SBBoolToStr(ListMountableFoldersMode)));
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFoldersContinue", ("Cursor: " + Cursor));
                }
                VResEntries = null;
                VArg = new SBJSON.TElJsonObject();
                try {
                    VArg.SetStringValue("cursor", Cursor);
                    // The mode flag only switches the URL; the request body is the same
                    // cursor-only object in both modes.
                    if (ListMountableFoldersMode) {
                        VAction = "https://api.dropboxapi.com/2/sharing/list_mountable_folders/continue";
                    } else {
                        VAction = "https://api.dropboxapi.com/2/sharing/list_folders/continue";
                    }
                    // The content type and the number 200 match the other calls; the last argument
                    // is false, as in the other list methods.
                    VRes = PerformPost(VAction, VArg, "application/json", 200, false);
                    try {
                        // A reply that is not a JSON object, or a null reply, fails with error
                        // 129060 before List is touched.
                        if (!(VRes is SBJSON.TElJsonObject)) {
                            throw new SBDropboxDataStorage.EElDropboxDataStorageError(129060, "Invalid JSON response");
                        }
                        // A missing entries array yields null and this page adds no items. The
                        // cursor is still read, and a missing cursor defaults to an empty string.
                        VResEntries = (VRes as SBJSON.TElJsonObject).GetArrayIfExists("entries");
                        VResCursorStr = (VRes as SBJSON.TElJsonObject).GetStringValue("cursor", "");
                        if (VResEntries != null) {
                            // Entries that are not JSON objects are skipped silently, even outside
                            // LiberalMode. Only object entries that fail in LoadFromJSON or
                            // AddToList count as errors.
                            for (I = 0; (I <= (VResEntries.Length - 1)); I++) {
                                if (VResEntries[I] is SBJSON.TElJsonObject) {
                                    // Each entry gets a fresh folder object bound to this storage.
                                    // On success it is not freed here and stays reachable through
                                    // List.
                                    EntryObj = new SBDropboxDataStorage.TElDropboxDataStorageSharedFolder(this);
                                    try {
                                        EntryObj.LoadFromJSON(VResEntries[I] as SBJSON.TElJsonObject);
                                        EntryObj.AddToList(List);
                                    } catch (Exception E) {
                                        if (((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != 0)) {
                                            SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFoldersContinue", E );
                                        }
                                        TempObj = EntryObj;
                                        SBUtils.__Global.FreeAndNil(ref TempObj);
                                        EntryObj = ( SBDropboxDataStorage.TElDropboxDataStorageSharedFolder)TempObj;
                                        // In LiberalMode the loop moves on to the next entry, so
                                        // one bad entry costs only itself.
                                        if (!LiberalMode) {
                                            throw new SBDropboxDataStorage.EElDropboxDataStorageError(129060, "Invalid JSON response");
                                        }
                                    }
                                }
                            }
                        }
                        NewCursor = VResCursorStr;
                        // HasMore comes from the cursor alone, not from a has_more field. For
                        // example, a cursor of "" (or an absent cursor, which defaults to "")
                        // gives HasMore false, while any non-empty cursor such as "c1" gives true,
                        // and the caller is expected to call again with it.
                        HasMore = VResCursorStr != null && VResCursorStr.Length > 0;
                    } finally {
                        TempObj = VRes;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
                        VRes = (SBJSON.TElJsonEntity)TempObj;
                    }
                } finally {
                    TempObj = VArg;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
                    VArg = (SBJSON.TElJsonObject)TempObj;
                }
                if (((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != 0)) {
                    // The dump walks the whole List, so items appended by earlier pages are
                    // printed again, and it reads every item as a shared folder.
                    if (List != null) {
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFoldersContinue", "List:");
                        for (I = 0; (I <= (List.Count - 1)); I++) {
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFoldersContinue", ("SharedFolderID: " + (List[I] as SBDropboxDataStorage.TElDropboxDataStorageSharedFolder).SharedFolderID));
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFoldersContinue", ("PathLower: " + (List[I] as SBDropboxDataStorage.TElDropboxDataStorageSharedFolder).PathLower));
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFoldersContinue", ("ParentSharedFolderID: " + (List[I] as SBDropboxDataStorage.TElDropboxDataStorageSharedFolder).ParentSharedFolderID));
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFoldersContinue", ("PreviewURL: " + (List[I] as SBDropboxDataStorage.TElDropboxDataStorageSharedFolder).PreviewURL));
                        }
                    }
                    // NewCursor and HasMore are logged after cleanup, so they show the values the
                    // caller will receive.
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFoldersContinue", ("NewCursor: " + NewCursor));
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFoldersContinue", ("HasMore: " + SBUtils.__Global.SBBoolToStr(HasMore)));
                }
            }

            /// <summary>
            /// Starts a listing of shared folders, or of mountable folders when
            /// ListMountableFoldersMode is set. It sends Limit and, optionally, the actions to
            /// report. Results are appended to List, and Cursor and HasMore are overwritten, so the
            /// caller can pass Cursor with the same mode to SharingListFoldersContinue while
            /// HasMore is true. The reply check, per-entry error handling, LiberalMode behaviour
            /// and cleanup match SharingListFoldersContinue.
            /// </summary>
            protected internal void SharingListFolders(bool ListMountableFoldersMode, SBBaseClasses.TElSet Actions, int Limit, SBDataStorage.TElDataStorageObjectList List, ref string Cursor, ref bool HasMore) {
                string VAction;
                SBJSON.TElJsonObject VArg;
                SBJSON.TElJsonArray VA;
                SBJSON.TElJsonEntity VRes;
                SBJSON.TElJsonArray VResEntries;
                string VResCursorStr;
                int I;
                SBDropboxDataStorage.TElDropboxDataStorageSharedFolder EntryObj;
                Object TempObj;
                if (((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != 0)) {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolders", ("ListMountableFoldersMode: " + SBUtils.__Global.SBBoolToStr(ListMountableFoldersMode)));
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolders", ("Limit: " + SBStrUtils.__Global.IntToStr(Limit)));
                }
                VResEntries = null;
                VArg = new SBJSON.TElJsonObject();
                try {
                    // Limit is sent as given, with no range check on this side, so zero or
                    // negative values reach the request unchanged.
                    VArg.SetIntegerValue("limit", Limit);
                    if (Actions != null) {
                        // Actions are built with the folder converter, as in
                        // SharingGetFolderMetadata, and released right after being attached.
                        VA = __Global.FolderActionsToJsonArray(Actions);
                        if (((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != 0)) {
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolders", ("Actions: " + VA.Write()));
                        }
                        try {
                            VArg.SetArray("actions", VA);
                        } finally {
                            TempObj = VA;
                            SBUtils.__Global.FreeAndNil(ref TempObj);
                            VA = (SBJSON.TElJsonArray)TempObj;
                        }
                    }
                    // The base URL chosen here decides which /continue URL the returned cursor
                    // belongs to.
                    if (ListMountableFoldersMode) {
                        VAction = "https://api.dropboxapi.com/2/sharing/list_mountable_folders";
                    } else {
                        VAction = "https://api.dropboxapi.com/2/sharing/list_folders";
                    }
                    VRes = PerformPost(VAction, VArg, "application/json", 200, false);
                    try {
                        if (!(VRes is SBJSON.TElJsonObject)) {
                            throw new SBDropboxDataStorage.EElDropboxDataStorageError(129060, "Invalid JSON response");
                        }
                        // Entries and cursor are read separately, so a page with no entries array
                        // can still return a cursor for the next call.
                        VResEntries = (VRes as SBJSON.TElJsonObject).GetArrayIfExists("entries");
                        VResCursorStr = (VRes as SBJSON.TElJsonObject).GetStringValue("cursor", "");
                        if (VResEntries != null) {
                            for (I = 0; (I <= (VResEntries.Length - 1)); I++) {
                                // Non-object entries are skipped without error in either mode.
                                if (VResEntries[I] is SBJSON.TElJsonObject) {
                                    EntryObj = new SBDropboxDataStorage.TElDropboxDataStorageSharedFolder(this);
                                    try {
                                        EntryObj.LoadFromJSON(VResEntries[I] as SBJSON.TElJsonObject);
                                        EntryObj.AddToList(List);
                                    } catch (Exception E) {
                                        if (((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != 0)) {
                                            SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolders", E );
                                        }
                                        TempObj = EntryObj;
                                        SBUtils.__Global.FreeAndNil(ref TempObj);
                                        EntryObj = ( SBDropboxDataStorage.TElDropboxDataStorageSharedFolder)TempObj;
                                        // Strict mode turns any entry failure into error 129060.
                                        // Cursor and HasMore are then left as they were, because
                                        // they are assigned only after the loop.
                                        if (!LiberalMode) {
                                            throw new SBDropboxDataStorage.EElDropboxDataStorageError(129060, "Invalid JSON response");
                                        }
                                    }
                                }
                            }
                        }
                        Cursor = VResCursorStr;
                        // Same cursor rule as the continue call: a non-empty cursor means HasMore
                        // true, and an empty or absent one means false.
                        HasMore = VResCursorStr != null && VResCursorStr.Length > 0;
                    } finally {
                        TempObj = VRes;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
                        VRes = (SBJSON.TElJsonEntity)TempObj;
                    }
                } finally {
                    TempObj = VArg;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
                    VArg = (SBJSON.TElJsonObject)TempObj;
                }
                if (((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != 0)) {
                    // List is appended to rather than cleared, so this dump includes anything the
                    // caller had already put in it.
                    if (List != null) {
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolders", "List:");
                        for (I = 0; (I <= (List.Count - 1)); I++) {
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolders", ("SharedFolderID: " + (List[I] as SBDropboxDataStorage.TElDropboxDataStorageSharedFolder).SharedFolderID));
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolders", ("PathLower: " + (List[I] as SBDropboxDataStorage.TElDropboxDataStorageSharedFolder).PathLower));
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolders", ("ParentSharedFolderID: " + (List[I] as SBDropboxDataStorage.TElDropboxDataStorageSharedFolder).ParentSharedFolderID));
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolders", ("PreviewURL: " + (List[I] as SBDropboxDataStorage.TElDropboxDataStorageSharedFolder).PreviewURL));
                        }
                    }
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolders", ("Cursor: " + Cursor));
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolders", ("HasMore: " + SBUtils.__Global.SBBoolToStr(HasMore)));
                }
            }

            /// <summary>
            /// Lists one page of files shared with the current account as shared-file objects. It
            /// sends Limit and, optionally, file actions converted with FileActionsToJsonArray.
            /// Items are appended to List, and Cursor and HasMore are set from the reply using the
            /// same non-empty-cursor rule as the folder listings. Entry errors, LiberalMode
            /// handling and cleanup follow the folder list methods.
            /// </summary>
            protected internal void SharingListReceivedFiles(SBBaseClasses.TElSet Actions, int Limit, SBDataStorage.TElDataStorageObjectList List, ref string Cursor, ref bool HasMore) {
                SBJSON.TElJsonObject VArg;
                SBJSON.TElJsonArray VA;
                SBJSON.TElJsonEntity VRes;
                SBJSON.TElJsonArray VResEntries;
                string VResCursorStr;
                int I;
                SBDropboxDataStorage.TElDropboxDataStorageSharedFile EntryObj;
                Object TempObj;
                if (((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != 0)) {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListReceivedFiles", ("Limit: " + SBStrUtils.__Global.IntToStr(Limit)));
                }
                VResEntries = null;
                VArg = new SBJSON.TElJsonObject();
                try {
                    // As in SharingListFolders, Limit is sent without any range check here.
                    VArg.SetIntegerValue("limit", Limit);
                    if (Actions != null) {
                        VA = __Global.FileActionsToJsonArray(Actions);
                        if (((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != 0)) {
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListReceivedFiles", ("Actions: " + VA.Write()));
                        }
                        try {
                            VArg.SetArray("actions", VA);
                        } finally {
                            TempObj = VA;
                            SBUtils.__Global.FreeAndNil(ref TempObj);
                            VA = (SBJSON.TElJsonArray)TempObj;
                        }
                    }
                    // The reply shape expected is the same as for the folder listings: an object
                    // with an entries array and a cursor string.
                    VRes = PerformPost("https://api.dropboxapi.com/2/sharing/list_received_files", VArg, "application/json", 200, false);
                    try {
                        if (!(VRes is SBJSON.TElJsonObject)) {
                            throw new SBDropboxDataStorage.EElDropboxDataStorageError(129060, "Invalid JSON response");
                        }
                        VResEntries = (VRes as SBJSON.TElJsonObject).GetArrayIfExists("entries");
                        VResCursorStr = (VRes as SBJSON.TElJsonObject).GetStringValue("cursor", "");
                        if (VResEntries != null) {
                            for (I = 0; (I <= (VResEntries.Length - 1)); I++) {
                                if (VResEntries[I] is SBJSON.TElJsonObject) {
                                    // Entries are loaded as shared files, not folders, so the dump
                                    // below reads file fields such as ID and PathDisplay.
                                    EntryObj = new SBDropboxDataStorage.TElDropboxDataStorageSharedFile(this);
                                    try {
                                        EntryObj.LoadFromJSON(VResEntries[I] as SBJSON.TElJsonObject);
                                        EntryObj.AddToList(List);
                                    } catch (Exception E) {
                                        if (((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != 0)) {
                                            SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListReceivedFiles", E );
                                        }
                                        TempObj = EntryObj;
                                        SBUtils.__Global.FreeAndNil(ref TempObj);
                                        EntryObj = ( SBDropboxDataStorage.TElDropboxDataStorageSharedFile)TempObj;
                                        // Strict mode replaces the load or add failure with error
                                        // 129060 after freeing the failed entry. Items added
                                        // before it stay in List.
                                        if (!LiberalMode) {
                                            throw new SBDropboxDataStorage.EElDropboxDataStorageError(129060, "Invalid JSON response");
                                        }
                                    }
                                }
                            }
                        }
                        Cursor = VResCursorStr;
                        // For example, a reply whose cursor is "" ends paging with HasMore false,
                        // while a cursor such as "x" sets HasMore true; Cursor receives the same
                        // string either way.
                        HasMore = VResCursorStr != null && VResCursorStr.Length > 0;
                    } finally {
                        TempObj = VRes;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
                        VRes = (SBJSON.TElJsonEntity)TempObj;
                    }
                } finally {
                    TempObj = VArg;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
                    VArg = (SBJSON.TElJsonObject)TempObj;
                }
                if (((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != 0)) {
                    // The dump reads every item in List as a shared file, including items added
                    // before this call.
                    if (List != null) {
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListReceivedFiles", "List:");
                        for (I = 0; (I <= (List.Count - 1)); I++) {
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListReceivedFiles", ("ID: " + (List[I] as SBDropboxDataStorage.TElDropboxDataStorageSharedFile).ID));
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListReceivedFiles", ("ParentSharedFolderID: " + (List[I] as SBDropboxDataStorage.TElDropboxDataStorageSharedFile).ParentSharedFolderID));
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListReceivedFiles", ("PathDisplay: " + (List[I] as SBDropboxDataStorage.TElDropboxDataStorageSharedFile).PathDisplay));
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListReceivedFiles", ("PreviewURL: " + (List[I] as SBDropboxDataStorage.TElDropboxDataStorageSharedFile).PreviewURL));
                        }
                    }
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListReceivedFiles", ("Cursor: " + Cursor));
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListReceivedFiles", ("HasMore: " + SBUtils.__Global.SBBoolToStr(HasMore)));
                }
            }
            #endregion
	}  // TElDropboxDataStorage
} // namespace SBDropboxDataStorage
