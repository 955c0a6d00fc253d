/*
 * Models Dropbox metadata records parsed from JSON responses: group and invitee membership
 * entries, an abstract file-system object with a folder subclass, and a shared-file record. Most
 * classes follow one lifecycle: the constructor creates any owned helper object, Reset restores
 * defaults, LoadFromJSON calls Reset and then fills only the fields whose keys are present, and
 * Destroy frees the owned helpers. Folder and shared-file operations hold no logic of their own
 * and forward to the owning TElDropboxDataStorage, passing either the lower-cased path or a
 * sharing ID. Sharing operations on a folder need a non-empty SharedFolderID, and those on a
 * shared file need a non-empty ID; without one they throw EElDropboxDataStorageError before any
 * storage call. Folder.Share is the one call here that can fill SharedFolderID, because the
 * storage receives that field by reference.
 */
namespace SBDropboxDataStorage
{
	using System;
	using SBBaseClasses;
	using SBStrUtils;
	using SBStringList;
	using SBDataStorage;
	using SBJSON;

	/// <summary>
	/// One group's access to a shared item, read from a JSON object. Public members are read-only,
	/// so LoadFromJSON is the only way to fill them from outside the class.
	/// </summary>
	public class TElDropboxGroupMembershipInfo : TSBDisposableBase
	{
		protected internal TSBDropboxObjectAccessLevel FAccessLevel;

		protected internal string FGroupName;

		protected internal string FGroupID;

		protected internal TSBDropboxGroupManagementType FGroupManagementType;

		protected internal TSBDropboxGroupType FGroupType;

		protected internal bool FIsMember;

		protected internal bool FIsOwner;

		protected internal bool FSameTeam;

		protected internal string FGroupExternalID;

		protected internal int FMemberCount;

		/// <summary>
		/// Owned by this instance: created in the constructor and freed in Destroy. Reset clears it
		/// in place and never replaces it, so a reference taken from Permissions stays the same
		/// object until Destroy.
		/// </summary>
		protected internal TElDropboxUserPermissions FPermissions;

		protected internal string FInitials;

		protected internal bool FIsInherited;

		public TElDropboxGroupMembershipInfo()
		{
			FPermissions = new TElDropboxUserPermissions();
			// Reset calls FPermissions.Reset, so the permissions object must be created first.
			Reset();
		}

		public override void Destroy()
		{
			try
			{
				// After this block FPermissions no longer holds a live object, so Reset and
				// LoadFromJSON must not be called after Destroy.
				Reset();
				// FreeAndNil takes a ref object, so the typed field is copied into a local and
				// whatever FreeAndNil leaves there is written back to the field.
				object o = FPermissions;
				SBUtils.__Global.FreeAndNil(ref o);
				FPermissions = (TElDropboxUserPermissions)o;
			}
			finally
			{
				// The finally block makes the base cleanup run even if freeing the permissions
				// throws.
				base.Destroy();
			}
		}

		public void Reset()
		{
			FAccessLevel = TSBDropboxObjectAccessLevel.alUnknown; 
			FGroupName = "";
			FGroupID = "";
			FGroupManagementType = TSBDropboxGroupManagementType.gmtUnknown; 
			FGroupType = TSBDropboxGroupType.gtUnknown; 
			FIsMember = false;
			FIsOwner = false;
			FSameTeam = false;
			FGroupExternalID = "";
			FMemberCount = 0;
			FPermissions.Reset();
			FInitials = "";
			FIsInherited = false;
		}

		public void LoadFromJSON(TElJsonObject Obj)
		{
			// Resetting first means a key missing from Obj yields its default rather than a value
			// from an earlier load. For example, loading an object without "group" after one that
			// had it leaves GroupName as "".
			Reset();
			// Enum values arrive as tagged objects whose ".tag" string holds the name. If
			// "access_type" is present but has no tag, "" is passed to StrToObjectAccessLevel.
			TElJsonObject objIfExists = Obj.GetObjectIfExists("access_type");
			if (objIfExists != null)
			{
				string stringValue = objIfExists.GetStringValue(".tag", "");
				FAccessLevel = __Global.StrToObjectAccessLevel(stringValue);
			}
			TElJsonObject objIfExists2 = Obj.GetObjectIfExists("group");
			if (objIfExists2 != null)
			{
				FGroupName = objIfExists2.GetStringValue("group_name", "");
				FGroupID = objIfExists2.GetStringValue("group_id", "");
				TElJsonObject objIfExists3 = objIfExists2.GetObjectIfExists("group_management_type");
				if (objIfExists3 != null)
				{
					string stringValue2 = objIfExists3.GetStringValue(".tag", "");
					FGroupManagementType = __Global.StrToGroupManagementType(stringValue2);
				}
				objIfExists3 = objIfExists2.GetObjectIfExists("group_type");
				if (objIfExists3 != null)
				{
					string stringValue3 = objIfExists3.GetStringValue(".tag", "");
					FGroupType = __Global.StrToGroupType(stringValue3);
				}
				FIsMember = objIfExists2.GetBooleanValue("is_member", false);
				FIsOwner = objIfExists2.GetBooleanValue("is_owner", false);
				FSameTeam = objIfExists2.GetBooleanValue("same_team", false);
				FGroupExternalID = objIfExists2.GetStringValue("group_external_id", "");
				// member_count is read as a 64-bit value and narrowed to int. In the default
				// unchecked context, a count above int.MaxValue wraps instead of throwing.
				FMemberCount = (int)objIfExists2.GetIntegerValue("member_count", 0L);
			}
			// If "permissions" is missing, FPermissions stays in the state Reset left it in.
			TElJsonArray arrayIfExists = Obj.GetArrayIfExists("permissions");
			if (arrayIfExists != null)
			{
				FPermissions.LoadFromJSON(arrayIfExists);
			}
			// initials and is_inherited are read from the top level of Obj, not from inside
			// "group".
			FInitials = Obj.GetStringValue("initials", "");
			FIsInherited = Obj.GetBooleanValue("is_inherited", false);
		}

