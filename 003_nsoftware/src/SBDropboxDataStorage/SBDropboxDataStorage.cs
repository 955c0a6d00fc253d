/*
 * Extends the data storage class with sharing calls, account and quota properties and
 * configuration settings, and defines the account, team-member, permission-list and membership
 * types that hold results read from JSON. The public sharing methods forward to lower-level calls.
 * Single-action overloads wrap the action in a one-element TElSet. The list methods fetch a first
 * page of up to 100 entries, then follow the returned cursor while more pages remain. The
 * permission collections own their items, freeing each one on Reset and Destroy, and rebuild
 * themselves from a JSON array.
 */
using System;
using System.Collections;
using System.ComponentModel;
using SBDataStorage;
using SBHTTPSClient;
using SBUtils;
using SBConstants;
using SBJSON;
using SBMIME;
using SBStrUtils;
using SBWinCertStorage;
using SBCrypto;
using SBBaseClasses;
#pragma warning disable CS1591, CS0067
namespace SBDropboxDataStorage
{
	public partial class TElDropboxDataStorage : TElCustomDataStorage
	{
		/// <summary>
		/// Wraps the single action in a TElSet so both overloads end in the same
		/// SharingGetFileMetadata call. The last argument is null in every Acquire overload here.
		/// </summary>
		public TElDropboxDataStorageSharedFile AcquireSharedFile(string Identifier, TSBDropboxSharedFileAction Action)
		{
			return SharingGetFileMetadata(Identifier, new TElSet(new object[] {Action}), null);
		}
		
		public TElDropboxDataStorageSharedFile AcquireSharedFile(string Identifier, TElSet Actions)
		{
			return SharingGetFileMetadata(Identifier, Actions, null);
		}
		
		/// <summary>
		/// With no actions requested, an empty TElSet is passed rather than null, so the callee
		/// always receives a set.
		/// </summary>
		public TElDropboxDataStorageSharedFolder AcquireSharedFolder(string SharedFolderID)
		{
			return SharingGetFolderMetadata(SharedFolderID, new TElSet(new object[] {}), null);
		}
		
		public TElDropboxDataStorageSharedFolder AcquireSharedFolder(string SharedFolderID, TSBDropboxSharedFolderAction Action)
		{
			return SharingGetFolderMetadata(SharedFolderID, new TElSet(new object[] {Action}), null);
		}
		
		public TElDropboxDataStorageSharedFolder AcquireSharedFolder(string SharedFolderID, TElSet Actions)
		{
			return SharingGetFolderMetadata(SharedFolderID, Actions, null);
		}
		
		public void ListSharedFolders(TElDataStorageObjectList List)
		{
			ListSharedFolders(new TElSet(new object[] {}), List);
		}
		
		/// <summary>
		/// The first call asks for up to 100 entries and sets Cursor and HasMore. Each continuation
		/// sends the current cursor and gets the next one back in the same variable. The loop stops
		/// once HasMore comes back false. The same List object is handed to every page call.
		/// </summary>
		public void ListSharedFolders(TElSet Actions, TElDataStorageObjectList List)
		{
			bool HasMore = false;
			string Cursor = null;
			SharingListFolders(false, Actions, 100, List, ref Cursor, ref HasMore);
			while (HasMore)
			{
				SharingListFoldersContinue(false, Cursor, List, ref Cursor, ref HasMore);
			}
			
		}
		
		public void ListMountableSharedFolders(TElDataStorageObjectList List)
		{
			ListMountableSharedFolders(new TElSet(new object[] {}), List);
		}
		
		/// <summary>
		/// Same paging loop as ListSharedFolders, but passes true as the leading flag on both the
		/// first request and every continuation.
		/// </summary>
		public void ListMountableSharedFolders(TElSet Actions, TElDataStorageObjectList List)
		{
			bool HasMore = false;
			string Cursor = null;
			SharingListFolders(true, Actions, 100, List, ref Cursor, ref HasMore);
			while (HasMore)
			{
				SharingListFoldersContinue(true, Cursor, List, ref Cursor, ref HasMore);
			}
			
		}
		
