/*
 * Wraps several Dropbox API v2 file endpoints for TElDropboxDataStorage: getting a copy reference,
 * downloading a preview or thumbnail, getting a temporary link, a single move, and a batch move
 * with its status poll. Each method builds a TElJsonObject request and sends it through
 * PerformPost for JSON endpoints or PerformContentPost for content endpoints that also fill a
 * caller stream. It then checks that the reply is a JSON object and maps its metadata onto a file
 * system object. Request and response JSON are released in nested finally blocks. When metadata
 * parsing fails, LiberalMode decides whether the exception is logged and swallowed or rethrown.
 */
using System;
using System.IO;
using SBUtils;
using SBStringList;
using SBDataStorage;
using SBStrUtils;
using SBJSON;
using SBDateUtils;

#pragma warning disable 809

namespace SBDropboxDataStorage {
		public partial class TElDropboxDataStorage : TElCustomDataStorage {
		/// <summary>
		/// Returns the metadata object built from the reply and writes the copy reference and its
		/// expiry into the ref parameters. Reference becomes "" when the reply lacks
		/// "copy_reference". Both outputs are assigned only after the reply proves to be a JSON
		/// object, so on the 129061 error path they keep the caller's values.
		/// </summary>
		protected internal TElDropboxDataStorageFileSystemObject FilesCopyReferenceGet(string Path, ref string Reference, ref DateTime Expires) {
			// Every trace call in this file sits behind this guard: nothing is written unless a
			// global dumper exists with a non-zero level.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) 
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyReferenceGet", "Path: " + Path);
			// Starts as null so that the liberal-mode failure path and the logging block after the
			// finally blocks both see a defined value.
			TElDropboxDataStorageFileSystemObject result = null;
			TElJsonObject ReqJ = new TElJsonObject();
			try {
				ReqJ.SetStringValue("path", Path);
				// Only status 200 is accepted. Res is owned by this method and released in the
				// inner finally whatever its type.
				TElJsonEntity Res = PerformPost("https://api.dropboxapi.com/2/files/copy_reference/get", ReqJ, "application/json", 200, false);
				try {
					// A reply that is not a JSON object, including a null reply, fails with code
					// 129061 rather than the 129060 used by the other methods here.
					if (Res is TElJsonObject) {
						Reference = (Res as TElJsonObject).GetStringValue("copy_reference", "");
						string Expires_str = (Res as TElJsonObject).GetStringValue("expires", "");
						// An absent or empty "expires" field yields EmptyDateTime instead of a
						// parse attempt.
						if (Expires_str != null && Expires_str.Length > 0) Expires = SBDateUtils.__Global.ISO8601TimeToDateTime(Expires_str); else Expires = SBDateUtils.__Global.EmptyDateTime();
						// GetObjectIfExists may return nothing when "metadata" is missing. A
						// present member that is not an object makes the cast below throw
						// InvalidCastException, which the catch treats like any parse failure.
						TElJsonEntity Metadata = ((Res as TElJsonObject)).GetObjectIfExists("metadata");
						try {
							result = CreateFileSystemObjectFromMetadataJSON((TElJsonObject)Metadata);
						} catch (Exception E) {
							// In LiberalMode a metadata failure is logged and the call still
							// returns normally with a null result, keeping the reference and
							// expiry already written. Otherwise the exception propagates once the
							// finally blocks have released both JSON objects.
							if (LiberalMode) {
								if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) 
										SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyReferenceGet", E);
								result = null;
							} else throw;
						}
					} else throw new EElDropboxDataStorageError(129061, "Failed to get copy reference");
				} finally {
					// The round trip through an object variable is needed because FreeAndNil takes
					// a ref object; the cast writes its outcome back into the typed local.
					object FreeObj = Res;
					SBUtils.__Global.FreeAndNil(ref FreeObj);
					Res = (TElJsonEntity)FreeObj;
				}
			} finally {
				object FreeObj = ReqJ;
				SBUtils.__Global.FreeAndNil(ref FreeObj);
				ReqJ = (TElJsonObject)FreeObj;
			}
			// Reached only when no exception escaped, so a failed call leaves no result trace.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) {
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyReferenceGet", "Reference: " + Reference);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyReferenceGet", "Expires: " + SBDateUtils.__Global.DateTimeToString(Expires));
					if (result != null) {
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyReferenceGet", "Result Name: " + result.Name);
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyReferenceGet", "Result PathDisplay: " + result.PathDisplay);
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyReferenceGet", "Result SearchMatchType: " + SBStrUtils.__Global.IntToStr((int)result.SearchMatchType));
					}
				}
			return result;
		}
		
		/// <summary>
		/// Downloads a preview of a file into Stream and returns its metadata. Identifier is a path
		/// or, for dsitRev, a revision. The reply is loaded into OrigObject when one is given;
		/// otherwise it goes into a new TElDropboxDataStorageFile that is handed to the caller.
		/// </summary>
		protected internal TElDropboxDataStorageFileSystemObject FilesGetPreview(string Identifier, TSBDropboxDataStorageIdentifierType IdentifierType, Stream Stream, TElDropboxDataStorageFileSystemObject OrigObject) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) {
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetPreview", "Identifier: " + Identifier);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetPreview", "IdentifierType: " + SBStrUtils.__Global.IntToStr((int)IdentifierType));
				}
			TElJsonObject ReqJ = new TElJsonObject();
            TElDropboxDataStorageFileSystemObject result;
            try {
					string Path = Identifier;
					// Revision identifiers need the "rev:" prefix in the path field. For example
					// "a1b2" with dsitRev becomes "rev:a1b2", while "rev:a1b2", or any identifier
					// of another type, is sent unchanged.
					if (IdentifierType == TSBDropboxDataStorageIdentifierType.dsitRev && !SBStrUtils.__Global.StringStartsWith(Path, "rev:")) Path = "rev:" + Path;
					ReqJ.SetStringValue("path", Path);
					// Content endpoint: the request JSON is passed as an argument and Stream
					// receives the response content. Res carries the JSON metadata, and only
					// status 200 is accepted.
					TElJsonEntity Res = PerformContentPost("https://content.dropboxapi.com/2/files/get_preview", ReqJ, null, new int[] {200}, null, Stream);
                    try {
						if (!(Res is TElJsonObject)) throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
						// Reusing OrigObject refreshes the caller's object in place. Because of
						// this split ownership, the catch below frees only an object created here.
						if (OrigObject != null) result = OrigObject; else result = new TElDropboxDataStorageFile(this);
						try {
							result.LoadFromJSON((object)Res as TElJsonObject);
						} catch (Exception E) {
							// A newly created object is released before the LiberalMode check, so
							// neither mode leaves it behind. A caller-supplied OrigObject is never
							// freed here, and in liberal mode it is returned even though its load
							// did not finish.
							if (OrigObject == null) {
								object FreeResult = result;
								SBUtils.__Global.FreeAndNil(ref FreeResult);
								result = (TElDropboxDataStorageFileSystemObject)FreeResult;
							}
							if (!LiberalMode) throw;
							if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) 
									SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetPreview", E);
						}
                    } finally {
						object FreeObj = Res;
						SBUtils.__Global.FreeAndNil(ref FreeObj);
						Res = (TElJsonEntity)FreeObj;
					}
				} finally {
					object FreeObj = ReqJ;
					SBUtils.__Global.FreeAndNil(ref FreeObj);
					ReqJ = (TElJsonObject)FreeObj;
				}
			// The stream dump uses the more verbose ddlTrace level, while the parameter and result
			// lines use ddlDebug.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) {
					if (Stream != null) {
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetPreview", "Stream:");
							SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetPreview", Stream);
						}
					if (result != null) {
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetPreview", "Result Name: " + result.Name);
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetPreview", "Result PathDisplay: " + result.PathDisplay);
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetPreview", "Result SearchMatchType: " + SBStrUtils.__Global.IntToStr((int)result.SearchMatchType));
						}
				}
			return result;
		}
		
		/// <summary>
		/// Fetches a temporary link for Path into Link and returns the entry from the reply's
		/// "metadata" member. Link becomes "" when the reply lacks "link". This is a plain JSON
		/// endpoint, so no stream is involved.
		/// </summary>
		protected internal TElDropboxDataStorageFileSystemObject FilesGetTemporaryLink(string Path, TElDropboxDataStorageFileSystemObject OrigObject, ref string Link) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) 
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetTemporaryLink", "Path: " + Path);
			TElJsonObject ReqJ = new TElJsonObject();
            TElDropboxDataStorageFileSystemObject result;
            try {
				ReqJ.SetStringValue("path", Path);
				TElJsonEntity Res = PerformPost("https://api.dropboxapi.com/2/files/get_temporary_link", ReqJ, "application/json", 200, false);
                try {
					if (!(Res is TElJsonObject)) throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					Link = (Res as TElJsonObject).GetStringValue("link", "");
					TElJsonEntity Metadata = ((Res as TElJsonObject)).GetObjectIfExists("metadata");
					// An absent "metadata" member is not an error: the method returns null with
					// Link still set. A present member that is not an object raises 129060.
					if (Metadata != null) {
							if (!(Metadata is TElJsonObject)) throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
							if (OrigObject != null) result = OrigObject; else result = new TElDropboxDataStorageFile(this);
							try {
								result.LoadFromJSON((object)Metadata as TElJsonObject);
							} catch (Exception E) {
								// Same ownership rule as in FilesGetPreview: only the object made
								// here is freed, before the LiberalMode decision.
								if (OrigObject == null) {
									object FreeResult = result;
									SBUtils.__Global.FreeAndNil(ref FreeResult);
									result = (TElDropboxDataStorageFileSystemObject)FreeResult;
								}
								if (!LiberalMode) throw;
								if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) 
										SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetTemporaryLink", E);
							}
						} else result = null;
                } finally {
					object FreeObj = Res;
					SBUtils.__Global.FreeAndNil(ref FreeObj);
					Res = (TElJsonEntity)FreeObj;
				}
			} finally {
				object FreeObj = ReqJ;
				SBUtils.__Global.FreeAndNil(ref FreeObj);
				ReqJ = (TElJsonObject)FreeObj;
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) {
					if (result != null) {
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetTemporaryLink", "Result Name: " + result.Name);
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetTemporaryLink", "Result PathDisplay: " + result.PathDisplay);
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetTemporaryLink", "Result SearchMatchType: " + SBStrUtils.__Global.IntToStr((int)result.SearchMatchType));
						}
					// Link is logged even when the result is null, since the link is valid without
					// metadata.
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetTemporaryLink", "Link: " + Link);
				}
			return result;
		}
		
		/// <summary>
		/// Follows the same flow as FilesGetPreview against the thumbnail endpoint, with two more
		/// request fields. ImageFormat is sent unchanged as "format", and Size is converted by
		/// __Global.GG into the "size" string.
		/// </summary>
		protected internal TElDropboxDataStorageFileSystemObject FilesGetThumbnail(string Identifier, TSBDropboxDataStorageIdentifierType IdentifierType, string ImageFormat, TSBDropboxImageSize Size, Stream Stream, TElDropboxDataStorageFileSystemObject OrigObject) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) {
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetThumbnail", "Identifier: " + Identifier);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetThumbnail", "IdentifierType: " + SBStrUtils.__Global.IntToStr((int)IdentifierType));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetThumbnail", "ImageFormat: " + ImageFormat);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetThumbnail", "Size: " + SBStrUtils.__Global.IntToStr((int)Size));
				}
			TElJsonObject ReqJ = new TElJsonObject();
            TElDropboxDataStorageFileSystemObject result;
            try {
					string Path = Identifier;
					// The same revision prefixing as in FilesGetPreview, so both endpoints accept
					// bare revision identifiers.
					if (IdentifierType == TSBDropboxDataStorageIdentifierType.dsitRev && !SBStrUtils.__Global.StringStartsWith(Path, "rev:")) Path = "rev:" + Path;
					ReqJ.SetStringValue("path", Path);
					// ImageFormat is not checked here before it is sent.
					ReqJ.SetStringValue("format", ImageFormat);
					ReqJ.SetStringValue("size", __Global.GG(Size));
					TElJsonEntity Res = PerformContentPost("https://content.dropboxapi.com/2/files/get_thumbnail", ReqJ, null, new int[] {200}, null, Stream);
                    try {
						if (!(Res is TElJsonObject)) throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
						// The caller owns OrigObject when it is supplied; otherwise the new file
						// object passes to the caller on success.
						if (OrigObject != null) result = OrigObject; else result = new TElDropboxDataStorageFile(this);
						try {
							result.LoadFromJSON((object)Res as TElJsonObject);
						} catch (Exception E) {
							if (OrigObject == null) {
								object FreeResult = result;
								SBUtils.__Global.FreeAndNil(ref FreeResult);
								result = (TElDropboxDataStorageFileSystemObject)FreeResult;
							}
							if (!LiberalMode) throw;
							if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) 
									SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetThumbnail", E);
						}
                    } finally {
						object FreeObj = Res;
						SBUtils.__Global.FreeAndNil(ref FreeObj);
						Res = (TElJsonEntity)FreeObj;
					}
				} finally {
					object FreeObj = ReqJ;
					SBUtils.__Global.FreeAndNil(ref FreeObj);
					ReqJ = (TElJsonObject)FreeObj;
				}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) {
					if (Stream != null) {
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetThumbnail", "Stream:");
							SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetThumbnail", Stream);
						}
					if (result != null) {
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetThumbnail", "Result Name: " + result.Name);
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetThumbnail", "Result PathDisplay: " + result.PathDisplay);
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetThumbnail", "Result SearchMatchType: " + SBStrUtils.__Global.IntToStr((int)result.SearchMatchType));
						}
				}
			return result;
		}
		
		/// <summary>
		/// Moves SrcPath to DestPath and returns the moved entry. AllowSharedFolder and AutoRename
		/// map directly onto the request's boolean fields. Unlike the copy-reference and
		/// temporary-link methods, the whole reply is treated as the entry's metadata, not a
		/// "metadata" member.
		/// </summary>
		protected internal TElDropboxDataStorageFileSystemObject FilesMove(string SrcPath, string DestPath, bool AllowSharedFolder, bool AutoRename, TElDropboxDataStorageFileSystemObject OrigObject) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) {
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMove", "SrcPath: " + SrcPath);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMove", "DestPath: " + DestPath);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMove", "AllowSharedFolder: " + SBUtils.__Global.SBBoolToStr(AllowSharedFolder));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMove", "AutoRename: " + SBUtils.__Global.SBBoolToStr(AutoRename));
				}
			TElJsonObject ReqJ = new TElJsonObject();
			// Initialized to null so the catch sees null when
			// CreateFileSystemObjectFromMetadataJSON throws before assigning.
			TElDropboxDataStorageFileSystemObject result = default(TElDropboxDataStorageFileSystemObject);
			try {
				ReqJ.SetStringValue("from_path", SrcPath);
				ReqJ.SetStringValue("to_path", DestPath);
				ReqJ.SetBooleanValue("allow_shared_folder", AllowSharedFolder);
				ReqJ.SetBooleanValue("autorename", AutoRename);
				TElJsonEntity Res = PerformPost("https://api.dropboxapi.com/2/files/move", ReqJ, "application/json", 200, false);
				try {
					if (!(Res is TElJsonObject)) throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					try {
						// With OrigObject the reply is loaded into the caller's object; without
						// one, CreateFileSystemObjectFromMetadataJSON builds a new object from the
						// reply.
						if (OrigObject != null) {
							result = OrigObject;
							result.LoadFromJSON((object)Res as TElJsonObject);
						} else result = CreateFileSystemObjectFromMetadataJSON(Res);
	                } catch (Exception E) {
						// Only an object created by this call is released, and this happens before
						// the LiberalMode decision, so strict mode also leaves nothing behind.
						if (OrigObject == null) {
							object FreeResult = result;
							SBUtils.__Global.FreeAndNil(ref FreeResult);
							result = (TElDropboxDataStorageFileSystemObject)FreeResult;
						}
						if (!LiberalMode) throw;
						if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) 
								SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMove", E);
					}
				} finally {
					object FreeObj = Res;
					SBUtils.__Global.FreeAndNil(ref FreeObj);
					Res = (TElJsonEntity)FreeObj;
				}
			} finally {
				object FreeObj = ReqJ;
				SBUtils.__Global.FreeAndNil(ref FreeObj);
				ReqJ = (TElJsonObject)FreeObj;
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) {
					if (result != null) {
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMove", "Result Name: " + result.Name);
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMove", "Result PathDisplay: " + result.PathDisplay);
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMove", "Result SearchMatchType: " + SBStrUtils.__Global.IntToStr((int)result.SearchMatchType));
						}
				}
			return result;
		}
		
		/// <summary>
		/// Starts a batch move that pairs SourcePaths[i] with DestPaths[i]. It returns an empty
		/// string when the server reports the batch finished, or otherwise an async job id that
		/// FilesMoveBatchCheck takes.
		/// </summary>
		protected internal string FilesMoveBatch(TElStringList SourcePaths, TElStringList DestPaths, bool AllowSharedFolder, bool AutoRename) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) {
					if (SourcePaths != null) {
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMoveBatch", "SourcePaths:");
							int LastSourceIndex = SourcePaths.Count - 1;
							for (int i = 0; i <= LastSourceIndex; i++) 
									SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMoveBatch", SourcePaths[i]);
						}
					if (DestPaths != null) {
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMoveBatch", "DestPaths:");
							int LastDestIndex = DestPaths.Count - 1;
							for (int i = 0; i <= LastDestIndex; i++) 
									SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMoveBatch", DestPaths[i]);
						}
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMoveBatch", "AllowSharedFolder: " + SBUtils.__Global.SBBoolToStr(AllowSharedFolder));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMoveBatch", "AutoRename: " + SBUtils.__Global.SBBoolToStr(AutoRename));
				}
			// Lists of different length are rejected with 129030 before any request is built. Two
			// empty lists pass and send an empty "entries" array.
			if (SourcePaths.Count != DestPaths.Count) throw new EElDropboxDataStorageError(129030, "Bad parameters");
			TElJsonObject ReqJ = new TElJsonObject();
			string result;
			try {
				TElJsonArray Entries = new TElJsonArray();
				try {
					int LastIndex = SourcePaths.Count - 1;
					// Each index becomes one object with "from_path" and "to_path". For sources
					// A,B and destinations C,D the array is [A→C, B→D], in list order.
					for (int i = 0; i <= LastIndex; i++) {
						TElJsonObject p_Entry = new TElJsonObject();
						p_Entry.SetStringValue("from_path", SourcePaths[i]);
						p_Entry.SetStringValue("to_path", DestPaths[i]);
						Entries.Append(p_Entry);
					}
					ReqJ.SetArray("entries", Entries);
				} finally {
					object FreeObj = Entries;
					SBUtils.__Global.FreeAndNil(ref FreeObj);
					Entries = (TElJsonArray)FreeObj;
				}
				// The two flags apply to the whole batch, not to each entry.
				ReqJ.SetBooleanValue("allow_shared_folder", AllowSharedFolder);
				ReqJ.SetBooleanValue("autorename", AutoRename);
				TElJsonEntity Res =  PerformPost("https://api.dropboxapi.com/2/files/move_batch", ReqJ, "application/json", 200, false);
				try {
					if (!(Res is TElJsonObject)) throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					// The ".tag" field selects the outcome. "complete" gives "", "async_job_id"
					// gives that field's value, and any other tag, including a missing one, raises
					// 129035. A missing "async_job_id" field under that tag also yields "", the
					// same value as completion.
					string ResTag = (Res as TElJsonObject).GetStringValue(".tag", "");
					if (SBStrUtils.__Global.StringEquals(ResTag, "complete")) result = ""; else if (SBStrUtils.__Global.StringEquals(ResTag, "async_job_id")) result = (Res as TElJsonObject).GetStringValue("async_job_id", ""); else throw new EElDropboxDataStorageError(129035, "Unexpected message");
				} finally {
					object FreeObj = Res;
					SBUtils.__Global.FreeAndNil(ref FreeObj);
					Res = (TElJsonEntity)FreeObj;
				}
			} finally {
				object FreeObj = ReqJ;
				SBUtils.__Global.FreeAndNil(ref FreeObj);
				ReqJ = (TElJsonObject)FreeObj;
			}
			// An empty result is logged as well, which is how an immediate completion appears in
			// the trace.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) 
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMoveBatch", "Result: " + result);
			return result;
		}
		
		/// <summary>
		/// Polls a batch move started by FilesMoveBatch. It returns true once the tag is "complete"
		/// and false while it is "in_progress"; any other tag raises 129035. Each call sends one
		/// request, so repeating the poll is left to the caller.
		/// </summary>
		protected internal bool FilesMoveBatchCheck(string AsyncJobID) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) 
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMoveBatchCheck", "AsyncJobID: " + AsyncJobID);
			// false is only the starting value: every path that returns normally sets it from the
			// tag.
			bool result = false;
			TElJsonObject ReqJ = new TElJsonObject();
            string ResTag;
            try {
				 ReqJ.SetStringValue("async_job_id", AsyncJobID);
				TElJsonEntity Res = PerformPost("https://api.dropboxapi.com/2/files/move_batch/check", ReqJ, "application/json", 200, false);
                try {
					if (!(Res is TElJsonObject)) throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					ResTag = (Res as TElJsonObject).GetStringValue(".tag", "");
					// Tags are compared with StringEquals. The pattern "complete" → true,
					// "in_progress" → false, otherwise throw, mirrors the tag handling in
					// FilesMoveBatch.
					if (SBStrUtils.__Global.StringEquals(ResTag, "complete")) result = true; else if (SBStrUtils.__Global.StringEquals(ResTag, "in_progress")) result = false; else throw new EElDropboxDataStorageError(129035, "Unexpected message");
                } finally {
					object FreeObj = Res;
					SBUtils.__Global.FreeAndNil(ref FreeObj);
					Res = (TElJsonEntity)FreeObj;
				}
			} finally {
				object FreeObj = ReqJ;
				SBUtils.__Global.FreeAndNil(ref FreeObj);
				ReqJ = (TElJsonObject)FreeObj;
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) 
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMoveBatchCheck", "Result: " + SBUtils.__Global.SBBoolToStr(result));
			// Logging sits after both finally blocks, so an exception skips it and only settled
			// results are traced.
			return result;
		}
}
}
