/*
 * Wraps several Dropbox sharing endpoints as methods of the data storage class: creating a shared
 * link, changing or revoking one, reading a link's metadata, listing links, and downloading a file
 * through a link. Each method follows the same path. It logs its arguments when the global dumper
 * is active, builds a JSON request, posts it through PerformPost or PerformContentPost, requires
 * the reply to be a JSON object, and loads the reply into TElDropboxDataStorageSharedLink objects.
 * The request and reply objects are released in finally blocks. LiberalMode decides whether a
 * reply that cannot be parsed is rethrown or only logged.
 */
using System;
using SBJSON;
using SBUtils;
using SBDumper;
using SBDataStorage;

namespace SBDropboxDataStorage
{
	public partial class TElDropboxDataStorage : TElCustomDataStorage
	{
		/// <summary>
		/// Creates a shared link for Path and returns it as a new TElDropboxDataStorageSharedLink
		/// owned by the caller. In LiberalMode a reply that fails to parse is logged rather than
		/// thrown, and the caller gets back whatever FreeAndNil left in newItem. Callers must
		/// therefore allow for a missing result in that mode.
		/// </summary>
		protected internal TElDropboxDataStorageSharedLink SharingCreateSharedLinkWithSettings(String Path, TSBDropboxSharedObjectVisibility Visibility, String Password, DateTime Expires)
		{
			#region PreconditionsValidation
			// Arguments are logged only when a dumper exists and its level is above ddlNone. The
			// password is written as asterisks of the same length, so "abc" logs as "***" and a
			// null password logs as an empty string.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingCreateSharedLinkWithSettings", "Path: " + Path);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingCreateSharedLinkWithSettings", "Visibility: " + SBStrUtils.__Global.IntToStr((int)(Visibility)));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingCreateSharedLinkWithSettings", "Password: " + new String('*', (Password == null) ? 0 : Password.Length));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingCreateSharedLinkWithSettings", "Expires: " + SBDateUtils.__Global.DateTimeToString(Expires));
			}
			
			// preconditions validation
			switch (Visibility) {
				case TSBDropboxSharedObjectVisibility.sovPublic:
				case TSBDropboxSharedObjectVisibility.sovTeamOnly:
				case TSBDropboxSharedObjectVisibility.sovPassword:
					break;
				default:
					throw new EElDropboxDataStorageError(129030, "Unsupported object visibility value");
			}
			#endregion
			