		public void ListSharedFiles(TElDataStorageObjectList List)
		{
			ListSharedFiles(new TElSet(new object[] {}), List);
		}
		
		public void ListSharedFiles(TElSet Actions, TElDataStorageObjectList List)
		{
			bool HasMore = false;
			string Cursor = null;
			// Actions and the page size go only to the first request; continuation calls carry
			// just the cursor and the list.
			SharingListReceivedFiles(Actions, 100, List, ref Cursor, ref HasMore);
			while (HasMore)
			{
				SharingListReceivedFilesContinue(Cursor, List, ref Cursor, ref HasMore);
			}
			
		}
		
		public void TransferSharedFolderOwnership(string SharedFolderID, string DropboxUserID)
		{
			SharingTransferFolder(SharedFolderID, DropboxUserID);
		}
		
		public void ListSharedFileUsers(string Identifier, bool IncludeInherited, ArrayList List)
		{
			ListSharedFileUsers(Identifier, new TElSet(new object[] {}), IncludeInherited, List);
		}
		
		/// <summary>
		/// IncludeInherited and Actions affect only the first request, since continuation calls
		/// send nothing but the cursor.
		/// </summary>
		public void ListSharedFileUsers(string Identifier, TElSet Actions, bool IncludeInherited, ArrayList List)
		{
			bool HasMore = false;
			string Cursor = null;
			SharingListFileMembers(Identifier, Actions, IncludeInherited, 100, List, ref Cursor, ref HasMore);
			while (HasMore)
			{
				SharingListFileMembersContinue(Cursor, List, ref Cursor, ref HasMore);
			}
			
		}
		
		public void ListSharedFolderUsers(string SharedFolderID, TElSet Actions, ArrayList List)
		{
			bool HasMore = false;
			string Cursor = null;
			// First page of up to 100 members, then continuation calls driven by the cursor until
			// HasMore is false.
			SharingListFolderMembers(SharedFolderID, Actions, 100, List, ref Cursor, ref HasMore);
			while (HasMore)
			{
				SharingListFolderMembersContinue(Cursor, List, ref Cursor, ref HasMore);
			}
			
		}
		
		public void ListSharedFolderUsers(string SharedFolderID, ArrayList List)
		{
			ListSharedFolderUsers(SharedFolderID, new TElSet(new object[] {}), List);
		}
		
		[Browsable(false)]
		public TElDropboxAccountInfo AccountInfo
		{
			// Calls GetAccountInfo on every read instead of returning a stored field.
			get { return GetAccountInfo(); }
		}

		[Browsable(false)]
		public long SpaceAllocated
		{
			// Returns the stored field as is; this getter fetches nothing, so the value is
			// whatever was last assigned to FSpaceAllocated.
			get { return FSpaceAllocated; }
		}

		[Browsable(false)]
		public long SpaceUsed
		{
			get { return FSpaceUsed; }
		}

		[Browsable(false)]
		public long SpaceUsedByTeam
		{
			get { return FSpaceUsedByTeam; }
		}

		public string AccessToken
		{
			get { return FAccessToken; }
			set { FAccessToken = value; }
		}

		public DateTime AccessTokenExpiration
		{
			get { return FAccessTokenExpiresAt; }
			set { FAccessTokenExpiresAt = value; }
		}

		public string ClientID
		{
			get { return FClientID; }
			set { FClientID = value; }
		}

		public string ClientSecret
		{
			get { return FClientSecret; }
			set { FClientSecret = value; }
		}

		public TElHTTPSClient HTTPClient
		{
			get { return FHttpClient; }
			// Assignment goes through SetHttpClient, while the getter reads FHttpClient directly.
			set { SetHttpClient(value); }
		}

		public string RedirectURL
		{
			get { return FRedirectUrl; }
			set { FRedirectUrl = value; }
		}

		/// <summary>
		/// DefaultValue only tells designers and serializers which value counts as the default; it
		/// does not initialize the field.
		/// </summary>
		[DefaultValue(false)]
		public bool LiberalMode
		{
			get { return FLiberalMode; }
			set { FLiberalMode = value; }
		}