		public TSBDropboxObjectAccessLevel AccessLevel => FAccessLevel;

		public string GroupName => FGroupName;

		public string GroupID => FGroupID;

		public TSBDropboxGroupManagementType GroupManagementType => FGroupManagementType;

		public TSBDropboxGroupType GroupType => FGroupType;

		public bool IsMember => FIsMember;

		public bool IsOwner => FIsOwner;

		public bool SameTeam => FSameTeam;

		public string GroupExternalID => FGroupExternalID;

		public int MemberCount => FMemberCount;

		public TElDropboxUserPermissions Permissions => FPermissions;

		public string Initials => FInitials;

		public bool IsInherited => FIsInherited;
	}


	/// <summary>
	/// One invitee's or user's access to a shared item, read from JSON. It has the same
	/// owned-permissions lifecycle as the group record above.
	/// </summary>
	public class TElDropboxInviteeMembershipInfo : TSBDisposableBase
	{
		protected internal TSBDropboxObjectAccessLevel FAccessLevel;

		protected internal string FInviteeEmail;

		protected internal TElDropboxUserPermissions FPermissions;

		protected internal string FInitials;

		protected internal bool FIsInherited;

		protected internal string FUserAccountID;

		protected internal bool FUserSameTeam;

		protected internal string FUserTeamMemberID;

		public TElDropboxInviteeMembershipInfo()
		{
			FPermissions = new TElDropboxUserPermissions();
			Reset();
		}

		public override void Destroy()
		{
			try
			{
				Reset();
				object o = FPermissions;
				SBUtils.__Global.FreeAndNil(ref o);
				FPermissions = (TElDropboxUserPermissions)o;
			}
			finally
			{
				base.Destroy();
			}
		}

		public void Reset()
		{
			FAccessLevel = TSBDropboxObjectAccessLevel.alUnknown; 
			FInviteeEmail = "";
			FPermissions.Reset();
			FInitials = "";
			FIsInherited = false;
			FUserAccountID = "";
			FUserSameTeam = false;
			FUserTeamMemberID = "";
		}

		public void LoadFromJSON(TElJsonObject Obj)
		{
			Reset();
			TElJsonObject objIfExists = Obj.GetObjectIfExists("access_type");
			if (objIfExists != null)
			{
				string stringValue = objIfExists.GetStringValue(".tag", "");
				FAccessLevel = __Global.StrToObjectAccessLevel(stringValue);
			}
			TElJsonObject objIfExists2 = Obj.GetObjectIfExists("invitee");
			if (objIfExists2 != null)
			{
				// "invitee" is a tagged object. Only the "email" variant is read, so any other tag
				// leaves InviteeEmail as "".
				string stringValue2 = objIfExists2.GetStringValue(".tag", "");
				if (SBStrUtils.__Global.StringEquals(stringValue2, "email"))
				{
					FInviteeEmail = objIfExists2.GetStringValue("email", "");
				}
			}
			TElJsonArray arrayIfExists = Obj.GetArrayIfExists("permissions");
			if (arrayIfExists != null)
			{
				FPermissions.LoadFromJSON(arrayIfExists);
			}
			FInitials = Obj.GetStringValue("initials", "");
			FIsInherited = Obj.GetBooleanValue("is_inherited", false);
			// The local variable is reused for the "user" object. Its three fields keep their
			// reset values when "user" is absent.
			objIfExists2 = Obj.GetObjectIfExists("user");
			if (objIfExists2 != null)
			{
				FUserAccountID = objIfExists2.GetStringValue("account_id", "");
				FUserSameTeam = objIfExists2.GetBooleanValue("same_team", false);
				FUserTeamMemberID = objIfExists2.GetStringValue("team_member_id", "");
			}
		}