			#region AbstractPostgen
			TElJsonObject Request = new TElJsonObject();
			TElJsonObject Settings;
			TElJsonEntity Reply;
			TElDropboxDataStorageSharedLink newItem = null;
			object Obj;
			try
			{
				// The request has the shape {"path": ..., "settings": {...}}. Inside settings,
				// requested_visibility is always present, while link_password and expires are
				// present only when given.
				Request.SetStringValue("path", Path);
				Settings = new TElJsonObject();
				try
				{
					Settings.SetStringValue("requested_visibility", (__Global.Ge(Visibility)));
					// A null or empty password leaves link_password out of the request entirely
					// instead of sending an empty string.
					if ((Password != null) && (Password.Length > 0))
					{
						Settings.SetStringValue("link_password", Password);
					}
					// An empty DateTime means no expiry, so the expires key is left out. Any other
					// value is sent in ISO 8601 form.
					if (!(SBDateUtils.__Global.IsEmptyDateTime(Expires)))
					{
						Settings.SetStringValue("expires", SBDateUtils.__Global.DateTimeToISO8601Time(Expires, false));
					}
					Request.SetObject("settings", Settings);
				}
				finally
				{
					// Settings is released in this finally block after it has been attached to
					// Request. It is released whether or not building the settings threw.
					Obj = Settings;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Settings = (TElJsonObject)Obj;
				}
				// The 200 argument is the status the call is given as expected, and the endpoint
				// URL is fixed. Request is still owned here and is freed by the outer finally.
				Reply = this.PerformPost("https://api.dropboxapi.com/2/sharing/create_shared_link_with_settings", Request, "application/json", 200, false);
				try
				{
					// A reply that is a JSON array or a scalar is rejected with 129060. The inner
					// finally still releases it.
					if (!(Reply is TElJsonObject))
					{
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					}
					newItem = new TElDropboxDataStorageSharedLink(this);
					try
					{
						newItem.LoadFromJSON((Reply as TElJsonObject));
					}
					catch (Exception E)
					{
						// A half-loaded item is released before the choice is made between
						// rethrowing and only logging, so a partly filled object never reaches the
						// caller.
						Obj = newItem;
						SBUtils.__Global.FreeAndNil(ref Obj);
						newItem = (TElDropboxDataStorageSharedLink)Obj;
						if (!(this.LiberalMode))
						{
							throw;
						}
						else
						{
							if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
							{
								SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingCreateSharedLinkWithSettings", E);
							}
						}
					}
				}
				finally
				{
					Obj = Reply;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Reply = (TElJsonEntity)Obj;
				}
			}
			finally
			{
				Obj = Request;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Request = (TElJsonObject)Obj;
			}
			#endregion
			#region Log Body
			// The result is logged only when an item survived. If LiberalMode swallowed a parse
			// failure, nothing is written here.
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) && (newItem != null))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingCreateSharedLinkWithSettings", "Result ID: " + newItem.ID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingCreateSharedLinkWithSettings", "Result PathLower: " + newItem.PathLower);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingCreateSharedLinkWithSettings", "Result Expires: " + SBDateUtils.__Global.DateTimeToString(newItem.Expires));
			}
			#endregion
			return newItem;
		}

		/// <summary>
		/// Reads metadata for a shared link, optionally narrowed to SubPath inside it. When
		/// OrigObject is given, it is filled in place and returned, which lets a caller refresh an
		/// existing link object. Otherwise a new object is created and returned. Unlike the other
		/// methods, this one ignores LiberalMode and always rethrows a parse failure.
		/// </summary>
		protected internal TElDropboxDataStorageSharedLink SharingGetSharedLinkMetadata(String Link, String SubPath, String Password, TElDropboxDataStorageSharedLink OrigObject)
		{
			#region PreconditionsValidation
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetSharedLinkMetadata", "Link: " + Link);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetSharedLinkMetadata", "SubPath: " + SubPath);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetSharedLinkMetadata", "Password: " + new String('*', (Password == null) ? 0 : Password.Length));
			}
			#endregion
			
			#region AbstractPostgen
			TElJsonObject Request = new TElJsonObject();
			TElJsonEntity Reply;
			TElDropboxDataStorageSharedLink newItem = null;
			object Obj;
			try
			{
				Request.SetStringValue("url", Link);
				// An empty SubPath and an empty Password are both left out of the request, so only
				// url is required.
				if ((SubPath != null) && (SubPath.Length > 0))
				{
					Request.SetStringValue("path", SubPath);
				}
				if ((Password != null) && (Password.Length > 0))
				{
					Request.SetStringValue("link_password", Password);
				}
				Reply = this.PerformPost("https://api.dropboxapi.com/2/sharing/get_shared_link_metadata", Request, "application/json", 200, false);
				try
				{
					if (!(Reply is TElJsonObject))
					{
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					}
					// When OrigObject is used, the caller keeps ownership of it. This method never
					// frees it.
					if (OrigObject != null)
					{
						newItem = OrigObject;
					}
					else
					{
						newItem = new TElDropboxDataStorageSharedLink(this);
					}
					try
					{
						newItem.LoadFromJSON((Reply as TElJsonObject));
					}
					catch (Exception)
					{
						// Only an object created in this call is freed on failure. A
						// caller-supplied OrigObject is left alive, possibly partly loaded, and
						// the exception always propagates.
						if (OrigObject == null)
						{
							Obj = newItem;
							SBUtils.__Global.FreeAndNil(ref Obj);
							newItem = (TElDropboxDataStorageSharedLink)Obj;
						}
						throw;
					}
				}
				finally
				{
					Obj = Reply;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Reply = (TElJsonEntity)Obj;
				}
			}
			finally
			{
				Obj = Request;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Request = (TElJsonObject)Obj;
			}
			#endregion
			#region Log Body
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) && (newItem != null))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetSharedLinkMetadata", "Result ID: " + newItem.ID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetSharedLinkMetadata", "Result PathLower: " + newItem.PathLower);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetSharedLinkMetadata", "Result Expires: " + SBDateUtils.__Global.DateTimeToString(newItem.Expires));
			}
			#endregion
			return newItem;
		}

		/// <summary>
		/// Changes the settings of an existing link identified by its URL and returns the updated
		/// link as a new object. The visibility check, the settings object and the LiberalMode
		/// handling match SharingCreateSharedLinkWithSettings. The request body is keyed by url
		/// instead of path.
		/// </summary>
		protected internal TElDropboxDataStorageSharedLink SharingModifySharedLinkSettings(String Link, TSBDropboxSharedObjectVisibility Visibility, String Password, DateTime Expires, Boolean RemoveExpiration)
		{
			#region PreconditionsValidation
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingModifySharedLinkSettings", "Link: " + Link);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingModifySharedLinkSettings", "Visibility: " + SBStrUtils.__Global.IntToStr((int)(Visibility)));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingModifySharedLinkSettings", "Password: " + new String('*', (Password == null) ? 0 : Password.Length));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingModifySharedLinkSettings", "Expires: " + SBDateUtils.__Global.DateTimeToString(Expires));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingModifySharedLinkSettings", "RemoveExpiration: " + SBUtils.__Global.SBBoolToStr(RemoveExpiration));
			}
			
			// preconditions validation
			switch (Visibility) {
				case TSBDropboxSharedObjectVisibility.sovPublic:
				case TSBDropboxSharedObjectVisibility.sovTeamOnly:
				case TSBDropboxSharedObjectVisibility.sovPassword:
					break;
				default:
					throw new EElDropboxDataStorageError(129030, "Unsupported object visibility value");
			}
			#endregion
			
			#region AbstractPostgen
			TElJsonObject Request = new TElJsonObject();
			TElJsonObject Settings;
			TElJsonEntity Reply;
			TElDropboxDataStorageSharedLink newItem = null;
			object Obj;
			try
			{
				// The request has the shape {"url": ..., "settings": {...}, "remove_expiration":
				// true}, and the last key appears only when requested.
				Request.SetStringValue("url", Link);
				Settings = new TElJsonObject();
				try
				{
					Settings.SetStringValue("requested_visibility", (__Global.Ge(Visibility)));
					if ((Password != null) && (Password.Length > 0))
					{
						Settings.SetStringValue("link_password", Password);
					}
					// Expires is still sent when it is non-empty, even if RemoveExpiration is also
					// true. Both keys can then reach the server in the same request.
					if (!(SBDateUtils.__Global.IsEmptyDateTime(Expires)))
					{
						Settings.SetStringValue("expires", SBDateUtils.__Global.DateTimeToISO8601Time(Expires, false));
					}
					Request.SetObject("settings", Settings);
				}
				finally
				{
					Obj = Settings;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Settings = (TElJsonObject)Obj;
				}
				// A false RemoveExpiration is left out rather than sent as false, so only true
				// values appear in the body.
				if (RemoveExpiration)
				{
					Request.SetBooleanValue("remove_expiration", RemoveExpiration);
				}
				Reply = this.PerformPost("https://api.dropboxapi.com/2/sharing/modify_shared_link_settings", Request, "application/json", 200, false);
				try
				{
					if (!(Reply is TElJsonObject))
					{
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					}
					newItem = new TElDropboxDataStorageSharedLink(this);
					try
					{
						newItem.LoadFromJSON((Reply as TElJsonObject));
					}
					catch (Exception E)
					{
						Obj = newItem;
						SBUtils.__Global.FreeAndNil(ref Obj);
						newItem = (TElDropboxDataStorageSharedLink)Obj;
						if (!(this.LiberalMode))
						{
							throw;
						}
						else
						{
							if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
							{
								SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingModifySharedLinkSettings", E);
							}
						}
					}
				}
				finally
				{
					Obj = Reply;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Reply = (TElJsonEntity)Obj;
				}
			}
			finally
			{
				Obj = Request;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Request = (TElJsonObject)Obj;
			}
			#endregion
			#region Log Body
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) && (newItem != null))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingModifySharedLinkSettings", "Result ID: " + newItem.ID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingModifySharedLinkSettings", "Result PathLower: " + newItem.PathLower);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingModifySharedLinkSettings", "Result Expires: " + SBDateUtils.__Global.DateTimeToString(newItem.Expires));
			}
			#endregion
			return newItem;
		}

		/// <summary>
		/// Revokes the shared link identified by Link. The reply is not inspected for content and
		/// is released as soon as PerformPost returns. Failures surface only as exceptions from
		/// PerformPost.
		/// </summary>
		protected internal void SharingRevokeSharedLink(String Link)
		{
			#region PreconditionsValidation
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingRevokeSharedLink", "Link: " + Link);
			}
			#endregion
			
			#region AbstractPostgen
			TElJsonObject Request = new TElJsonObject();
			TElJsonEntity Reply;
			object Obj;
			try
			{
				Request.SetStringValue("url", Link);
				// The final argument here is true, where the create, metadata and modify calls
				// pass false.
				Reply = this.PerformPost("https://api.dropboxapi.com/2/sharing/revoke_shared_link", Request, "application/json", 200, true);
				Obj = Reply;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Reply = (TElJsonEntity)Obj;
			}
			finally
			{
				Obj = Request;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Request = (TElJsonObject)Obj;
			}
			#endregion
		}

		/// <summary>
		/// Fetches one page of shared links into List and reports paging state through NewCursor
		/// and HasMore. To page through all links, the caller passes the returned cursor back in as
		/// Cursor while HasMore is true. Items are appended to List, so entries already in List are
		/// kept. NewCursor and HasMore are written only after the whole page has been processed. On
		/// any exception they keep the values the caller passed in.
		/// </summary>
		protected internal void SharingListSharedLinks(String Identifier, TSBDropboxDataStorageIdentifierType IdentifierType, Boolean DirectOnly, String Cursor, TElDataStorageObjectList List, ref String NewCursor, ref Boolean HasMore)
		{
			#region PreconditionsValidation
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListSharedLinks", "Identifier: " + Identifier);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListSharedLinks", "IdentifierType: " + SBStrUtils.__Global.IntToStr((int)(IdentifierType)));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListSharedLinks", "DirectOnly: " + SBUtils.__Global.SBBoolToStr(DirectOnly));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListSharedLinks", "Cursor: " + Cursor);
			}
			#endregion
			
			#region AbstractPostgen
			TElJsonObject Request = new TElJsonObject();
			TElJsonEntity Reply;
			TElDropboxDataStorageSharedLink newItem = null;
			object Obj;
			try
			{
				String PathValue;
				// With an empty Identifier, neither path nor direct_only is sent, so DirectOnly
				// has effect only together with an identifier.
				if ((Identifier != null) && (Identifier.Length > 0))
				{
					if (IdentifierType == TSBDropboxDataStorageIdentifierType.itPath)
					{
						// A path identifier must start with '/'. For example, "docs/a.txt" fails
						// with 129078, while "/docs/a.txt" passes unchanged.
						if ((Identifier != null) && (Identifier.Length > 0) && (Identifier[0] != '/'))
						{
							throw new EElDropboxDataStorageError(129078, "Invalid object identifier");
						}
						PathValue = Identifier;
					}
					else if (IdentifierType == TSBDropboxDataStorageIdentifierType.itId)
					{
						PathValue = Identifier;
					}
					else if (IdentifierType == TSBDropboxDataStorageIdentifierType.itRevision)
					{
						// Revision identifiers are normalised to carry the "rev:" prefix exactly
						// once. "a1b2" becomes "rev:a1b2", and "rev:a1b2" is sent as is.
						if (SBStrUtils.__Global.StringStartsWith(Identifier, "rev:"))
						{
							PathValue = Identifier;
						}
						else
						{
							PathValue = "rev:" + Identifier;
						}
					}
					else
					{
						// Any identifier type other than path, id and revision fails with 129047
						// before the request is sent.
						throw new EElDropboxDataStorageError(129047, "Unsupported operation");
					}
					Request.SetStringValue("path", PathValue);
					if (DirectOnly)
					{
						Request.SetBooleanValue("direct_only", DirectOnly);
					}
				}
				if ((Cursor != null) && (Cursor.Length > 0))
				{
					Request.SetStringValue("cursor", Cursor);
				}
				Reply = this.PerformPost("https://api.dropboxapi.com/2/sharing/list_shared_links", Request, "application/json", 200, true);
				try
				{
					if (!(Reply is TElJsonObject))
					{
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					}
					TElJsonArray Links = (Reply as TElJsonObject).GetArrayIfExists("links");
					// A missing cursor becomes an empty string. A missing links array is
					// tolerated, so the page simply adds no items.
					String ReplyCursor = (Reply as TElJsonObject).GetStringValue("cursor", "");
					Boolean ReplyHasMore = (Reply as TElJsonObject).GetBooleanValue("has_more");
					if (Links != null)
					{
						// This loop visits indexes 0 through Length-1. With three links, LastIndex
						// is 2 and the body runs for 0, 1 and 2. With an empty array, LastIndex is
						// -1 and the guard skips the body.
						int LastIndex = Links.Length - 1; int Index = 0; if (Index <= LastIndex) do
						{
							// Entries that are not JSON objects are skipped silently and do not
							// count as errors, even when LiberalMode is off.
							if (Links[Index] is TElJsonObject)
							{
								newItem = new TElDropboxDataStorageSharedLink(this);
								try
								{
									newItem.LoadFromJSON((Links[Index] as TElJsonObject));
									// An item is appended only after it loads successfully, so
									// List never receives a half-loaded link from a failed entry.
									newItem.AddToList(List);
								}
								catch (Exception E)
								{
									// The failure is logged before the mode is checked. In
									// LiberalMode the bad entry is dropped and the loop continues
									// with the next one.
									if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
									{
										SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListSharedLinks", E);
									}
									Obj = newItem;
									SBUtils.__Global.FreeAndNil(ref Obj);
									newItem = (TElDropboxDataStorageSharedLink)Obj;
									if (!(this.LiberalMode))
									{
										// In strict mode, the original exception is replaced by a
										// generic 129060 error. Links appended earlier in this
										// page stay in List, and NewCursor and HasMore are left
										// untouched.
										throw (new EElDropboxDataStorageError(129060, "Invalid JSON response"));
									}
								}
							}
						}
						while (Index++ != LastIndex);
					}
					NewCursor = ReplyCursor;
					HasMore = ReplyHasMore;
				}
				finally
				{
					Obj = Reply;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Reply = (TElJsonEntity)Obj;
				}
			}
			finally
			{
				Obj = Request;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Request = (TElJsonObject)Obj;
			}
			#endregion
			#region Log Body
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
			{
				// The dump walks the whole List, including items that were already present before
				// this call, not just this page.
				if (List != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListSharedLinks", "List:");
					int LastItem = List.Count - 1; int Item = 0; if (Item <= LastItem) do
					{
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListSharedLinks", "Name: " + List[Item].Name);
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListSharedLinks", "PathDisplay: " + ((List[Item] as TElDropboxDataStorageFileSystemObject)).PathDisplay);
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListSharedLinks", "SearchMatchType: " + SBStrUtils.__Global.IntToStr((int)(((List[Item] as TElDropboxDataStorageFileSystemObject)).SearchMatchType)));
					}
					while (Item++ != LastItem);
				}
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListSharedLinks", "NewCursor: " + NewCursor);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListSharedLinks", "HasMore: " + SBUtils.__Global.SBBoolToStr(HasMore));
			}
			#endregion
		}

		/// <summary>
		/// Downloads the file behind a shared link into Stream and returns the link metadata taken
		/// from the JSON reply. The OrigObject handling is the same as in
		/// SharingGetSharedLinkMetadata. Unlike that method, it honours LiberalMode. There, a parse
		/// failure is logged, and the method returns either the caller's OrigObject or whatever
		/// FreeAndNil left.
		/// </summary>
		protected internal TElDropboxDataStorageSharedLink SharingGetSharedLinkFile(String Link, String SubPath, String Password, System.IO.Stream Stream, TElDropboxDataStorageSharedLink OrigObject)
		{
			#region PreconditionsValidation
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetSharedLinkFile", "Link: " + Link);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetSharedLinkFile", "SubPath: " + SubPath);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetSharedLinkFile", "Password: " + new String('*', (Password == null) ? 0 : Password.Length));
				// The Stream is dumped at trace level before the request runs, so the dump shows
				// its contents as they were passed in, not the downloaded data.
				if (Stream != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetSharedLinkFile", "Stream:");
					SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetSharedLinkFile", Stream);
				}
			}
			#endregion
			
			#region AbstractPostgen
			TElJsonObject Request = new TElJsonObject();
			TElJsonEntity Reply;
			TElDropboxDataStorageSharedLink newItem = null;
			object Obj;
			try
			{
				Request.SetStringValue("url", Link);
				if ((SubPath != null) && (SubPath.Length > 0))
				{
					Request.SetStringValue("path", SubPath);
				}
				if ((Password != null) && (Password.Length > 0))
				{
					Request.SetStringValue("link_password", Password);
				}
				// This call goes to the content host instead of the API host through
				// PerformContentPost. It lists 200 as the accepted status and hands over Stream
				// along with the JSON request.
				Reply = this.PerformContentPost("https://content.dropboxapi.com/2/sharing/get_shared_link_file", Request, null, new int[]{200}, null, Stream);
				try
				{
					if (!(Reply is TElJsonObject))
					{
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					}
					if (OrigObject != null)
					{
						newItem = OrigObject;
					}
					else
					{
						newItem = new TElDropboxDataStorageSharedLink(this);
					}
					try
					{
						newItem.LoadFromJSON((Reply as TElJsonObject));
					}
					catch (Exception E)
					{
						// A caller-supplied OrigObject is never freed here. In LiberalMode it is
						// returned even if loading stopped partway.
						if (OrigObject == null)
						{
							Obj = newItem;
							SBUtils.__Global.FreeAndNil(ref Obj);
							newItem = (TElDropboxDataStorageSharedLink)Obj;
						}
						if (!(this.LiberalMode))
						{
							throw;
						}
						else
						{
							if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
							{
								SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetSharedLinkFile", E);
							}
						}
					}
				}
				finally
				{
					Obj = Reply;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Reply = (TElJsonEntity)Obj;
				}
			}
			finally
			{
				Obj = Request;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Request = (TElJsonObject)Obj;
			}
			#endregion
			#region Log Body
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) && (newItem != null))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetSharedLinkFile", "Result ID: " + newItem.ID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetSharedLinkFile", "Result PathLower: " + newItem.PathLower);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetSharedLinkFile", "Result Expires: " + SBDateUtils.__Global.DateTimeToString(newItem.Expires));
			}
			#endregion
			return newItem;
		}
	}
}