		[DefaultValue(TSBDropboxMetadataLocation.dmlColocatedObjects)]
		public TSBDropboxMetadataLocation MetadataLocation
		{
			get { return FMetadataLocation; }
			set { FMetadataLocation = value; }
		}

		public string MetadataExtension
		{
			get { return FMetadataExtension; }
			set { FMetadataExtension = value; }
		}

		public string MetadataDirName
		{
			get { return FMetadataDirName; }
			set { FMetadataDirName = value; }
		}

		[DefaultValue(true)]
		public bool PickMetadataOnList
		{
			get { return FPickMetadataOnList; }
			set { FPickMetadataOnList = value; }
		}

		[DefaultValue(true)]
		public bool HideMetadataObjects
		{
			get { return FHideMetadataObjects; }
			set { FHideMetadataObjects = value; }
		}

		/// <summary>
		/// 157286400 is 150 × 1024 × 1024.
		/// </summary>
		[DefaultValue(157286400)]
		public long ChunkedUploadThreshold
		{
			get { return FChunkedUploadThreshold; }
			set { FChunkedUploadThreshold = value; }
		}

		/// <summary>
		/// 4194304 is 4 × 1024 × 1024.
		/// </summary>
		[DefaultValue(4194304)]
		public long ChunkedUploadChunkSize
		{
			get { return FChunkedUploadChunkSize; }
			set { FChunkedUploadChunkSize = value; }
		}

		[DefaultValue(60000)]
		public int AsyncOperationTimeout
		{
			get { return FAsyncOperationTimeout; }
			set { FAsyncOperationTimeout = value; }
		}

		[DefaultValue(true)]
		protected internal override bool EmbeddedMetadataMode
		{
			get { return FEmbeddedMetadataMode; }
			set { FEmbeddedMetadataMode = value; }
		}
		
		[DefaultValue(true)]
		public override bool Overwrite
		{
			get { return FOverwrite; }
			set { FOverwrite = value; }
		}
		
		/// <summary>
		/// Builds a copy name from a base name. For example, ("a.txt", 0) gives "a.txt.copy" and
		/// ("a.txt", 3) gives "a.txt.copy.3"; the index is appended only when it is non-zero.
		/// </summary>
		private string GetCopyName(string Name, int Index)
		{
			if (Index == 0) return Name + ".copy";
			else return Name + ".copy." + SBStrUtils.__Global.IntToStr(Index);
		}

	}

}

namespace SBDropboxDataStorage
{
	public class TElDropboxAccountInfo : TSBDisposableBase
	{
		protected internal TElDropboxDataStorage GetStorage()
		{
			// Throws with code 129043 when no owner is set, which includes any call after Destroy
			// has cleared FStorage.
			if (FStorage == null) throw new EElDropboxDataStorageError(129043, "No owner storage assigned");
			return FStorage;
		}
		