		public TSBDropboxObjectAccessLevel AccessLevel => FAccessLevel;

		public string InviteeEmail => FInviteeEmail;

		public TElDropboxUserPermissions Permissions => FPermissions;

		public string Initials => FInitials;

		public bool IsInherited => FIsInherited;

		public string UserAccountID => FUserAccountID;

		public bool UserSameTeam => FUserSameTeam;

		public string UserTeamMemberID => FUserTeamMemberID;
	}


	/// <summary>
	/// Common base for Dropbox path-addressed objects. It holds the owner storage, both path forms
	/// and the JSON tag, and declares the file operations that subclasses route to the storage.
	/// </summary>
	public abstract class TElDropboxDataStorageFileSystemObject : TElDropboxDataStorageObject
	{
		/// <summary>
		/// Subclasses use this path, not PathDisplay, as the key for every path-based storage call.
		/// </summary>
		protected internal string FPathLower;

		protected internal string FPathDisplay;

		/// <summary>
		/// This is set only by the constructor. GetStorage checks it for null, but the folder
		/// subclass reads FStorage directly.
		/// </summary>
		protected internal TElDropboxDataStorage FStorage;

		protected internal string FTag;

		/// <summary>
		/// LoadFromJSON here does not set this field. It changes only through Reset, which restores
		/// dsmtUnspecified, or through Assign from another file-system object.
		/// </summary>
		protected internal TSBDropboxSearchMatchType FSearchMatchType;

		
		public abstract bool IsMetadataObject();

		
		public abstract bool IsMetadataDirectory();

		
		public abstract void Delete();

		
		public abstract void DeletePermanently();

		
		public abstract TElDropboxDataStorageFileSystemObject Copy(string DestPath, TElCustomDataStorageSecurityHandler NewHandler);

		
		public abstract TElDropboxDataStorageFileSystemObject Copy(string DestPath, bool AllowSharedFolder, bool AutoRename, TElCustomDataStorageSecurityHandler NewHandler);

		
		public abstract string CreateCopyReference();

		
		public abstract void Rename(string DestPath);

		
		public abstract void Rename(string SourcePath, string DestPath, bool AllowSharedFolder, bool AutoRename);

		/// <summary>
		/// Throws EElDropboxDataStorageError with code 129043 when no storage was given to the
		/// constructor. Release goes through this check.
		/// </summary>
		protected internal TElDropboxDataStorage GetStorage()
		{
			return (FStorage != null) ? FStorage : throw new EElDropboxDataStorageError(129043, "No owner storage assigned");
		}

		/// <summary>
		/// Reset is virtual, so this call runs the most-derived override. For a folder, that also
		/// clears FID, FSharedFolderID and the sharing info before the base fields are read.
		/// Overrides call this first and then read their own keys.
		/// </summary>
		protected internal virtual void LoadFromJSON(TElJsonObject Obj)
		{
			Reset();
			// "name" is read with the one-argument overload, while the other keys supply "" as the
			// default.
			FName = Obj.GetStringValue("name");
			FTag = Obj.GetStringValue(".tag", "");
			FPathLower = Obj.GetStringValue("path_lower", "");
			FPathDisplay = Obj.GetStringValue("path_display", "");
		}

		/// <summary>
		/// The constructor does not call Reset, so FPathLower, FPathDisplay and FTag stay null
		/// until Reset, LoadFromJSON or Assign sets them.
		/// </summary>
		public TElDropboxDataStorageFileSystemObject(TElDropboxDataStorage AStorage)
		{
			FStorage = AStorage;
			FSearchMatchType = TSBDropboxSearchMatchType.dsmtUnspecified; 
		}

		/// <summary>
		/// A null Source means Reset. Otherwise the base class copies the common fields, and the
		/// Dropbox path, tag and match type are copied only when Source is also a file-system
		/// object.
		/// </summary>
		public override void Assign(TElCustomDataStorageObject Source)
		{
			if (Source == null)
			{
				Reset();
				return;
			}
			base.Assign(Source);
			if (Source is TElDropboxDataStorageFileSystemObject)
			{
				FPathLower = (Source as TElDropboxDataStorageFileSystemObject).FPathLower;
				FPathDisplay = (Source as TElDropboxDataStorageFileSystemObject).FPathDisplay;
				FTag = (Source as TElDropboxDataStorageFileSystemObject).FTag;
				FSearchMatchType = (Source as TElDropboxDataStorageFileSystemObject).FSearchMatchType;
			}
		}

		/// <summary>
		/// Overrides must call this to clear the shared fields as well.
		/// </summary>
		public virtual void Reset()
		{
			FName = "";
			FPathLower = "";
			FPathDisplay = "";
			FTag = "";
			FSearchMatchType = TSBDropboxSearchMatchType.dsmtUnspecified; 
		}

