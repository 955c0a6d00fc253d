/*
 * Holds one remote Drive file or folder entry in memory and forwards operations on it to its
 * owning storage. Load fills the fields from a JSON file resource, either replacing everything or
 * merging only the keys present. The read-only properties expose those fields. Actions such as
 * copy, move, rename, trash, refresh and patch go through GetStorage, which throws once the object
 * has no storage, and pass the object itself along with its ID. The object owns its owner list,
 * user objects, comments, permissions and properties, and frees them in Clear or Destroy. The
 * folder subclass adds creation and listing, and each MetaClass lets the storage build the
 * matching subclass.
 */
using System;
using System.IO;
using System.Collections;

using SBBaseClasses;

using SBBufferUtils;

using SBConstants;

using SBDataStorage;

using SBDumper;

using SBDateUtils;

using SBHTTPClient;

using SBJSON;

using SBStrUtils;

using SBTypes;

using SBUtils;

namespace SBGoogleDriveDataStorage
{

	[PopulateAsyncMethods(true)]
	public class TElGoogleDriveDataStorageObject : TElCustomDataStorageObject
	{
		/// <summary>
		/// True when the last loaded "spaces" array contained an "appDataFolder" entry; left
		/// unchanged when a response has no "spaces" key.
		/// </summary>
		internal protected bool FAppDataContents;

		internal protected TElGoogleDriveComments FComments;

		internal protected DateTime FCreatedDate;

		internal protected string FDescription;

		internal protected bool FEditable;

		internal protected bool FCopyable;

		internal protected bool FExplicitlyTrashed;

		internal protected string FIconLink;

		internal protected string FID;

		internal protected string FKind;

		internal protected TElGoogleDriveUser FLastModifyingUser;

		internal protected DateTime FLastViewedByMeDate;

		internal protected string FMimeType;

		internal protected DateTime FModifiedByMeDate;

		internal protected DateTime FModifiedDate;

		/// <summary>
		/// Owned list of TElGoogleDriveUser items; ClearOwners frees its entries, and Destroy frees
		/// the list itself.
		/// </summary>
		internal protected ArrayList FOwners;

		/// <summary>
		/// Parent IDs as last loaded; it is replaced as a whole whenever a response carries a
		/// "parents" array.
		/// </summary>
		internal protected string[] FParents;

		internal protected TElGoogleDrivePermissions FPermissions;

		internal protected TElGoogleDriveProperties FProperties;

		internal protected bool FCopyRequiresWriterPermission;

		internal protected bool FShared;

		internal protected DateTime FSharedWithMeDate;

		internal protected bool FStarred;

		/// <summary>
		/// The storage that serves every remote action; Destroy sets it to null, after which
		/// GetStorage throws.
		/// </summary>
		internal protected TElGoogleDriveDataStorage FStorage;

		internal protected string FThumbnailLink;

		internal protected bool FTrashed;

		internal protected bool FViewedByMe;

		internal protected string FWebContentLink;

		internal protected string FWebViewLink;

		internal protected bool FWritersCanShare;

		internal protected string FTeamDriveId;

		internal protected bool FHasAugmentedPermissions;

		internal protected bool FCanMoveTeamDriveItem;

		internal protected bool FCanReadTeamDrive;

		internal protected TElGoogleDriveUser FTrashingUser;

		internal protected DateTime FTrashedTime;

		/// <summary>
		/// Frees each owner and empties the list. Each slot is set to null before its user is
		/// freed, so the list never holds a freed object while the loop runs.
		/// </summary>
		internal protected void ClearOwners()
		{
			if (FOwners.Count == 0)
			{
				return;
			}
			int TmpStop = FOwners.Count - 1;
			for (int I = 0; I <= TmpStop; I++)
			{
				TElGoogleDriveUser Owner = FOwners[I] as TElGoogleDriveUser;
				FOwners[I] = null;
				object TmpObject = Owner;
				SBUtils.__Global.FreeAndNil(ref TmpObject);
				Owner = (TElGoogleDriveUser)(TmpObject);
			}
			FOwners.Clear();
		}

		/// <summary>
		/// Virtual so a subclass can supply the ID returned by the ID property; here it is simply
		/// the loaded FID.
		/// </summary>
		internal protected virtual string GetID()
		{
			return FID;
		}

		/// <summary>
		/// Gate for every remote call. A detached object (never given a storage, or already
		/// destroyed) raises error 129043 instead of a null-reference failure.
		/// </summary>
		internal protected TElGoogleDriveDataStorage GetStorage()
		{
			if (FStorage == null)
			{
				throw new EElGoogleDriveDataStorageError(129043, "Google Drive data storage not found");
			}
			return FStorage;
		}