		/// <summary>
		/// Fills the fields from an account JSON object. Most scalar keys fall back to empty or
		/// false when absent, so a repeated Load overwrites them. The tagged and nested sections
		/// update their fields only when present.
		/// </summary>
		protected internal void Load(TElJsonObject Data)
		{
			
			FAccountID = Data.GetStringValue("account_id");
			TElJsonObject Tagged = Data.GetObjectIfExists("account_type");
			// The account type changes only when the account_type object exists; otherwise the
			// previous value stays, which is datUnknown after construction.
			if (Tagged != null) FAccountType = __Global.l(Tagged.GetStringValue(".tag"));
			FCountry = Data.GetStringValue("country", SBStrUtils.__Global.EmptyString);
			FDisabled = Data.GetBooleanValue("disabled", false);
			FEmail = Data.GetStringValue("email", SBStrUtils.__Global.EmptyString);
			FEmailVerified = Data.GetBooleanValue("email_verified", false);
			FIsPaired = Data.GetBooleanValue("is_paired", false);
			FLocale = Data.GetStringValue("locale", SBStrUtils.__Global.EmptyString);
			FProfilePhotoUrl = Data.GetStringValue("profile_photo_url", SBStrUtils.__Global.EmptyString);
			FReferralLink = Data.GetStringValue("referral_link", SBStrUtils.__Global.EmptyString);
			FTeamMemberID = Data.GetStringValue("team_member_id", SBStrUtils.__Global.EmptyString);
			// The five name fields are overwritten only when the name object is present. A later
			// Load without it keeps the earlier names.
			TElJsonObject Section = Data.GetObjectIfExists("name");
			if (Section != null)
			{
				FAbbreviatedName = Section.GetStringValue("abbreviated_name", SBStrUtils.__Global.EmptyString);
				FDisplayName = Section.GetStringValue("display_name", SBStrUtils.__Global.EmptyString);
				FFamiliarName = Section.GetStringValue("familiar_name", SBStrUtils.__Global.EmptyString);
				FGivenName = Section.GetStringValue("given_name", SBStrUtils.__Global.EmptyString);
				FSurname = Section.GetStringValue("surname", SBStrUtils.__Global.EmptyString);
			}
			
			// The team section is read only for team members, that is, when team_member_id was
			// non-empty. Team id and name use the overload without a default.
			if (!SBStrUtils.__Global.StringIsEmpty(FTeamMemberID))
			{
				Section = Data.GetObjectIfExists("team");
				if (Section != null)
				{
					FTeamID = Section.GetStringValue("id");
					FTeamName = Section.GetStringValue("name");
					// Section is reused for the nested sharing_policies object. Each of the three
					// policies is updated only when its own tagged object exists.
					Section = Section.GetObjectIfExists("sharing_policies");
					if (Section != null)
					{
						Tagged = Section.GetObjectIfExists("shared_folder_join_policy");
						if (Tagged != null) FTeamSharedFolderJoinPolicy = __Global.Q(Tagged.GetStringValue(".tag", SBStrUtils.__Global.EmptyString));
						Tagged = Section.GetObjectIfExists("shared_folder_member_policy");
						if (Tagged != null) FTeamSharedFolderMemberPolicy = __Global.f(Tagged.GetStringValue(".tag", SBStrUtils.__Global.EmptyString));
						Tagged = Section.GetObjectIfExists("shared_link_create_policy");
						if (Tagged != null) FTeamSharedLinkCreatePolicy = __Global.M(Tagged.GetStringValue(".tag", SBStrUtils.__Global.EmptyString));
					}
					
				}
				
			}
			
		}
		
		/// <summary>
		/// Every string field starts as EmptyString and every enum as its Unknown member, so the
		/// getters have defined values before any Load.
		/// </summary>
		public TElDropboxAccountInfo(TElDropboxDataStorage AStorage)
		{
			FStorage = AStorage;
			FAbbreviatedName = SBStrUtils.__Global.EmptyString;
			FAccountID = SBStrUtils.__Global.EmptyString;
			FAccountType = TSBDropboxAccountType.datUnknown;
			FCountry = SBStrUtils.__Global.EmptyString;
			FDisabled = false;
			FDisplayName = SBStrUtils.__Global.EmptyString;
			FEmail = SBStrUtils.__Global.EmptyString;
			FEmailVerified = false;
			FFamiliarName = SBStrUtils.__Global.EmptyString;
			FGivenName = SBStrUtils.__Global.EmptyString;
			FIsPaired = false;
			FLocale = SBStrUtils.__Global.EmptyString;
			FProfilePhotoUrl = SBStrUtils.__Global.EmptyString;
			FReferralLink = SBStrUtils.__Global.EmptyString;
			FSurname = SBStrUtils.__Global.EmptyString;
			FTeamID = SBStrUtils.__Global.EmptyString;
			FTeamMemberID = SBStrUtils.__Global.EmptyString;
			FTeamName = SBStrUtils.__Global.EmptyString;
			FTeamSharedFolderJoinPolicy = TSBDropboxSharedFolderJoinPolicy.djpUnknown;
			FTeamSharedFolderMemberPolicy = TSBDropboxSharedFolderMemberPolicy.dmpUnknown;
			FTeamSharedLinkCreatePolicy = TSBDropboxSharedLinkCreatePolicy.dcpUnknown;
		}
		