		/// <summary>
		/// The default accepts every tag. The folder subclass narrows this to "folder".
		/// </summary>
		public virtual bool MatchesTag(string Tag)
		{
			return true;
		}

		/// <summary>
		/// ReleaseObject takes a ref of the base type, so this object is placed in a local
		/// variable. Anything ReleaseObject writes back to that local is discarded.
		/// </summary>
		public void Release()
		{
			TElCustomDataStorageObject customDataStorageObject = this;
			GetStorage().ReleaseObject(ref customDataStorageObject);
		}

		public string PathLower => FPathLower;

		public string PathDisplay => FPathDisplay;

		public string Tag => FTag;

		public TSBDropboxSearchMatchType SearchMatchType => FSearchMatchType;
	}

    /// <summary>
    /// A Dropbox folder. It adds the folder ID, the shared-folder ID and the sharing details, and
    /// forwards listing, searching and sharing calls to the storage.
    /// </summary>
    public class TElDropboxDataStorageFolder : TElDropboxDataStorageFileSystemObject 
    {
		protected internal string FID;

		/// <summary>
		/// An empty or null value means the folder is not shared. Every sharing method except Share
		/// checks this before calling the storage.
		/// </summary>
		protected internal string FSharedFolderID;

		/// <summary>
		/// Owned like the permissions in the membership classes: created in the constructor, reset
		/// in place and freed in Destroy.
		/// </summary>
		protected internal TElDropboxFolderSharingInfo FSharingInfo;

		protected internal System.Collections.ArrayList FPropertyGroups;

		protected internal void ClearPropertyGroups()
		{
		}



		/// <summary>
		/// base.LoadFromJSON has already run this class's Reset, so FSharingInfo is cleared before
		/// it is refilled. If "sharing_info" is missing, it stays cleared.
		/// </summary>
		protected internal override void LoadFromJSON(TElJsonObject Obj)
		{
			base.LoadFromJSON(Obj);
			FID = Obj.GetStringValue("id");
			FSharedFolderID = Obj.GetStringValue("shared_folder_id", "");
			TElJsonObject objIfExists = Obj.GetObjectIfExists("sharing_info");
			if (objIfExists != null)
			{
				FSharingInfo.LoadFromJSON(objIfExists);
			}
		}

		/// <summary>
		/// A freshly built folder has a null FSharedFolderID. The null test in each sharing guard
		/// therefore throws "Folder is not shared" until the folder is loaded or shared.
		/// </summary>
		public TElDropboxDataStorageFolder(TElDropboxDataStorage AStorage)
		: base(AStorage)
		{
			FSharingInfo = new TElDropboxFolderSharingInfo();
			FPropertyGroups = new System.Collections.ArrayList();
		}

		/// <summary>
		/// The owned list and sharing info are freed before base.Destroy runs.
		/// </summary>
		public override void Destroy()
		{
			ClearPropertyGroups();
			object o = FPropertyGroups;
			SBUtils.__Global.FreeAndNil(ref o);
			FPropertyGroups = (System.Collections.ArrayList)o;
			object o2 = FSharingInfo;
			SBUtils.__Global.FreeAndNil(ref o2);
			FSharingInfo = (TElDropboxFolderSharingInfo)o2;
			base.Destroy();
		}

		/// <summary>
		/// For a null Source, base.Assign resets the whole folder through the virtual Reset, and
		/// the type test below fails. Sharing details go into this folder's own FSharingInfo
		/// through its Assign, so the two folders keep separate sharing-info objects.
		/// </summary>
		public override void Assign(TElCustomDataStorageObject Source)
		{
			base.Assign(Source);
			if (Source is TElDropboxDataStorageFolder)
			{
				FID = (Source as TElDropboxDataStorageFolder).FID;
				FSharedFolderID = (Source as TElDropboxDataStorageFolder).FSharedFolderID;
				FSharingInfo.Assign((Source as TElDropboxDataStorageFolder).FSharingInfo);
			}
		}

		/// <summary>
		/// The clone shares the same owner storage and gets its fields through Assign.
		/// </summary>
		public override TElCustomDataStorageObject Clone()
		{
			TElCustomDataStorageObject tElCustomDataStorageObject = new TElDropboxDataStorageFolder(FStorage);
			tElCustomDataStorageObject.Assign(this);
			return tElCustomDataStorageObject;
		}

		public override void Reset()
		{
			base.Reset();
			FID = "";
			FSharedFolderID = "";
			FSharingInfo.Reset();
			ClearPropertyGroups();
		}

		/// <summary>
		/// True only when Tag equals "folder" under StringEquals.
		/// </summary>
		public override bool MatchesTag(string Tag)
		{
			return SBStrUtils.__Global.StringEquals(Tag, "folder");
		}