		/// <summary>
		/// With Update false, the object is first cleared and the response must be a "drive#file"
		/// resource with an ID. With Update true, each string or boolean key missing from Data
		/// keeps its current value, because the current field is passed as the default.
		/// </summary>
		internal protected virtual void Load(TElJsonObject Data, bool Update)
		{
			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlSilent)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorageObject", "Load", "Data: " + Data.Text);
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorageObject", "Load", "Update: " + SBUtils.__Global.SBBoolToStr(Update));
				}
			}
			// A full load requires the kind check to pass before any other field is read, so a
			// wrong resource type throws with the object already cleared.
			if (!Update)
			{
				Clear();
				FKind = Data.GetStringValue("kind");
				if (!SBStrUtils.__Global.StringEquals(FKind, "drive#file"))
				{
					throw new EElGoogleDriveDataStorageError(129069, "Invalid server response received");
				}
				FID = Data.GetStringValue("id");
			}
			else
			{
				FKind = Data.GetStringValue("kind", FKind);
				FID = Data.GetStringValue("id", FID);
			}
			FWebViewLink = Data.GetStringValue("webViewLink", FWebViewLink);
			// The flag is recomputed only when "spaces" is present: it is reset to false and set
			// to true by the first matching entry, so ["drive","appDataFolder"] gives true and
			// ["drive"] gives false.
			TElJsonArray Arr = Data.GetArrayIfExists("spaces");
			if (Arr != null)
			{
				FAppDataContents = false;
				int TmpStop = Arr.Length - 1;
				for (int I = 0; I <= TmpStop; I++)
				{
					if (SBStrUtils.__Global.StringEquals(Arr.GetStringValue(I, SBStrUtils.__Global.EmptyString), "appDataFolder", true))
					{
						FAppDataContents = true;
						break;
					}
				}
			}
			FDescription = Data.GetStringValue("description", FDescription);
			FExplicitlyTrashed = Data.GetBooleanValue("explicitlyTrashed", FExplicitlyTrashed);
			FIconLink = Data.GetStringValue("iconLink", FIconLink);
			FMimeType = Data.GetStringValue("mimeType", FMimeType);
			FName = Data.GetStringValue("name", FName);
			FShared = Data.GetBooleanValue("shared", FShared);
			FThumbnailLink = Data.GetStringValue("thumbnailLink", FThumbnailLink);
			FWebContentLink = Data.GetStringValue("webContentLink", FWebContentLink);
			FWritersCanShare = Data.GetBooleanValue("writersCanShare", FWritersCanShare);
			// Unlike the string and boolean fields, the date fields are not given the current
			// value as a fallback, so they are recomputed from every response, even in update
			// mode.
			FCreatedDate = __Global.ParseDriveDateTime(Data.GetStringValue("createdTime", SBStrUtils.__Global.EmptyString));
			FLastViewedByMeDate = __Global.ParseDriveDateTime(Data.GetStringValue("viewedByMeTime", SBStrUtils.__Global.EmptyString));
			FModifiedByMeDate = __Global.ParseDriveDateTime(Data.GetStringValue("modifiedByMeTime", SBStrUtils.__Global.EmptyString));
			FModifiedDate = __Global.ParseDriveDateTime(Data.GetStringValue("modifiedTime", SBStrUtils.__Global.EmptyString));
			FSharedWithMeDate = __Global.ParseDriveDateTime(Data.GetStringValue("sharedWithMeTime", SBStrUtils.__Global.EmptyString));
			FTrashedTime = __Global.ParseDriveDateTime(Data.GetStringValue("trashedTime", SBStrUtils.__Global.EmptyString));
			FTeamDriveId = Data.GetStringValue("teamDriveId", FTeamDriveId);
			FHasAugmentedPermissions = Data.GetBooleanValue("hasAugmentedPermissions", FHasAugmentedPermissions);
			// The four capability flags change only when a "capabilities" object is present, and
			// each one keeps its value if its own key is absent.
			TElJsonObject Obj = Data.GetObjectIfExists("capabilities");
			if (Obj != null)
			{
				FEditable = Obj.GetBooleanValue("canEdit", FEditable);
				FCopyable = Obj.GetBooleanValue("canCopy", FCopyable);
				FCanMoveTeamDriveItem = Obj.GetBooleanValue("canMoveTeamDriveItem", FCanMoveTeamDriveItem);
				FCanReadTeamDrive = Obj.GetBooleanValue("canReadTeamDrive", FCanReadTeamDrive);
			}
			FCopyRequiresWriterPermission = Data.GetBooleanValue("copyRequiresWriterPermission", FCopyRequiresWriterPermission);
			FStarred = Data.GetBooleanValue("starred", FStarred);
			FTrashed = Data.GetBooleanValue("trashed", FTrashed);
			FViewedByMe = Data.GetBooleanValue("viewedByMe", FViewedByMe);
			// An "owners" array replaces the whole owner list through LoadOwners; with no array
			// the existing owners stay.
			Arr = Data.GetArrayIfExists("owners");
			if (Arr != null)
			{
				LoadOwners(Arr);
			}
			// The parents array is resized to the response length before filling, so ["a","b"]
			// leaves exactly two entries and an empty array leaves none.
			Arr = Data.GetArrayIfExists("parents");
			if (Arr != null)
			{
				SBUtils.__Global.SetLength(ref FParents, Arr.Length);
				int TmpStop1 = Arr.Length - 1;
				for (int I1 = 0; I1 <= TmpStop1; I1++)
				{
					FParents[I1] = Arr.GetStringValue(I1);
				}
			}
			Obj = Data.GetObjectIfExists("lastModifyingUser");
			object TmpObject;
			// The existing user object is reused and loaded in the same mode as this object. If
			// loading fails and the handler does not rethrow, a full load frees the half-loaded
			// user so the field becomes null, while an update keeps the earlier object.
			if (Obj != null)
			{
				if (FLastModifyingUser == null)
				{
					FLastModifyingUser = new TElGoogleDriveUser();
				}
				try
				{
					FLastModifyingUser.Load(Obj, Update);
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					{
						throw;
					}
					if (!Update)
					{
						TmpObject = FLastModifyingUser;
						SBUtils.__Global.FreeAndNil(ref TmpObject);
						FLastModifyingUser = (TElGoogleDriveUser)(TmpObject);
					}
				}
			}
			// Same reuse-and-recover pattern as the last modifying user, applied to the trashing
			// user.
			Obj = Data.GetObjectIfExists("trashingUser");
			if (Obj != null)
			{
				if (FTrashingUser == null)
				{
					FTrashingUser = new TElGoogleDriveUser();
				}
				try
				{
					FTrashingUser.Load(Obj, Update);
				}
				catch (Exception E1)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E1, InternalObjectID))
					{
						throw;
					}
					if (!Update)
					{
						TmpObject = FTrashingUser;
						SBUtils.__Global.FreeAndNil(ref TmpObject);
						FTrashingUser = (TElGoogleDriveUser)(TmpObject);
					}
				}
			}
			// Both maps go into the same FProperties collection: "appProperties" is tagged private
			// and "properties" public, so one collection holds both visibilities.
			Obj = Data.GetObjectIfExists("appProperties");
			if (Obj != null)
			{
				FProperties.Load(Obj, TSBGoogleDrivePropertyVisibility.gdpvPrivate, false);
			}
			Obj = Data.GetObjectIfExists("properties");
			if (Obj != null)
			{
				FProperties.Load(Obj, TSBGoogleDrivePropertyVisibility.gdpvPublic, false);
			}
		}

		/// <summary>
		/// Rebuilds the owner list from a JSON array. Entries that are not objects are skipped. A
		/// user that fails to load, without the handler rethrowing, is freed and left out. For
		/// example, three entries of which one is a string yield an OwnerCount of 2.
		/// </summary>
		internal protected void LoadOwners(TElJsonArray Arr)
		{
			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlSilent)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorageObject", "LoadOwners", "Arr: " + Arr.Write());
				}
			}
			ClearOwners();
			int TmpStop = Arr.Length - 1;
			for (int I = 0; I <= TmpStop; I++)
			{
				TElJsonObject Obj = Arr.GetObjectIfExists(I);
				if (Obj == null)
				{
					continue;
				}
				TElGoogleDriveUser LUser = new TElGoogleDriveUser();
				try
				{
					LUser.Load(Obj, false);
					FOwners.Add(LUser);
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					{
						throw;
					}
					object TmpObject = LUser;
					SBUtils.__Global.FreeAndNil(ref TmpObject);
					LUser = (TElGoogleDriveUser)(TmpObject);
				}
			}
		}

		/// <summary>
		/// Sends a patch only when the value differs from the loaded description. The JSON body
		/// holds just the "description" key. FDescription is not assigned here, so the local value
		/// changes only through what FilePatch does with this object.
		/// </summary>
		internal protected void SetDescription(string Value)
		{
			if (!SBStrUtils.__Global.StringEquals(FDescription, Value))
			{
				TElJsonObject Data = new TElJsonObject();
				// The request body is freed in the finally block, so it is released even when
				// FilePatch throws.
				try
				{
					Data.SetStringValue("description", Value);
					GetStorage().FilePatch(FID, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, false, Data, SBStrUtils.__Global.EmptyString, this);
				}
				finally
				{
					object TmpObject = Data;
					SBUtils.__Global.FreeAndNil(ref TmpObject);
					Data = (TElJsonObject)(TmpObject);
				}
			}
		}

		/// <summary>
		/// Same patch pattern as SetDescription: an equal date sends nothing, and a different one
		/// is sent as RFC 3339 text under "modifiedTime".
		/// </summary>
		internal protected void SetModifiedDate(DateTime Value)
		{
			if (SBDateUtils.__Global.DateTimeCompare(FModifiedDate, Value) != 0)
			{
				TElJsonObject Data = new TElJsonObject();
				try
				{
					Data.SetStringValue("modifiedTime", SBDateUtils.__Global.DateTimeToRFC3339(Value, true));
					GetStorage().FilePatch(FID, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, false, Data, SBStrUtils.__Global.EmptyString, this);
				}
				finally
				{
					object TmpObject = Data;
					SBUtils.__Global.FreeAndNil(ref TmpObject);
					Data = (TElJsonObject)(TmpObject);
				}
			}
		}

		/// <summary>
		/// Returns an empty string rather than null when no last modifying user was loaded.
		/// </summary>
		internal protected string GetLastModifyingUserName()
		{
			if (FLastModifyingUser != null)
			{
				return FLastModifyingUser.DisplayName;
			}
			return SBStrUtils.__Global.EmptyString;
		}

		/// <summary>
		/// Index goes straight to the ArrayList, so a value outside 0..OwnerCount-1 throws from the
		/// list.
		/// </summary>
		internal protected TElGoogleDriveUser GetOwner(int Index)
		{
			return FOwners[Index] as TElGoogleDriveUser;
		}

		internal protected int GetOwnerCount()
		{
			return FOwners.Count;
		}

		/// <summary>
		/// Gives a value only when there is exactly one parent. With zero or two or more parents it
		/// returns an empty string, so callers needing every parent should read Parents.
		/// </summary>
		internal protected string GetParent()
		{
			if (((FParents != null) ? FParents.Length : 0) == 1)
			{
				return FParents[0];
			}
			return SBStrUtils.__Global.EmptyString;
		}

		/// <summary>
		/// Sets every field to its empty default and creates the owned comments, permissions and
		/// properties collections with this object as their owner. The two user references stay
		/// null until Load finds them.
		/// </summary>
		public TElGoogleDriveDataStorageObject(TElGoogleDriveDataStorage AStorage) : base()
		{
			FStorage = AStorage;
			FWebViewLink = SBStrUtils.__Global.EmptyString;
			FAppDataContents = false;
			FComments = new TElGoogleDriveComments(this);
			FCreatedDate = SBDateUtils.__Global.EmptyDateTime();
			FDescription = SBStrUtils.__Global.EmptyString;
			FExplicitlyTrashed = false;
			FIconLink = SBStrUtils.__Global.EmptyString;
			FID = SBStrUtils.__Global.EmptyString;
			FKind = SBStrUtils.__Global.EmptyString;
			FLastModifyingUser = null;
			FLastViewedByMeDate = SBDateUtils.__Global.EmptyDateTime();
			FMimeType = SBStrUtils.__Global.EmptyString;
			FModifiedByMeDate = SBDateUtils.__Global.EmptyDateTime();
			FModifiedDate = SBDateUtils.__Global.EmptyDateTime();
			FOwners = new ArrayList();
			SBUtils.__Global.SetLength(ref FParents, 0);
			FPermissions = new TElGoogleDrivePermissions(this);
			FProperties = new TElGoogleDriveProperties(this);
			FCopyRequiresWriterPermission = false;
			FShared = false;
			FSharedWithMeDate = SBDateUtils.__Global.EmptyDateTime();
			FStarred = false;
			FThumbnailLink = SBStrUtils.__Global.EmptyString;
			FTrashed = false;
			FViewedByMe = false;
			FWebContentLink = SBStrUtils.__Global.EmptyString;
			FWritersCanShare = false;
			FTeamDriveId = SBStrUtils.__Global.EmptyString;
			FHasAugmentedPermissions = false;
			FCanMoveTeamDriveItem = false;
			FCanReadTeamDrive = false;
			FTrashingUser = null;
			FTrashedTime = SBDateUtils.__Global.EmptyDateTime();
		}

		/// <summary>
		/// Releases strings and frees owned objects. ClearOwners runs before the list is freed so
		/// the users inside are freed too, and FStorage is cleared before the base destroy runs.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FWebViewLink);
			SBUtils.__Global.ReleaseString(ref FDescription);
			SBUtils.__Global.ReleaseString(ref FIconLink);
			SBUtils.__Global.ReleaseString(ref FID);
			SBUtils.__Global.ReleaseString(ref FKind);
			SBUtils.__Global.ReleaseString(ref FMimeType);
			SBUtils.__Global.ReleaseString(ref FThumbnailLink);
			SBUtils.__Global.ReleaseString(ref FWebContentLink);
			SBUtils.__Global.ReleaseString(ref FTeamDriveId);
			SBUtils.__Global.ReleaseArray(ref FParents);
			object TmpObject = FLastModifyingUser;
			SBUtils.__Global.FreeAndNil(ref TmpObject);
			FLastModifyingUser = (TElGoogleDriveUser)(TmpObject);
			TmpObject = FPermissions;
			SBUtils.__Global.FreeAndNil(ref TmpObject);
			FPermissions = (TElGoogleDrivePermissions)(TmpObject);
			TmpObject = FProperties;
			SBUtils.__Global.FreeAndNil(ref TmpObject);
			FProperties = (TElGoogleDriveProperties)(TmpObject);
			TmpObject = FComments;
			SBUtils.__Global.FreeAndNil(ref TmpObject);
			FComments = (TElGoogleDriveComments)(TmpObject);
			TmpObject = FTrashingUser;
			SBUtils.__Global.FreeAndNil(ref TmpObject);
			FTrashingUser = (TElGoogleDriveUser)(TmpObject);
			ClearOwners();
			TmpObject = FOwners;
			SBUtils.__Global.FreeAndNil(ref TmpObject);
			FOwners = (ArrayList)(TmpObject);
			FStorage = null;
			base.Destroy();
		}

		/// <summary>
		/// Copies loaded state from another object of this type; for any other source only the base
		/// Assign takes effect.
		/// </summary>
		public override void Assign(TElCustomDataStorageObject Source)
		{
			base.Assign(Source);
			if (Source != null && Source is TElGoogleDriveDataStorageObject)
			{
				TElGoogleDriveDataStorageObject StorageObject = Source as TElGoogleDriveDataStorageObject;
				FWebViewLink = StorageObject.FWebViewLink;
				FAppDataContents = StorageObject.FAppDataContents;
				// Dates go through DateTimeClone, parents through CloneArray, and the permission
				// and property collections copy through their own Assign instead of sharing the
				// source's instances.
				FCreatedDate = SBDateUtils.__Global.DateTimeClone(StorageObject.FCreatedDate);
				FDescription = StorageObject.FDescription;
				FExplicitlyTrashed = StorageObject.FExplicitlyTrashed;
				FIconLink = StorageObject.FIconLink;
				FID = StorageObject.FID;
				FKind = StorageObject.FKind;
				FLastViewedByMeDate = SBDateUtils.__Global.DateTimeClone(StorageObject.FLastViewedByMeDate);
				FMimeType = StorageObject.FMimeType;
				FModifiedByMeDate = SBDateUtils.__Global.DateTimeClone(StorageObject.FModifiedByMeDate);
				FModifiedDate = SBDateUtils.__Global.DateTimeClone(StorageObject.FModifiedDate);
				FParents = SBBufferUtils.__Global.CloneArray(StorageObject.FParents);
				FPermissions.Assign(StorageObject.FPermissions);
				FProperties.Assign(StorageObject.FProperties);
				FCopyRequiresWriterPermission = StorageObject.FCopyRequiresWriterPermission;
				FShared = StorageObject.FShared;
				FSharedWithMeDate = SBDateUtils.__Global.DateTimeClone(StorageObject.FSharedWithMeDate);
				FStarred = StorageObject.FStarred;
				FThumbnailLink = StorageObject.FThumbnailLink;
				FTrashed = StorageObject.FTrashed;
				FViewedByMe = StorageObject.FViewedByMe;
				FWebContentLink = StorageObject.FWebContentLink;
				FWritersCanShare = StorageObject.FWritersCanShare;
				FTeamDriveId = StorageObject.FTeamDriveId;
				FHasAugmentedPermissions = StorageObject.FHasAugmentedPermissions;
				FCanMoveTeamDriveItem = StorageObject.FCanMoveTeamDriveItem;
				FCanReadTeamDrive = StorageObject.FCanReadTeamDrive;
				FTrashedTime = StorageObject.FTrashedTime;
				object TmpObject;
				// Each user reference follows the source: a null source user frees this object's
				// user, and otherwise this object receives its own Clone of it.
				if (StorageObject.FLastModifyingUser == null)
				{
					TmpObject = FLastModifyingUser;
					SBUtils.__Global.FreeAndNil(ref TmpObject);
					FLastModifyingUser = (TElGoogleDriveUser)(TmpObject);
				}
				else
				{
					FLastModifyingUser = StorageObject.FLastModifyingUser.Clone();
				}
				if (StorageObject.FTrashingUser == null)
				{
					TmpObject = FTrashingUser;
					SBUtils.__Global.FreeAndNil(ref TmpObject);
					FTrashingUser = (TElGoogleDriveUser)(TmpObject);
				}
				else
				{
					FTrashingUser = StorageObject.FTrashingUser.Clone();
				}
			}
		}

		/// <summary>
		/// Returns loaded state to empty defaults. The comment, permission and property collections
		/// are cleared but not freed, so references callers hold to them stay valid. Load calls
		/// this before a full reload.
		/// </summary>
		public virtual void Clear()
		{
			FWebViewLink = SBStrUtils.__Global.EmptyString;
			FAppDataContents = false;
			FCreatedDate = SBDateUtils.__Global.EmptyDateTime();
			FDescription = SBStrUtils.__Global.EmptyString;
			FExplicitlyTrashed = false;
			FIconLink = SBStrUtils.__Global.EmptyString;
			FID = SBStrUtils.__Global.EmptyString;
			FKind = SBStrUtils.__Global.EmptyString;
			FMimeType = SBStrUtils.__Global.EmptyString;
			FModifiedByMeDate = SBDateUtils.__Global.EmptyDateTime();
			FModifiedDate = SBDateUtils.__Global.EmptyDateTime();
			FName = SBStrUtils.__Global.EmptyString;
			SBUtils.__Global.SetLength(ref FParents, 0);
			FCopyRequiresWriterPermission = false;
			FShared = false;
			FSharedWithMeDate = SBDateUtils.__Global.EmptyDateTime();
			FStarred = false;
			FThumbnailLink = SBStrUtils.__Global.EmptyString;
			FTrashed = false;
			FViewedByMe = false;
			FWebContentLink = SBStrUtils.__Global.EmptyString;
			FWritersCanShare = false;
			FTeamDriveId = SBStrUtils.__Global.EmptyString;
			FHasAugmentedPermissions = false;
			FCanMoveTeamDriveItem = false;
			FCanReadTeamDrive = false;
			FTrashedTime = SBDateUtils.__Global.EmptyDateTime();
			object TmpObject = FLastModifyingUser;
			SBUtils.__Global.FreeAndNil(ref TmpObject);
			FLastModifyingUser = (TElGoogleDriveUser)(TmpObject);
			TmpObject = FTrashingUser;
			SBUtils.__Global.FreeAndNil(ref TmpObject);
			FTrashingUser = (TElGoogleDriveUser)(TmpObject);
			FPermissions.Clear();
			FProperties.Clear();
			FComments.Clear();
			ClearOwners();
		}

		public TElGoogleDriveDataStorageObject Copy(TElGoogleDriveFolder Destination)
		{
			return GetStorage().CopyObject(this, Destination);
		}

		public TElGoogleDriveDataStorageObject Copy(TElGoogleDriveTeamDrive Destination)
		{
			return GetStorage().CopyObject(this, Destination);
		}

		/// <summary>
		/// The storage receives a reference to a local variable, so any change it makes to that
		/// reference does not reach the caller's own variable.
		/// </summary>
		public void Delete()
		{
			TElCustomDataStorageObject TmpStorageObject = this;
			GetStorage().DeleteObject(ref TmpStorageObject);
		}

		public bool GetThumbnail(Stream Stream)
		{
			return GetStorage().GetObjectThumbnail(this, Stream);
		}

		public void Move(TElGoogleDriveFolder Destination)
		{
			GetStorage().MoveObject(this, Destination);
		}

		public void Move(TElGoogleDriveFolder[] Destinations)
		{
			GetStorage().MoveObject(this, Destinations);
		}

		public void Move(TElGoogleDriveTeamDrive Destination)
		{
			GetStorage().MoveObject(this, Destination);
		}

		public void Move(TElGoogleDriveTeamDrive[] Destinations)
		{
			GetStorage().MoveObject(this, Destinations);
		}

		/// <summary>
		/// Asks the storage to fetch this object's resource by ID and passes the object along to
		/// receive the result.
		/// </summary>
		public void Refresh()
		{
			GetStorage().FileGet(FID, SBStrUtils.__Global.EmptyString, this);
		}

		/// <summary>
		/// Uses the same local-reference hand-off as Delete.
		/// </summary>
		public void Release()
		{
			TElCustomDataStorageObject TmpStorageObject = this;
			GetStorage().ReleaseObject(ref TmpStorageObject);
		}

		public void Rename(string NewName)
		{
			GetStorage().RenameObject(this, NewName);
		}

		public void Touch()
		{
			GetStorage().FileTouch(FID, SBStrUtils.__Global.EmptyString, this);
		}

		public void Trash()
		{
			GetStorage().FileTrash(FID, SBStrUtils.__Global.EmptyString, this);
		}

		public void Untrash()
		{
			GetStorage().FileUntrash(FID, SBStrUtils.__Global.EmptyString, this);
		}

		public bool AppDataContents
		{
			get
			{
				return FAppDataContents;
			}
		}

		public TElGoogleDriveComments Comments
		{
			get
			{
				return FComments;
			}
		}

		public DateTime CreatedDate
		{
			get
			{
				return FCreatedDate;
			}
		}

		public string Description
		{
			get
			{
				return FDescription;
			}
			set
			{
				SetDescription(value);
			}
		}

		public bool Editable
		{
			get
			{
				return FEditable;
			}
		}

		public bool Copyable
		{
			get
			{
				return FCopyable;
			}
		}

		public bool ExplicitlyTrashed
		{
			get
			{
				return FExplicitlyTrashed;
			}
		}

		public string IconLink
		{
			get
			{
				return FIconLink;
			}
		}

		public string ID
		{
			get
			{
				return GetID();
			}
		}

		public string Kind
		{
			get
			{
				return FKind;
			}
		}

		public TElGoogleDriveUser LastModifyingUser
		{
			get
			{
				return FLastModifyingUser;
			}
		}

		public string LastModifyingUserName
		{
			get
			{
				return GetLastModifyingUserName();
			}
		}

		public DateTime LastViewedByMeDate
		{
			get
			{
				return FLastViewedByMeDate;
			}
		}

		public string MimeType
		{
			get
			{
				return FMimeType;
			}
		}

		public DateTime ModifiedByMeDate
		{
			get
			{
				return FModifiedByMeDate;
			}
		}

		public DateTime ModifiedDate
		{
			get
			{
				return FModifiedDate;
			}
			set
			{
				SetModifiedDate(value);
			}
		}

		public int OwnerCount
		{
			get
			{
				return GetOwnerCount();
			}
		}

		/// <summary>
		/// Exposed under the name "Owners" for languages that use named indexers; it reads through
		/// GetOwner.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Owners")]
		public TElGoogleDriveUser this[int Index]
		{
			get
			{
				return GetOwner(Index);
			}
		}

		public string Parent
		{
			get
			{
				return GetParent();
			}
		}

		public string[] Parents
		{
			get
			{
				return FParents;
			}
		}

		public TElGoogleDrivePermissions Permissions
		{
			get
			{
				return FPermissions;
			}
		}

		public TElGoogleDriveProperties Properties
		{
			get
			{
				return FProperties;
			}
		}

		/// <summary>
		/// This setter and the Starred setter change only the in-memory value; unlike Description
		/// and ModifiedDate, they send no request.
		/// </summary>
		public bool CopyRequiresWriterPermission
		{
			get
			{
				return FCopyRequiresWriterPermission;
			}
			set
			{
				FCopyRequiresWriterPermission = value;
			}
		}

		public bool Shared
		{
			get
			{
				return FShared;
			}
		}

		public DateTime SharedWithMeDate
		{
			get
			{
				return FSharedWithMeDate;
			}
		}

		public bool Starred
		{
			get
			{
				return FStarred;
			}
			set
			{
				FStarred = value;
			}
		}

		public string ThumbnailLink
		{
			get
			{
				return FThumbnailLink;
			}
		}

		public bool Trashed
		{
			get
			{
				return FTrashed;
			}
		}

		public bool ViewedByMe
		{
			get
			{
				return FViewedByMe;
			}
		}

		public string WebContentLink
		{
			get
			{
				return FWebContentLink;
			}
		}

		public string WebViewLink
		{
			get
			{
				return FWebViewLink;
			}
		}

		public bool WritersCanShare
		{
			get
			{
				return FWritersCanShare;
			}
		}

		public string TeamDriveId
		{
			get
			{
				return FTeamDriveId;
			}
		}

		public bool HasAugmentedPermissions
		{
			get
			{
				return FHasAugmentedPermissions;
			}
		}

		public bool CanMoveTeamDriveItem
		{
			get
			{
				return FCanMoveTeamDriveItem;
			}
		}

		public bool CanReadTeamDrive
		{
			get
			{
				return FCanReadTeamDrive;
			}
		}

		public TElGoogleDriveUser TrashingUser
		{
			get
			{
				return FTrashingUser;
			}
		}

		public DateTime TrashedTime
		{
			get
			{
				return FTrashedTime;
			}
		}

		public class MetaClass
		{
			/// <summary>
			/// One shared instance per class, created by the static constructor and returned
			/// through Instance and GetMetaClass.
			/// </summary>
			internal static readonly TElGoogleDriveDataStorageObject.MetaClass FInstance;

			public MetaClass()
			{
			}

			public static TElGoogleDriveDataStorageObject.MetaClass Instance
			{
				get
				{
					return FInstance;
				}
			}

			public virtual Type ActualType
			{
				get
				{
					return typeof(TElGoogleDriveDataStorageObject);
				}
			}

			static MetaClass()
			{
				FInstance = new TElGoogleDriveDataStorageObject.MetaClass();
			}

			public virtual object @new(TElGoogleDriveDataStorage AStorage)
			{
				return new TElGoogleDriveDataStorageObject(AStorage);
			}
		}

		/// <summary>
		/// Virtual so that code holding a base reference obtains the descriptor of the object's
		/// real class and can create more objects of that class.
		/// </summary>
		public virtual TElGoogleDriveDataStorageObject.MetaClass GetMetaClass()
		{
			return TElGoogleDriveDataStorageObject.MetaClass.FInstance;
		}
	}

	/// <summary>
	/// Folder entry: shares loading and actions with its base and adds child creation and listing
	/// inside this folder.
	/// </summary>
	public class TElGoogleDriveFolder : TElGoogleDriveDataStorageObject
	{
		public TElGoogleDriveFolder(TElGoogleDriveDataStorage Storage) : base(Storage)
		{
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public override void Assign(TElCustomDataStorageObject Source)
		{
			base.Assign(Source);
		}

		public override void Clear()
		{
			base.Clear();
		}

		/// <summary>
		/// Creates the child folder with an empty description.
		/// </summary>
		public TElGoogleDriveFolder CreateFolder(string Name)
		{
			return GetStorage().CreateFolder(this, Name, SBStrUtils.__Global.EmptyString);
		}

		public TElGoogleDriveFolder CreateFolder(string Name, string Description)
		{
			return GetStorage().CreateFolder(this, Name, Description);
		}

		public TElGoogleDriveDataStorageObject CreateObject(string Name, string Description, string MimeType, bool Starred, TElCustomDataStorageSecurityHandler Handler)
		{
			return GetStorage().CreateObject(this, Name, Description, MimeType, Starred, Handler);
		}

		/// <summary>
		/// Builds a new folder bound to the same storage and copies this object's state into it
		/// with Assign.
		/// </summary>
		public override TElCustomDataStorageObject Clone()
		{
			TElCustomDataStorageObject Obj = new TElGoogleDriveFolder(FStorage);
			Obj.Assign(this);
			return Obj;
		}

		/// <summary>
		/// Listing is scoped to a team drive only when this folder has a non-empty team drive ID,
		/// and that ID is passed on; otherwise the flag is false.
		/// </summary>
		public void List(TElDataStorageObjectList Objects)
		{
			GetStorage().List(this, !SBStrUtils.__Global.StringIsEmpty(FTeamDriveId), FTeamDriveId, Objects);
		}

		/// <summary>
		/// Same team drive scoping as the other List overload, limited to entries matching
		/// ObjectName.
		/// </summary>
		public void List(string ObjectName, TElDataStorageObjectList Objects)
		{
			GetStorage().List(this, ObjectName, !SBStrUtils.__Global.StringIsEmpty(FTeamDriveId), FTeamDriveId, Objects);
		}

		public void ListFolders(TElDataStorageObjectList Objects)
		{
			GetStorage().ListFolders(this, !SBStrUtils.__Global.StringIsEmpty(FTeamDriveId), FTeamDriveId, Objects);
		}

		public void ListTrashed(TElDataStorageObjectList Objects)
		{
			GetStorage().ListTrashed(this, !SBStrUtils.__Global.StringIsEmpty(FTeamDriveId), FTeamDriveId, Objects);
		}

		public class MetaClass : TElGoogleDriveDataStorageObject.MetaClass
		{
			internal new static readonly TElGoogleDriveFolder.MetaClass FInstance;

			public MetaClass()
			{
			}

			public new static TElGoogleDriveFolder.MetaClass Instance
			{
				get
				{
					return FInstance;
				}
			}

			public override Type ActualType
			{
				get
				{
					return typeof(TElGoogleDriveFolder);
				}
			}

			static MetaClass()
			{
				FInstance = new TElGoogleDriveFolder.MetaClass();
			}

			public override object @new(TElGoogleDriveDataStorage Storage)
			{
				return new TElGoogleDriveFolder(Storage);
			}
		}

		/// <summary>
		/// Returns the folder descriptor, so factory calls made through a base reference still
		/// create folders.
		/// </summary>
		public override TElGoogleDriveDataStorageObject.MetaClass GetMetaClass()
		{
			return TElGoogleDriveFolder.MetaClass.FInstance;
		}
	}
}