		/// <summary>
		/// Releases each string field, then drops the owner link before the base Destroy.
		/// Afterwards, Refresh fails in GetStorage.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FAbbreviatedName);
			SBUtils.__Global.ReleaseString(ref FAccountID);
			SBUtils.__Global.ReleaseString(ref FCountry);
			SBUtils.__Global.ReleaseString(ref FDisplayName);
			SBUtils.__Global.ReleaseString(ref FEmail);
			SBUtils.__Global.ReleaseString(ref FFamiliarName);
			SBUtils.__Global.ReleaseString(ref FGivenName);
			SBUtils.__Global.ReleaseString(ref FLocale);
			SBUtils.__Global.ReleaseString(ref FProfilePhotoUrl);
			SBUtils.__Global.ReleaseString(ref FReferralLink);
			SBUtils.__Global.ReleaseString(ref FSurname);
			SBUtils.__Global.ReleaseString(ref FTeamID);
			SBUtils.__Global.ReleaseString(ref FTeamMemberID);
			SBUtils.__Global.ReleaseString(ref FTeamName);
			FStorage = null;
			base.Destroy();
		}
		
		public void Refresh()
		{
			// Asks the owner storage to look up this account by its current FAccountID, passing
			// this object along. It needs both an owner and a loaded account id.
			GetStorage().UsersGetAccount(FAccountID, this);
		}
		
		public string AbbreviatedName
		{
			get { return FAbbreviatedName; }
		}

		public string AccountID
		{
			get { return FAccountID; }
		}

		public string Country
		{
			get { return FCountry; }
		}

		public bool Disabled
		{
			get { return FDisabled; }
		}

		public string DisplayName
		{
			get { return FDisplayName; }
		}

		public string Email
		{
			get { return FEmail; }
		}

		public bool EmailVerified
		{
			get { return FEmailVerified; }
		}

		public string FamiliarName
		{
			get { return FFamiliarName; }
		}

		public string GivenName
		{
			get { return FGivenName; }
		}

		public bool IsPaired
		{
			get { return FIsPaired; }
		}

		public string Locale
		{
			get { return FLocale; }
		}

		public string ProfilePhotoUrl
		{
			get { return FProfilePhotoUrl; }
		}

		public string ReferralLink
		{
			get { return FReferralLink; }
		}

		public string Surname
		{
			get { return FSurname; }
		}

		public string TeamID
		{
			get { return FTeamID; }
		}

		public string TeamMemberID
		{
			get { return FTeamMemberID; }
		}

		public string TeamName
		{
			get { return FTeamName; }
		}

		public TSBDropboxSharedFolderJoinPolicy TeamSharedFolderJoinPolicy
		{
			get { return FTeamSharedFolderJoinPolicy; }
		}

		public TSBDropboxSharedFolderMemberPolicy TeamSharedFolderMemberPolicy
		{
			get { return FTeamSharedFolderMemberPolicy; }
		}

		public TSBDropboxSharedLinkCreatePolicy TeamSharedLinkCreatePolicy
		{
			get { return FTeamSharedLinkCreatePolicy; }
		}

		public string UID
		{
			// Returns the same field as AccountID.
			get { return FAccountID; }
		}

		protected internal string FAbbreviatedName;
		protected internal string FAccountID;
		protected internal TSBDropboxAccountType FAccountType;
		protected internal string FCountry;
		protected internal bool FDisabled;
		protected internal string FDisplayName;
		protected internal string FEmail;
		protected internal bool FEmailVerified;
		protected internal string FFamiliarName;
		protected internal string FGivenName;
		protected internal bool FIsPaired;
		protected internal string FLocale;
		protected internal string FProfilePhotoUrl;
		protected internal string FReferralLink;
		protected internal TElDropboxDataStorage FStorage;
		protected internal string FSurname;
		protected internal string FTeamID;
		protected internal string FTeamMemberID;
		protected internal string FTeamName;
		protected internal TSBDropboxSharedFolderJoinPolicy FTeamSharedFolderJoinPolicy;
		protected internal TSBDropboxSharedFolderMemberPolicy FTeamSharedFolderMemberPolicy;
		protected internal TSBDropboxSharedLinkCreatePolicy FTeamSharedLinkCreatePolicy;
	}

}