		/// <summary>
		/// This call and the next two pass the lower-cased path to the storage. After Reset that
		/// path is "".
		/// </summary>
		public override bool IsMetadataObject()
		{
			return FStorage.IsMetadataObject(FPathLower);
		}

		public override bool IsMetadataDirectory()
		{
			return FStorage.IsMetadataDirectory(FPathLower);
		}

		public override bool Exists()
		{
			return FStorage.ObjectExists(FPathLower);
		}

		/// <summary>
		/// Unlike the path-based calls, this passes the object itself, so the storage has this
		/// instance to work on.
		/// </summary>
		public override void Refresh()
		{
			FStorage.RefreshObject(this);
		}

		/// <summary>
		/// Delete and DeletePermanently differ only in the storage method they call. Both address
		/// the item by path.
		/// </summary>
		public override void Delete()
		{
			FStorage.DeleteObject(FPathLower);
		}

		public override void DeletePermanently()
		{
			FStorage.DeleteObjectPermanently(FPathLower);
		}

		/// <summary>
		/// The storage result is cast through object. A non-null result that is not a file-system
		/// object raises InvalidCastException, and null passes through.
		/// </summary>
		public override TElDropboxDataStorageFileSystemObject Copy(string DestPath, TElCustomDataStorageSecurityHandler NewHandler)
		{
			return (TElDropboxDataStorageFileSystemObject)(object)FStorage.CopyObject(FPathLower, DestPath, NewHandler);
		}

		public override TElDropboxDataStorageFileSystemObject Copy(string DestPath, bool AllowSharedFolder, bool AutoRename, TElCustomDataStorageSecurityHandler NewHandler)
		{
			return (TElDropboxDataStorageFileSystemObject)(object)FStorage.CopyObject(FPathLower, DestPath, AllowSharedFolder, AutoRename, NewHandler);
		}

		public override string CreateCopyReference()
		{
			return FStorage.CreateCopyReference(FPathLower);
		}

		/// <summary>
		/// This overload hands the storage the object itself. The four-argument overload below
		/// passes FPathLower instead.
		/// </summary>
		public override void Rename(string DestPath)
		{
			FStorage.RenameObject(this, DestPath);
		}

		public override void Rename(string SourcePath, string DestPath, bool AllowSharedFolder, bool AutoRename)
		{
			FStorage.RenameObject(FPathLower, DestPath, AllowSharedFolder, AutoRename);
		}

		/// <summary>
		/// The folder object itself is passed, and the storage fills Objects.
		/// </summary>
		public void List(TElDataStorageObjectList Objects)
		{
			FStorage.List(this, Objects);
		}

		public void Search(string Query, bool IncludeDeleted, TElDataStorageObjectList Objects)
		{
			FStorage.Search(FPathLower, Query, IncludeDeleted, Objects);
		}

		public void Search(string Query, TElDataStorageObjectList Objects)
		{
			FStorage.Search(FPathLower, Query, Objects);
		}

		public void Search(string Query, TSBDropboxSearchMode SearchMode, TElDataStorageObjectList Objects)
		{
			FStorage.Search(FPathLower, Query, SearchMode, Objects);
		}

		/// <summary>
		/// Paged form of search. MoreResultsAvailable and NextStart are passed by reference, so
		/// values the storage writes to them reach the caller.
		/// </summary>
		public void Search(string Query, int Start, int MaxResults, TSBDropboxSearchMode SearchMode, TElDataStorageObjectList Objects, ref bool MoreResultsAvailable, ref int NextStart)
		{
			FStorage.Search(FPathLower, Query, Start, MaxResults, SearchMode, Objects, ref MoreResultsAvailable, ref NextStart);
		}

		/// <summary>
		/// Guard shared by the sharing methods: a null or empty FSharedFolderID throws error 129088
		/// before the storage is called. For example, a folder loaded from JSON without
		/// "shared_folder_id" fails here.
		/// </summary>
		public void InviteUsers(TElStringList Users, TSBDropboxObjectAccessLevel AccessLevel, string InvitationMessage, bool Quiet)
		{
			string fSharedFolderID = FSharedFolderID;
			if ((object)fSharedFolderID == null || fSharedFolderID.Length == 0)
			{
				throw new EElDropboxDataStorageError(129088, "Folder is not shared");
			}
			FStorage.InviteFolderUsers(FSharedFolderID, Users, AccessLevel, InvitationMessage, Quiet);
		}

		public void RemoveUser(string User, bool LeaveACopy)
		{
			string fSharedFolderID = FSharedFolderID;
			if ((object)fSharedFolderID == null || fSharedFolderID.Length == 0)
			{
				throw new EElDropboxDataStorageError(129088, "Folder is not shared");
			}
			FStorage.RemoveFolderUser(FSharedFolderID, User, LeaveACopy);
		}

		public void UpdateUser(string User, TSBDropboxObjectAccessLevel AccessLevel)
		{
			string fSharedFolderID = FSharedFolderID;
			if ((object)fSharedFolderID == null || fSharedFolderID.Length == 0)
			{
				throw new EElDropboxDataStorageError(129088, "Folder is not shared");
			}
			FStorage.UpdateFolderUser(FSharedFolderID, User, AccessLevel);
		}

		public void UpdatePolicy(TSBDropboxObjectUserPolicy UserPolicy, TSBDropboxACLUpdatePolicy AclUpdatePolicy, TSBDropboxSharedLinkPolicy SharedLinkPolicy)
		{
			string fSharedFolderID = FSharedFolderID;
			if ((object)fSharedFolderID == null || fSharedFolderID.Length == 0)
			{
				throw new EElDropboxDataStorageError(129088, "Folder is not shared");
			}
			FStorage.UpdateFolderPolicy(FSharedFolderID, UserPolicy, AclUpdatePolicy, SharedLinkPolicy);
		}

		/// <summary>
		/// There is no guard here. The field itself is passed by reference, so the storage can
		/// write the new shared-folder ID straight into FSharedFolderID, after which the guarded
		/// methods pass their check.
		/// </summary>
		public void Share(TSBDropboxObjectUserPolicy UserPolicy, TSBDropboxACLUpdatePolicy AclUpdatePolicy, TSBDropboxSharedLinkPolicy SharedLinkPolicy)
		{
			FStorage.ShareFolder(FPathLower, UserPolicy, AclUpdatePolicy, SharedLinkPolicy, ref FSharedFolderID);
		}

		public void Unshare(bool LeaveACopy)
		{
			string fSharedFolderID = FSharedFolderID;
			if ((object)fSharedFolderID == null || fSharedFolderID.Length == 0)
			{
				throw new EElDropboxDataStorageError(129088, "Folder is not shared");
			}
			FStorage.UnshareFolder(FSharedFolderID, LeaveACopy);
		}

		public void Mount()
		{
			string fSharedFolderID = FSharedFolderID;
			if ((object)fSharedFolderID == null || fSharedFolderID.Length == 0)
			{
				throw new EElDropboxDataStorageError(129088, "Folder is not shared");
			}
			FStorage.MountFolder(FSharedFolderID);
		}

		public void Unmount()
		{
			string fSharedFolderID = FSharedFolderID;
			if ((object)fSharedFolderID == null || fSharedFolderID.Length == 0)
			{
				throw new EElDropboxDataStorageError(129088, "Folder is not shared");
			}
			FStorage.UnmountFolder(FSharedFolderID);
		}

		public void RelinquishAccess(bool LeaveACopy)
		{
			string fSharedFolderID = FSharedFolderID;
			if ((object)fSharedFolderID == null || fSharedFolderID.Length == 0)
			{
				throw new EElDropboxDataStorageError(129088, "Folder is not shared");
			}
			FStorage.RelinquishFolderAccess(FSharedFolderID, LeaveACopy);
		}

		/// <summary>
		/// The Actions set is passed through unchanged. The overload below omits it.
		/// </summary>
		public void ListUsers(TElSet Actions, System.Collections.ArrayList List)
		{
			string fSharedFolderID = FSharedFolderID;
			if ((object)fSharedFolderID == null || fSharedFolderID.Length == 0)
			{
				throw new EElDropboxDataStorageError(129088, "Folder is not shared");
			}
			FStorage.ListSharedFolderUsers(FSharedFolderID, Actions, List);
		}

		public void ListUsers(System.Collections.ArrayList List)
		{
			string fSharedFolderID = FSharedFolderID;
			if ((object)fSharedFolderID == null || fSharedFolderID.Length == 0)
			{
				throw new EElDropboxDataStorageError(129088, "Folder is not shared");
			}
			FStorage.ListSharedFolderUsers(FSharedFolderID, List);
		}

		/// <summary>
		/// The check stops the transfer for a folder with no shared-folder ID.
		/// </summary>
		public void TransferOwnership(string DropboxUserID)
		{
			string fSharedFolderID = FSharedFolderID;
			if ((object)fSharedFolderID == null || fSharedFolderID.Length == 0)
			{
				throw new EElDropboxDataStorageError(129088, "Folder is not shared");
			}
			FStorage.TransferSharedFolderOwnership(FSharedFolderID, DropboxUserID);
		}

		public string ID => FID;

		public string SharedFolderID => FSharedFolderID;

		public TElDropboxFolderSharingInfo SharingInfo => FSharingInfo;
	}


	/// <summary>
	/// A file shared through Dropbox sharing. It keeps its own storage reference and paths rather
	/// than inheriting them from the file-system base, and it uses FID as the key for its sharing
	/// calls.
	/// </summary>
	public class TElDropboxDataStorageSharedFile : TElDropboxDataStorageSharedObject
	{
		protected internal TElDropboxDataStorage FStorage;