namespace SBDropboxDataStorage
{
	/// <summary>
	/// Holds four team-related strings. There is no loader here; the fields are protected internal
	/// and set by other code.
	/// </summary>
	public class TElDropboxTeamMemberInfo : TSBDisposableBase
	{
		public TElDropboxTeamMemberInfo()
		{
			Reset();
		}
		
		/// <summary>
		/// Reset runs inside try so that base.Destroy still runs in finally if it throws.
		/// </summary>
		public override void Destroy()
		{
			try
			{
				Reset();
			}
			finally
			{
				base.Destroy();
			}
		}
		
		public void Reset()
		{
			FTeamID = "";
			FTeamName = "";
			FDisplayName = "";
			FMemberID = "";
		}
		
		public string TeamID
		{
			get { return FTeamID; }
		}

		public string TeamName
		{
			get { return FTeamName; }
		}

		public string DisplayName
		{
			get { return FDisplayName; }
		}

		public string MemberID
		{
			get { return FMemberID; }
		}

		protected internal string FTeamID;
		protected internal string FTeamName;
		protected internal string FDisplayName;
		protected internal string FMemberID;
	}

}

namespace SBDropboxDataStorage
{
	/// <summary>
	/// Owns a list of file permissions: every item in FList is freed by Reset, and the list itself
	/// is freed in Destroy.
	/// </summary>
	public class TElDropboxSharedFilePermissions : TSBDisposableBase
	{
		public override void Destroy()
		{
			try
			{
				Reset();
				// FreeAndNil takes an object reference by ref, so the typed field goes through a
				// temporary and is assigned back, which leaves FList null.
				object Temp = FList;
				SBUtils.__Global.FreeAndNil(ref Temp);
				FList = (ArrayList)Temp;
			}
			finally
			{
				base.Destroy();
			}
		}
		
		public void Reset()
		{
			// Frees each permission before clearing the list, because the collection owns its
			// items and Clear alone would only drop the references.
			int LastIndex = FList.Count - 1;
			for (int i = 0; i <= LastIndex; i++)
			((TElDropboxSharedFilePermission)(FList[i])).Free();
			FList.Clear();
		}
		
		/// <summary>
		/// Replaces the contents with one permission per JSON object in the array. A null array
		/// leaves the collection empty, non-object entries are skipped, and entries whose load
		/// throws are dropped. For example, [obj, "x", failing obj, obj] yields Count 2.
		/// </summary>
		public void LoadFromJSON(TElJsonArray Obj)
		{
			
			TElDropboxSharedFilePermission aPerm = null;
			
			Reset();
			if (Obj == null) return;
			int LastIndex = Obj.Length - 1;
			for (int i = 0; i <= LastIndex; i++)
			{
				if (Obj[i] is TElJsonObject)
				{
					try
					{
						aPerm = new TElDropboxSharedFilePermission();
						aPerm.LoadFromJSON((TElJsonObject)(Obj[i]));
						FList.Add(aPerm);
					}
					catch (Exception)
					{
						// The partly loaded item is freed, and the exception is swallowed so the
						// remaining entries are still processed.
						object Temp = aPerm;
						SBUtils.__Global.FreeAndNil(ref Temp);
						aPerm = (TElDropboxSharedFilePermission)Temp;
					}
					
				}
				
			}
			
		}
		
		/// <summary>
		/// IndexerName exposes the indexer as Permissions instead of Item to languages that see
		/// indexers as named properties. An index outside 0..Count-1 throws from ArrayList.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Permissions")]
		public TElDropboxSharedFilePermission this[int Index]
		{
			get { return GetPermission(Index); }
		}

		public int Count
		{
			get { return GetCount(); }
		}

		protected internal ArrayList FList;
		protected internal TElDropboxSharedFilePermission GetPermission(int Index)
		{
			return (TElDropboxSharedFilePermission)(FList[Index]);
		}
		
		protected internal int GetCount()
		{
			return FList.Count;
		}
		
		public TElDropboxSharedFilePermissions()
		{
			// The list must exist before Reset, because Reset reads FList.Count.
			FList = new ArrayList();
			Reset();
		}
		
	}

}