		protected internal TSBDropboxACLUpdatePolicy FAclUpdatePolicy;

		protected internal TSBDropboxSharedLinkPolicy FSharedLinkPolicy;

		protected internal TSBDropboxObjectUserPolicy FMemberPolicy;

		protected internal TSBDropboxObjectUserPolicy FResolvedMemberPolicy;

		protected internal string FPreviewURL;

		protected internal string FID;

		protected internal TElDropboxSharedFilePermissions FPermissions;

		protected internal string FOwnerTeamID;

		protected internal string FOwnerTeamName;

		protected internal string FParentSharedFolderID;

		protected internal string FPathLower;

		protected internal string FPathDisplay;

		/// <summary>
		/// Reset sets this to EmptyDateTime. It keeps that value when "time_invited" is missing or
		/// empty.
		/// </summary>
		protected internal DateTime FTimeInvited;

		/// <summary>
		/// Permissions must exist before Reset runs, because Reset clears them in place.
		/// </summary>
		public TElDropboxDataStorageSharedFile(TElDropboxDataStorage AStorage)
		{
			FStorage = AStorage;
			FPermissions = new TElDropboxSharedFilePermissions();
			Reset();
		}

		public override void Destroy()
		{
			try
			{
				Reset();
				object o = FPermissions;
				SBUtils.__Global.FreeAndNil(ref o);
				FPermissions = (TElDropboxSharedFilePermissions)o;
			}
			finally
			{
				base.Destroy();
			}
		}

		public void Reset()
		{
			FAclUpdatePolicy = TSBDropboxACLUpdatePolicy.aupUnknown; 
			FSharedLinkPolicy = TSBDropboxSharedLinkPolicy.slpUnknown; 
			FMemberPolicy = TSBDropboxObjectUserPolicy.oupUnknown; 
			FResolvedMemberPolicy = TSBDropboxObjectUserPolicy.oupUnknown; 
			FPreviewURL = "";
			FName = "";
			FID = "";
			FPermissions.Reset();
			FOwnerTeamID = "";
			FOwnerTeamName = "";
			FParentSharedFolderID = "";
			FPathLower = "";
			FPathDisplay = "";
			FTimeInvited = SBDateUtils.__Global.EmptyDateTime();
		}

		/// <summary>
		/// Each policy is an optional tagged object. A tag is mapped only when it is non-empty, so
		/// "acl_update_policy": {} leaves AclUpdatePolicy at aupUnknown instead of converting "".
		/// </summary>
		public void LoadFromJSON(TElJsonObject Obj)
		{
			Reset();
			TElJsonObject objIfExists = Obj.GetObjectIfExists("policy");
			if (objIfExists != null)
			{
				TElJsonObject objIfExists2 = objIfExists.GetObjectIfExists("acl_update_policy");
				if (objIfExists2 != null)
				{
					string stringValue = objIfExists2.GetStringValue(".tag", "");
					if (stringValue != null && stringValue.Length > 0)
					{
						FAclUpdatePolicy = __Global.StrToACLUpdatePolicy(stringValue);
					}
				}
				objIfExists2 = objIfExists.GetObjectIfExists("shared_link_policy");
				if (objIfExists2 != null)
				{
					string stringValue2 = objIfExists2.GetStringValue(".tag", "");
					if (stringValue2 != null && stringValue2.Length > 0)
					{
						FSharedLinkPolicy = __Global.StrToSharedLinkPolicy(stringValue2);
					}
				}
				objIfExists2 = objIfExists.GetObjectIfExists("member_policy");
				if (objIfExists2 != null)
				{
					string stringValue3 = objIfExists2.GetStringValue(".tag", "");
					if (stringValue3 != null && stringValue3.Length > 0)
					{
						FMemberPolicy = __Global.StrToObjectUserPolicy(stringValue3);
					}
				}
				objIfExists2 = objIfExists.GetObjectIfExists("resolved_member_policy");
				if (objIfExists2 != null)
				{
					string stringValue4 = objIfExists2.GetStringValue(".tag", "");
					if (stringValue4 != null && stringValue4.Length > 0)
					{
						FResolvedMemberPolicy = __Global.StrToObjectUserPolicy(stringValue4);
					}
				}
			}
			FPreviewURL = Obj.GetStringValue("preview_url", "");
			FName = Obj.GetStringValue("name", "");
			FID = Obj.GetStringValue("id", "");
			TElJsonArray arrayIfExists = Obj.GetArrayIfExists("permissions");
			if (arrayIfExists != null)
			{
				FPermissions.LoadFromJSON(arrayIfExists);
			}
			// owner_team is optional. Without it, OwnerTeamID and OwnerTeamName stay "".
			TElJsonObject objIfExists3 = Obj.GetObjectIfExists("owner_team");
			if (objIfExists3 != null)
			{
				FOwnerTeamID = objIfExists3.GetStringValue("id", "");
				FOwnerTeamName = objIfExists3.GetStringValue("name", "");
			}
			FParentSharedFolderID = Obj.GetStringValue("parent_shared_folder_id", "");
			FPathLower = Obj.GetStringValue("path_lower", "");
			FPathDisplay = Obj.GetStringValue("path_display", "");
			// The ISO 8601 parse runs only on a non-empty string.
			string stringValue5 = Obj.GetStringValue("time_invited", "");
			if (stringValue5 != null && stringValue5.Length > 0)
			{
				FTimeInvited = SBDateUtils.__Global.ISO8601TimeToDateTime(stringValue5);
			}
		}

		/// <summary>
		/// Fetches a fresh copy by FID and reports whether one came back, then frees that copy. An
		/// empty FID returns false without any call, and any exception from the fetch is caught and
		/// also yields false.
		/// </summary>
		public override bool Exists()
		{
			bool result = false;
			string fID = FID;
			if ((object)fID != null && fID.Length > 0)
			{
				try
				{
					TElDropboxDataStorageSharedFile tElDropboxDataStorageSharedFile = FStorage.AcquireSharedFile(FID);
					try
					{
						result = tElDropboxDataStorageSharedFile != null;
					}
					finally
					{
						object o = tElDropboxDataStorageSharedFile;
						SBUtils.__Global.FreeAndNil(ref o);
						tElDropboxDataStorageSharedFile = (TElDropboxDataStorageSharedFile)o;
					}
				}
				catch (Exception)
				{
				}
			}
			return result;
		}

		/// <summary>
		/// Needs FID and throws error 129089 without it. The storage is given an empty TElSet and
		/// this object as the target for the metadata.
		/// </summary>
		public override void Refresh()
		{
			string fID = FID;
			if ((object)fID == null || fID.Length == 0)
			{
				throw new EElDropboxDataStorageError(129089, "File is not shared");
			}
			FStorage.SharingGetFileMetadata(FID, new TElSet(), this);
		}

		/// <summary>
		/// The sharing methods below all use the same FID guard with error 129089 and then forward
		/// to the storage keyed by FID.
		/// </summary>
		public void InviteUsers(TElStringList Users, string InvitationMessage, bool IsComment, bool Quiet, TSBDropboxObjectAccessLevel AccessLevel)
		{
			string fID = FID;
			if ((object)fID == null || fID.Length == 0)
			{
				throw new EElDropboxDataStorageError(129089, "File is not shared");
			}
			FStorage.InviteFileUsers(FID, Users, InvitationMessage, IsComment, Quiet, AccessLevel);
		}

		public void RemoveUser(string User)
		{
			string fID = FID;
			if ((object)fID == null || fID.Length == 0)
			{
				throw new EElDropboxDataStorageError(129089, "File is not shared");
			}
			FStorage.RemoveFileUser(FID, User);
		}

		/// <summary>
		/// Unshare is addressed by FID alone and takes no copy option, unlike the folder version.
		/// </summary>
		public void Unshare()
		{
			string fID = FID;
			if ((object)fID == null || fID.Length == 0)
			{
				throw new EElDropboxDataStorageError(129089, "File is not shared");
			}
			FStorage.UnshareFile(FID);
		}

		public void UpdateUser(string User, TSBDropboxObjectAccessLevel AccessLevel)
		{
			string fID = FID;
			if ((object)fID == null || fID.Length == 0)
			{
				throw new EElDropboxDataStorageError(129089, "File is not shared");
			}
			FStorage.UpdateFileUser(FID, User, AccessLevel);
		}

		public void RelinquishAccess()
		{
			string fID = FID;
			if ((object)fID == null || fID.Length == 0)
			{
				throw new EElDropboxDataStorageError(129089, "File is not shared");
			}
			FStorage.RelinquishFileAccess(FID);
		}

		public TSBDropboxACLUpdatePolicy AclUpdatePolicy => FAclUpdatePolicy;

		public TSBDropboxSharedLinkPolicy SharedLinkPolicy => FSharedLinkPolicy;

		public TSBDropboxObjectUserPolicy MemberPolicy => FMemberPolicy;

		public TSBDropboxObjectUserPolicy ResolvedMemberPolicy => FResolvedMemberPolicy;

		public string PreviewURL => FPreviewURL;

		public string ID => FID;

		public TElDropboxSharedFilePermissions Permissions => FPermissions;

		public string OwnerTeamID => FOwnerTeamID;

		public string OwnerTeamName => FOwnerTeamName;

		public string ParentSharedFolderID => FParentSharedFolderID;

		public string PathLower => FPathLower;

		public string PathDisplay => FPathDisplay;

		public DateTime TimeInvited => FTimeInvited;
	}
}