namespace SBDropboxDataStorage
{
	/// <summary>
	/// Same ownership, reset and JSON loading rules as the file permissions collection, applied to
	/// folder permission items.
	/// </summary>
	public class TElDropboxSharedFolderPermissions : TSBDisposableBase
	{
		public override void Destroy()
		{
			try
			{
				Reset();
				object Temp = FList;
				SBUtils.__Global.FreeAndNil(ref Temp);
				FList = (ArrayList)Temp;
			}
			finally
			{
				base.Destroy();
			}
		}
		
		public void Reset()
		{
			int LastIndex = FList.Count - 1;
			for (int i = 0; i <= LastIndex; i++)
			((TElDropboxSharedFolderPermission)(FList[i])).Free();
			FList.Clear();
		}
		
		public void LoadFromJSON(TElJsonArray Obj)
		{
			
			TElDropboxSharedFolderPermission aPerm = null;
			
			Reset();
			if (Obj == null) return;
			// Entries that are not JSON objects or that fail to load are skipped, so Count can be
			// smaller than the array length.
			int LastIndex = Obj.Length - 1;
			for (int i = 0; i <= LastIndex; i++)
			{
				if (Obj[i] is TElJsonObject)
				{
					try
					{
						aPerm = new TElDropboxSharedFolderPermission();
						aPerm.LoadFromJSON((TElJsonObject)(Obj[i]));
						FList.Add(aPerm);
					}
					catch (Exception)
					{
						object Temp = aPerm;
						SBUtils.__Global.FreeAndNil(ref Temp);
						aPerm = (TElDropboxSharedFolderPermission)Temp;
					}
					
				}
				
			}
			
		}
		
		[System.Runtime.CompilerServices.IndexerName("Permissions")]
		public TElDropboxSharedFolderPermission this[int Index]
		{
			get { return GetPermission(Index); }
		}

		public int Count
		{
			get { return GetCount(); }
		}

		protected internal ArrayList FList;
		protected internal TElDropboxSharedFolderPermission GetPermission(int Index)
		{
			return (TElDropboxSharedFolderPermission)(FList[Index]);
		}
		
		protected internal int GetCount()
		{
			return FList.Count;
		}
		
		public TElDropboxSharedFolderPermissions()
		{
			FList = new ArrayList();
			Reset();
		}
		
	}

}

namespace SBDropboxDataStorage
{
	/// <summary>
	/// Same ownership and loading rules as the other permission collections, for user permission
	/// items.
	/// </summary>
	public class TElDropboxUserPermissions : TSBDisposableBase
	{
		public override void Destroy()
		{
			try
			{
				Reset();
				object Temp = FList;
				SBUtils.__Global.FreeAndNil(ref Temp);
				FList = (ArrayList)Temp;
			}
			finally
			{
				base.Destroy();
			}
		}
		
		public void Reset()
		{
			int LastIndex = FList.Count - 1;
			for (int i = 0; i <= LastIndex; i++)
			((TElDropboxUserPermission)(FList[i])).Free();
			FList.Clear();
		}
		
		public void LoadFromJSON(TElJsonArray Obj)
		{
			
			TElDropboxUserPermission aPerm = null;
			
			Reset();
			if (Obj == null) return;
			int LastIndex = Obj.Length - 1;
			for (int i = 0; i <= LastIndex; i++)
			{
				if (Obj[i] is TElJsonObject)
				{
					try
					{
						aPerm = new TElDropboxUserPermission();
						aPerm.LoadFromJSON((TElJsonObject)(Obj[i]));
						FList.Add(aPerm);
					}
					catch (Exception)
					{
						object Temp = aPerm;
						SBUtils.__Global.FreeAndNil(ref Temp);
						aPerm = (TElDropboxUserPermission)Temp;
					}
					
				}
				
			}
			
		}
		
		[System.Runtime.CompilerServices.IndexerName("Permissions")]
		public TElDropboxUserPermission this[int Index]
		{
			get { return GetPermission(Index); }
		}

		public int Count
		{
			get { return GetCount(); }
		}

		protected internal ArrayList FList;
		protected internal TElDropboxUserPermission GetPermission(int Index)
		{
			return (TElDropboxUserPermission)(FList[Index]);
		}
		
		protected internal int GetCount()
		{
			return FList.Count;
		}
		
		/// <summary>
		/// Reset is not called here. A new list has nothing to free anyway.
		/// </summary>
		public TElDropboxUserPermissions()
		{
			FList = new ArrayList();
		}
		
	}

}

namespace SBDropboxDataStorage
{
	/// <summary>
	/// Describes one user's membership on a shared object: access level, user identity,
	/// permissions, initials and the inherited flag. It owns its permissions collection.
	/// </summary>
	public class TElDropboxUserMembershipInfo : TSBDisposableBase
	{
		public override void Destroy()
		{
			try
			{
				// Reset runs first so the owned permission items are freed before their collection
				// is released.
				Reset();
				object Temp = FPermissions;
				SBUtils.__Global.FreeAndNil(ref Temp);
				FPermissions = (TElDropboxUserPermissions)Temp;
			}
			finally
			{
				base.Destroy();
			}
		}
		
		public void Reset()
		{
			// Reset clears the permission items inside the existing collection without replacing
			// it, so a reference taken from Permissions stays valid until Destroy.
			FAccessLevel = TSBDropboxObjectAccessLevel.alUnknown;
			FUserAccountID = "";
			FUserSameTeam = false;
			FUserTeamMemberID = "";
			FPermissions.Reset();
			FInitials = "";
			FIsInherited = false;
		}
		
		public void LoadFromJSON(TElJsonObject Obj)
		{
			
			string Tag = null;
			TElJsonObject Node = null;
			TElJsonArray Items = null;
			
			// Starting from Reset means any key missing from Obj leaves its default, not a value
			// from an earlier load.
			Reset();
			Node = Obj.GetObjectIfExists("access_type");
			if (Node != null)
			{
				Tag = Node.GetStringValue(".tag", "");
				// The access level is only taken from the access_type tag when that object exists;
				// otherwise it stays alUnknown.
				FAccessLevel = __Global.GQ(Tag);
			}
			
			Node = Obj.GetObjectIfExists("user");
			if (Node != null)
			{
				FUserAccountID = Node.GetStringValue("account_id", "");
				FUserSameTeam = Node.GetBooleanValue("same_team", false);
				FUserTeamMemberID = Node.GetStringValue("team_member_id", "");
			}
			
			Items = Obj.GetArrayIfExists("permissions");
			// Permissions are reloaded only when the array exists; otherwise the collection stays
			// empty from Reset.
			if (Items != null) FPermissions.LoadFromJSON(Items);
			FInitials = Obj.GetStringValue("initials", "");
			FIsInherited = Obj.GetBooleanValue("is_inherited", false);
		}
		
		public TSBDropboxObjectAccessLevel AccessLevel
		{
			get { return FAccessLevel; }
		}

		public string UserAccountID
		{
			get { return FUserAccountID; }
		}

		public bool UserSameTeam
		{
			get { return FUserSameTeam; }
		}

		public string UserTeamMemberID
		{
			get { return FUserTeamMemberID; }
		}

		/// <summary>
		/// Returns the owned collection, not a copy. It is freed by Destroy, so callers must not
		/// free it or use it afterwards.
		/// </summary>
		public TElDropboxUserPermissions Permissions
		{
			get { return FPermissions; }
		}

		public string Initials
		{
			get { return FInitials; }
		}

		public bool IsInherited
		{
			get { return FIsInherited; }
		}

		protected internal TSBDropboxObjectAccessLevel FAccessLevel;
		protected internal string FUserAccountID;
		protected internal bool FUserSameTeam;
		protected internal string FUserTeamMemberID;
		protected internal TElDropboxUserPermissions FPermissions;
		protected internal string FInitials;
		protected internal bool FIsInherited;
		public TElDropboxUserMembershipInfo()
		{
			// The permissions collection must be created before Reset, because Reset calls
			// FPermissions.Reset and would fail on a null field.
			FPermissions = new TElDropboxUserPermissions();
			Reset();
		}
		
	}

}
