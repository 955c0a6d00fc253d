/*
 * Holds metadata for Dropbox shared links and shared folders, parsed from JSON objects whose keys
 * match the field comments below, and forwards sharing operations to an owning
 * TElDropboxDataStorage. Each class keeps a reference to that storage, owns one nested helper
 * object that it creates in its constructor and frees in Destroy, and exposes the parsed values
 * through read-only properties. Reset puts fields back to their empty values, and LoadFromJSON
 * fills them from a response object. Exists asks the storage for a fresh copy by link or folder ID
 * and discards it, while Refresh asks the storage to reload this instance.
 */
using System;
using System.IO;

using SBDataStorage;
using SBStrUtils;
using SBStringList;

using SBBaseClasses;
using SBUtils;
using SBStrUtils;
using SBCustomCertStorage;
using SBDateUtils;
using SBDataBuffer;
using SBRDN;
using SBX509;
using SBConstants;
using SBJSON;
using SBBase64;
using SBASN1;
using SBASN1Tree;
using SBMessageDigest;
using SBCryptoProv;
using SBMD;
using SBSHA;
using SBHMAC;
using SBRSA;
using SBRC4;
using SBGrayCodes;
using SBIdnCodec;
using SBProgressHome;
using SBPEM;
using SBPBE;
using SBPEMKeyPair;
using SBPublicKeyCrypto;
using SBRandom;
using SBTwofish;
using SBBinaryTreeBase;
using SBOIDUtils;
using SBErrorCodes;
using SBECC;
using SBECCMath;
using SBHTTPUtils;
using SBJWK;
using SBHTTPHeadersParser;
using SBBlowfish;
using SBKeyContainerFormats;
using SBAES;
using SBURLUtils;
using SBCMSCustomConnection;
using SBHTTPSCommon;
using SBDES;
using SBDH;
using SBASN1Utils;
using SBHTTPClient;
using SBCRLCommon;
using SBDigestMachine;
using SBCMSUtils;
using SBHMACMethods;
using SBRijndael;
using SBCustomCryptoProvider;
using SBKeyContainerUtilsCommon;
using SBDSA;
using SBCustomDataStorage;
using SBLDAPDataStorage;
using SBTSPCommon;
using SBCAdES;
using SBSSLCommon;
using SBCMSTypedDataStreams;
using SBCMS;
using SBCertStorage;
using SBPGP;
using SBSecureBlackbox;
using SBIsoOid;
using SBKDF;
using SBCertValidation;
using SBCMSCommon;
using SBConnectionUtils;
using SBKeyContainerUtilsPriv;
using SBPrivateKeyContainerFormats;
using SBSHA2;
using SBBaseSecureBlackbox;
using SBPKCS8;
using SBPKCS12;
using SBKeyContainerFormats;
using SBCRL;
using SBCMSBuilder;
using SBBuiltInTime;
using SBOCSPCommon;
using SBBuiltInFileAccess;
using SBCertificateInternals;
using SBTSPClient;
using SBSMIME;
using SBCAdESProperties;
using SBPKCS11URI;
using SBOCSPClient;
using SBPKCS8Common;
using SBASN1Syntax;
using SBESSCommon;
using SBParallelHashAlgs;

namespace SBDropboxDataStorage
{
	/// <summary>
	/// Abstract base that adds an existence check and a reload on top of the generic data storage
	/// object.
	/// </summary>
	public abstract class TElDropboxDataStorageObject : TElCustomDataStorageObject
	{
		/// <summary>
		/// Implementations in this file return false instead of throwing when the lookup fails.
		/// </summary>
		public abstract bool Exists();
		public abstract void Refresh();
	}

	/// <summary>
	/// Cached metadata for one shared link; the link URL in FLink is the key every storage call
	/// uses.
	/// </summary>
	public class TElDropboxDataStorageSharedLink : TElDropboxDataStorageSharedObject
	{
		/// <summary>
		/// Storage that performs the network calls for Exists, Refresh, Read, Modify and Revoke; it
		/// is set by the constructor and not freed here.
		/// </summary>
		protected internal TElDropboxDataStorage FStorage = null;


		// shared items
		protected internal String FTag = null;

		// "url"
		protected internal String FLink = String.Empty;

		// name in Name field
		// "link_permissions"
		protected internal bool FCanRevoke = false;

		// "resolved_visibility"
		protected internal TSBDropboxSharedObjectVisibility FResolvedVisibility = TSBDropboxSharedObjectVisibility.sovUnknown;

		// "requested_visibility"
		protected internal TSBDropboxSharedObjectVisibility FRequestedVisibility = TSBDropboxSharedObjectVisibility.sovUnknown;

		// "revoke_failure_reason"
		protected internal TSBDropboxSharedObjectAccessFailureReason FRevokeFailureReason = TSBDropboxSharedObjectAccessFailureReason.afrUnknown;


		// file or folder
		// "client_modified"
		protected internal DateTime FClientModified = DateTime.MinValue;

		// "server_modified"
		protected internal DateTime FServerModified = DateTime.MinValue;

		// "rev"
		protected internal String FRevision = String.Empty;

		// "size"
		protected internal long FSize = -1;

		// "id"
		protected internal String FID = String.Empty;

		// "expires"
		protected internal DateTime FExpires = DateTime.MinValue;

		// "path_lower"
		protected internal String FPathLower = String.Empty;

		// "team_member_info"
		protected internal TElDropboxTeamMemberInfo FTeamMemberInfo = null;


		// shared folder
		// "content_owner_team_info"
		protected internal String FContentOwnerTeamID = String.Empty;

		/// <summary>
		/// Filled only from "content_owner_team_info", and left empty when that object is absent.
		/// </summary>
		protected internal String FContentOwnerTeamName = String.Empty;

		/// <summary>
		/// True when the loaded ".tag" was "folder"; a folder keeps the file-only fields at their
		/// reset values, for example Size stays -1.
		/// </summary>
		protected internal bool FFolder = false;


		/// <summary>
		/// The team member object must exist before Reset runs, because Reset calls its Reset
		/// method.
		/// </summary>
		public TElDropboxDataStorageSharedLink(TElDropboxDataStorage AStorage) : base()
		{
			FStorage = AStorage;
			FTeamMemberInfo = new TElDropboxTeamMemberInfo();
			Reset();
		}

		/// <summary>
		/// Reset goes first because it calls into FTeamMemberInfo, which is freed next; the finally
		/// block makes the base destructor run even if freeing throws.
		/// </summary>
		public override void Destroy()
		{
			try
			{
				Reset();
				object obj = FTeamMemberInfo;
				SBUtils.__Global.FreeAndNil(ref obj);
				FTeamMemberInfo = (TElDropboxTeamMemberInfo)obj;
			}
			finally
			{
				base.Destroy();
			}
		}

		/// <summary>
		/// FTag is not cleared here, so Tag keeps whatever LoadFromJSON last read.
		/// </summary>
		public void Reset()
		{
			FLink = String.Empty;
			FName = String.Empty;
			FCanRevoke = false;
			FResolvedVisibility = TSBDropboxSharedObjectVisibility.sovUnknown;
			FRequestedVisibility = TSBDropboxSharedObjectVisibility.sovUnknown;
			FRevokeFailureReason = TSBDropboxSharedObjectAccessFailureReason.afrUnknown;

			// Dates return to the value from EmptyDateTime, and Size to -1, which distinguishes
			// "not loaded" from a real zero-byte file.
			FClientModified = (SBDateUtils.__Global.EmptyDateTime());
			FServerModified = (SBDateUtils.__Global.EmptyDateTime());
			FRevision = String.Empty;
			FSize = ( - 1);
			FID = String.Empty;
			FExpires = (SBDateUtils.__Global.EmptyDateTime());
			FPathLower = String.Empty;

			// Clears the owned team member object in place instead of recreating it, so references
			// already handed out through TeamMemberInfo stay valid.
			FTeamMemberInfo.Reset();

			FContentOwnerTeamID = String.Empty;
			FContentOwnerTeamName = String.Empty;

			FFolder = false;
		}

		/// <summary>
		/// Starts from a reset state, so any key missing from Obj leaves its field at the empty
		/// value instead of the previous load.
		/// </summary>
		public void LoadFromJSON(TElJsonObject Obj)
		{
			Reset();

			FTag = Obj.GetStringValue(".tag", "");

			// Any tag other than "file" or "folder", including an empty one, stops here with every
			// field reset except FTag.
			if (!(SBStrUtils.__Global.StringEquals(FTag, "file")) && !(SBStrUtils.__Global.StringEquals(FTag, "folder")))
				return;

			FLink = Obj.GetStringValue("url", "");
			FName = Obj.GetStringValue("name", "");

			// The three enum fields are read only when "link_permissions" exists, and each one
			// only when its nested object has a non-empty ".tag"; otherwise it stays at its
			// Unknown value.
			TElJsonObject j = Obj.GetObjectIfExists("link_permissions");
			if (j != null)
			{
				FCanRevoke = j.GetBooleanValue("can_revoke", false);

				TElJsonObject k = j.GetObjectIfExists("resolved_visibility");
				if (k != null)
				{
					String r = k.GetStringValue(".tag", "");
					// For example, {"resolved_visibility": {".tag": ""}} leaves
					// FResolvedVisibility at sovUnknown rather than passing an empty string to the
					// converter.
					if (r != null && r.Length > 0)
						FResolvedVisibility = __Global.StrToSharedObjectVisibility(r);
				}

				k = j.GetObjectIfExists("requested_visibility");
				if (k != null)
				{
					String r = k.GetStringValue(".tag", "");
					if (r != null && r.Length > 0)
						FRequestedVisibility = __Global.StrToSharedObjectVisibility(r);
				}

				k = j.GetObjectIfExists("revoke_failure_reason");
				if (k != null)
				{
					String r = k.GetStringValue(".tag", "");
					if (r != null && r.Length > 0)
						FRevokeFailureReason = __Global.StrToSharedObjectAccessFailureReason(r);
				}
			}

			FID = Obj.GetStringValue("id", "");

			// An empty or absent "expires" keeps the reset value, so Expires can be compared
			// against the empty date to tell whether the link has an expiry.
			String value = Obj.GetStringValue("expires", "");
			if (value != null && value.Length > 0)
				FExpires = (SBDateUtils.__Global.ISO8601TimeToDateTime(value));

			FPathLower = Obj.GetStringValue("path_lower", "");

			// The team's ID and name sit one level deeper, under "team_info", than the member's
			// display name and member ID.
			j = Obj.GetObjectIfExists("team_member_info");

			if (j != null)
			{
				TElJsonObject k = j.GetObjectIfExists("team_info");
				if (k != null)
				{
					FTeamMemberInfo.FTeamID = k.GetStringValue("id", "");
					FTeamMemberInfo.FTeamName = k.GetStringValue("name", "");
				}
				FTeamMemberInfo.FDisplayName = j.GetStringValue("display_name", "");
				FTeamMemberInfo.FMemberID = j.GetStringValue("member_id", "");
			}

			j = Obj.GetObjectIfExists("content_owner_team_info");

			if (j != null)
			{
				FContentOwnerTeamID = j.GetStringValue("id", "");
				FContentOwnerTeamName = j.GetStringValue("name", "");
			}

			// Modification dates, revision and size are parsed only for files; by the time this
			// branch runs, the tag is known to be "file" or "folder".
			if (SBStrUtils.__Global.StringEquals(FTag, "file"))
			{
				FFolder = false;

				value = Obj.GetStringValue("client_modified", "");
				if (value != null && value.Length > 0)
					FClientModified = (SBDateUtils.__Global.ISO8601TimeToDateTime(value));
				// When "server_modified" is empty, the field is set back to the empty date
				// explicitly, which matches the value Reset already left there.
				value = Obj.GetStringValue("server_modified");
				if (value != null && value.Length > 0)
					FServerModified = (SBDateUtils.__Global.ISO8601TimeToDateTime(value));
				else
					FServerModified = (SBDateUtils.__Global.EmptyDateTime());
				FRevision = Obj.GetStringValue("rev");
				FSize = Obj.GetIntegerValue("size");
			}
			else
				FFolder = true;
		}

		/// <summary>
		/// Checks the link against the server by acquiring a separate shared link object and
		/// freeing it at once, so this instance's fields are not changed.
		/// </summary>
		public override bool Exists()
		{
			bool result = false;
			// An empty link skips the network call and yields false.
			if (FLink != null && FLink.Length > 0)
			{
				try
				{
					TElDropboxDataStorageSharedLink l = FStorage.AcquireSharedLink(FLink);
					try
					{
						// Any exception from the acquire call is swallowed below, so a network or
						// server error also reads as false.
						result = !(l == null);
					}
					finally
					{
						object obj = l;
						SBUtils.__Global.FreeAndNil(ref obj);
					}
				}
				catch (Exception)
				{ }
			}
			return result;
		}

		/// <summary>
		/// Passes this instance as the target, with empty sub-path and password, so the storage
		/// call can reload this object's metadata from the link URL.
		/// </summary>
		public override void Refresh() { FStorage.SharingGetSharedLinkMetadata(FLink, String.Empty, String.Empty, this); }

		/// <summary>
		/// Writes the link's content into the caller's stream; the stream stays owned by the
		/// caller.
		/// </summary>
		public void Read(Stream Stream) { FStorage.ReadSharedLink(FLink, Stream); }

		/// <summary>
		/// The sub-path and password are forwarded unchanged together with the link URL.
		/// </summary>
		public void Read(String SubPath, String Password, Stream Stream) { FStorage.ReadSharedLink(FLink, SubPath, Password, Stream); }

		/// <summary>
		/// All modify arguments go straight to the storage; this object's cached visibility and
		/// expiry are not updated here, and Refresh reloads them.
		/// </summary>
		public void Modify(TSBDropboxSharedObjectVisibility Visibility, String Password, DateTime Expires, bool RemoveExpiration) { FStorage.ModifySharedLink(FLink, Visibility, Password, Expires, RemoveExpiration); }

		/// <summary>
		/// Revokes by link URL; the cached fields, including Link, keep their values afterwards.
		/// </summary>
		public void Revoke() { FStorage.RevokeSharedLink(FLink); }

		public String Link { get { return FLink; } }

		public bool CanRevoke { get { return FCanRevoke; } }

		public TSBDropboxSharedObjectVisibility ResolvedVisibility { get { return FResolvedVisibility; } }

		public TSBDropboxSharedObjectVisibility RequestedVisibility { get { return FRequestedVisibility; } }

		public TSBDropboxSharedObjectAccessFailureReason RevokeFailureReason { get { return FRevokeFailureReason; } }

		public DateTime ClientModified { get { return FClientModified; } }

		public DateTime ServerModified { get { return FServerModified; } }

		public String Revision { get { return FRevision; } }

		public long Size { get { return FSize; } }

		public String ID { get { return FID; } }

		public DateTime Expires { get { return FExpires; } }

		public String PathLower { get { return FPathLower; } }

		public TElDropboxTeamMemberInfo TeamMemberInfo { get { return FTeamMemberInfo; } }

		public String ContentOwnerTeamID { get { return FContentOwnerTeamID; } }

		public String ContentOwnerTeamName { get { return FContentOwnerTeamName; } }

		public bool Folder { get { return FFolder; } }

		public String Tag { get { return FTag; } }
	}


	/// <summary>
	/// Cached metadata for one Dropbox shared folder; most operations are keyed by FSharedFolderID,
	/// while Share is keyed by the lower-case path.
	/// </summary>
	public class TElDropboxDataStorageSharedFolder : TElDropboxDataStorageSharedObject
	{
		/// <summary>
		/// Storage that performs every folder operation; it is set by the constructor and not freed
		/// here.
		/// </summary>
		protected internal TElDropboxDataStorage FStorage = null;


		// shared items

		// "access_type"

		protected internal TSBDropboxObjectAccessLevel FAccessLevel = TSBDropboxObjectAccessLevel.alUnknown;

		// "is_inside_team_folder"
		protected internal bool FIsInsideTeamFolder = false;

		// "is_team_folder"
		protected internal bool FIsTeamFolder = false;

		// "policy"
		// "acl_update_policy"
		protected internal TSBDropboxACLUpdatePolicy FAclUpdatePolicy = TSBDropboxACLUpdatePolicy.aupUnknown;

		// "shared_link_policy"
		protected internal TSBDropboxSharedLinkPolicy FSharedLinkPolicy = TSBDropboxSharedLinkPolicy.slpUnknown;

		// "member_policy"
		protected internal TSBDropboxObjectUserPolicy FMemberPolicy = TSBDropboxObjectUserPolicy.oupUnknown;

		// "resolved_member_policy"
		protected internal TSBDropboxObjectUserPolicy FResolvedMemberPolicy = TSBDropboxObjectUserPolicy.oupUnknown;

		// "preview_url"
		protected internal String FPreviewURL = String.Empty;

		// "shared_folder_id"
		protected internal String FSharedFolderID = String.Empty;

		// "time_invited"
		protected internal DateTime FTimeInvited = DateTime.MinValue;

		// "owner_team"
		// "id"
		protected internal String FOwnerTeamID = String.Empty;

		// "name"
		protected internal String FOwnerTeamName = String.Empty;

		// "parent_shared_folder_id"
		protected internal String FParentSharedFolderID = String.Empty;

		// "path_lower"
		protected internal String FPathLower = String.Empty;

		// "permissions"
		protected internal TElDropboxSharedFolderPermissions FPermissions = null;


		/// <summary>
		/// The permissions object is created before Reset because Reset calls its Reset method.
		/// </summary>
		public TElDropboxDataStorageSharedFolder(TElDropboxDataStorage AStorage) : base()
		{
			FStorage = AStorage;
			FPermissions = new TElDropboxSharedFolderPermissions();
			Reset();
		}

		/// <summary>
		/// Reset runs before FPermissions is freed because Reset calls into it; the finally block
		/// makes the base destructor run even if freeing throws.
		/// </summary>
		public override void Destroy()
		{
			try
			{
				Reset();
				object obj = FPermissions;
				SBUtils.__Global.FreeAndNil(ref obj);
				FPermissions = (TElDropboxSharedFolderPermissions)obj;
			}
			finally
			{
				base.Destroy();
			}
		}

		/// <summary>
		/// Clears the owned permissions object in place, so references obtained through Permissions
		/// remain the same object.
		/// </summary>
		public void Reset()
		{

			FAccessLevel = TSBDropboxObjectAccessLevel.alUnknown;
			FIsInsideTeamFolder = false;
			FIsTeamFolder = false;
			FAclUpdatePolicy = TSBDropboxACLUpdatePolicy.aupUnknown;
			FSharedLinkPolicy = TSBDropboxSharedLinkPolicy.slpUnknown;
			FMemberPolicy = TSBDropboxObjectUserPolicy.oupUnknown;
			FResolvedMemberPolicy = TSBDropboxObjectUserPolicy.oupUnknown;
			FPreviewURL = String.Empty;
			FSharedFolderID = String.Empty;
			FTimeInvited = (SBDateUtils.__Global.EmptyDateTime());
			FOwnerTeamID = String.Empty;
			FOwnerTeamName = String.Empty;
			FParentSharedFolderID = String.Empty;
			FPathLower = String.Empty;

			FPermissions.Reset();
		}

		/// <summary>
		/// Unlike the link's loader, this does not call Reset first, so a key that is absent from
		/// Obj leaves the field's current value in place.
		/// </summary>
		public void LoadFromJSON(TElJsonObject Obj)
		{
			TElJsonObject jsonObj = Obj.GetObjectIfExists("access_type");
			if (jsonObj != null)
			{
				String tag = jsonObj.GetStringValue(".tag", "");
				// The access level is converted even when the tag is empty, unlike the policy tags
				// below.
				FAccessLevel = __Global.StrToObjectAccessLevel(tag);
			}

			FIsInsideTeamFolder = Obj.GetBooleanValue("is_inside_team_folder", false);
			FIsTeamFolder = Obj.GetBooleanValue("is_team_folder", false);

			// Each policy enum is updated only when the "policy" object and its nested object
			// exist and carry a non-empty ".tag".
			jsonObj = Obj.GetObjectIfExists("policy");
			if (jsonObj != null)
			{
				TElJsonObject jsonObj2 = jsonObj.GetObjectIfExists("acl_update_policy");
				if (jsonObj2 != null)
				{
					String tag = jsonObj2.GetStringValue(".tag", "");
					if (tag != null && tag.Length > 0)
						FAclUpdatePolicy = __Global.StrToACLUpdatePolicy(tag);
				}

				jsonObj2 = jsonObj.GetObjectIfExists("shared_link_policy");
				if (jsonObj2 != null)
				{
					String tag = jsonObj2.GetStringValue(".tag", "");
					if (tag != null && tag.Length > 0)
						FSharedLinkPolicy = __Global.StrToSharedLinkPolicy(tag);
				}

				jsonObj2 = jsonObj.GetObjectIfExists("member_policy");
				if (jsonObj2 != null)
				{
					String tag = jsonObj2.GetStringValue(".tag", "");
					if (tag != null && tag.Length > 0)
						FMemberPolicy = __Global.StrToObjectUserPolicy(tag);
				}

				jsonObj2 = jsonObj.GetObjectIfExists("resolved_member_policy");
				if (jsonObj2 != null)
				{
					String tag = jsonObj2.GetStringValue(".tag", "");
					if (tag != null && tag.Length > 0)
						FResolvedMemberPolicy = __Global.StrToObjectUserPolicy(tag);
				}
			}

			FPreviewURL = Obj.GetStringValue("preview_url", "");
			FSharedFolderID = Obj.GetStringValue("shared_folder_id", "");

			// An empty or absent "time_invited" leaves FTimeInvited unchanged.
			String value = Obj.GetStringValue("time_invited", "");
			if (value != null && value.Length > 0)
				FTimeInvited = (SBDateUtils.__Global.ISO8601TimeToDateTime(value));

			// Owner team ID and name come from one nested object; if it is absent, both fields
			// keep their previous values.
			jsonObj = Obj.GetObjectIfExists("owner_team");
			if (jsonObj != null)
			{
				FOwnerTeamID = jsonObj.GetStringValue("id", "");
				FOwnerTeamName = jsonObj.GetStringValue("name", "");
			}

			FParentSharedFolderID = Obj.GetStringValue("parent_shared_folder_id", "");
			FPathLower = Obj.GetStringValue("path_lower", "");

			// Permissions are loaded only when the key holds an array; otherwise the owned
			// permissions object keeps its current contents.
			TElJsonArray jsonArray = Obj.GetArrayIfExists("permissions");
			if (jsonArray != null)
				FPermissions.LoadFromJSON(jsonArray);
		}

		/// <summary>
		/// Asks the storage for a separate copy of the folder by ID and frees it, so this
		/// instance's fields are not changed.
		/// </summary>
		public override bool Exists()
		{
			bool result = false;
			// A folder with no shared ID yields false without contacting the server.
			if (FSharedFolderID != null && FSharedFolderID.Length > 0)
			{
				try
				{
					TElDropboxDataStorageSharedFolder f = FStorage.AcquireSharedFolder(FSharedFolderID);
					try
					{
						// Any exception from the acquire call is caught below, so errors also read
						// as false.
						result = !(f == null);
					}
					finally
					{
						object obj = f;
						SBUtils.__Global.FreeAndNil(ref obj);
					}
				}
				catch (Exception)
				{ }
			}

			return result;
		}

		/// <summary>
		/// This guard and the identical one in the methods below raise the same error with the same
		/// code whenever the folder has no shared ID.
		/// </summary>
		public override void Refresh()
		{
			if (FSharedFolderID == null || FSharedFolderID.Length == 0)
				throw new EElDropboxDataStorageError(129088, "Folder is not shared");

			// Passes this instance as the target so the storage call can reload its fields by
			// shared folder ID.
			FStorage.SharingGetFolderMetadata(FSharedFolderID, (TElSet)new Object[0], this);
		}

		/// <summary>
		/// The user list, access level, message and quiet flag are passed unchanged to the storage
		/// call.
		/// </summary>
		public void InviteUsers(TElStringList Users, TSBDropboxObjectAccessLevel AccessLevel, String InvitationMessage, bool Quiet)
		{
			if (FSharedFolderID == null || FSharedFolderID.Length == 0)
				throw new EElDropboxDataStorageError(129088, "Folder is not shared");

			FStorage.InviteFolderUsers(FSharedFolderID, Users, AccessLevel, InvitationMessage, Quiet);
		}

		/// <summary>
		/// LeaveACopy is forwarded as given; cached permissions are not updated here.
		/// </summary>
		public void RemoveUser(String User, bool LeaveACopy)
		{
			if (FSharedFolderID == null || FSharedFolderID.Length == 0)
				throw new EElDropboxDataStorageError(129088, "Folder is not shared");

			FStorage.RemoveFolderUser(FSharedFolderID, User, LeaveACopy);
		}

		/// <summary>
		/// Changes one user's access level; call Refresh to see the result in Permissions.
		/// </summary>
		public void UpdateUser(String User, TSBDropboxObjectAccessLevel AccessLevel)
		{
			if (FSharedFolderID == null || FSharedFolderID.Length == 0)
				throw new EElDropboxDataStorageError(129088, "Folder is not shared");

			FStorage.UpdateFolderUser(FSharedFolderID, User, AccessLevel);
		}

		/// <summary>
		/// Sends all three policies in a single call; the cached policy fields keep their old
		/// values until the next load.
		/// </summary>
		public void UpdatePolicy(TSBDropboxObjectUserPolicy UserPolicy, TSBDropboxACLUpdatePolicy AclUpdatePolicy, TSBDropboxSharedLinkPolicy SharedLinkPolicy)
		{
			if (FSharedFolderID == null || FSharedFolderID.Length == 0)
				throw new EElDropboxDataStorageError(129088, "Folder is not shared");

			FStorage.UpdateFolderPolicy(FSharedFolderID, UserPolicy, AclUpdatePolicy, SharedLinkPolicy);
		}

		/// <summary>
		/// Works by path rather than ID and has no shared-ID guard; FSharedFolderID is passed by
		/// ref, so the storage call can write the new ID into it, which the ID-based methods then
		/// use.
		/// </summary>
		public void Share(TSBDropboxObjectUserPolicy UserPolicy, TSBDropboxACLUpdatePolicy AclUpdatePolicy, TSBDropboxSharedLinkPolicy SharedLinkPolicy)
		{
			FStorage.ShareFolder(FPathLower, UserPolicy, AclUpdatePolicy, SharedLinkPolicy, ref FSharedFolderID);
		}

		/// <summary>
		/// Unsharing does not clear FSharedFolderID, so later calls still pass the old ID.
		/// </summary>
		public void Unshare(bool LeaveACopy)
		{
			if (FSharedFolderID == null || FSharedFolderID.Length == 0)
				throw new EElDropboxDataStorageError(129088, "Folder is not shared");

			FStorage.UnshareFolder(FSharedFolderID, LeaveACopy);
		}

		/// <summary>
		/// Mount and Unmount send only the shared folder ID; the other cached fields are not
		/// consulted.
		/// </summary>
		public void Mount()
		{
			if (FSharedFolderID == null || FSharedFolderID.Length == 0)
				throw new EElDropboxDataStorageError(129088, "Folder is not shared");

			FStorage.MountFolder(FSharedFolderID);
		}

		public void Unmount()
		{
			if (FSharedFolderID == null || FSharedFolderID.Length == 0)
				throw new EElDropboxDataStorageError(129088, "Folder is not shared");

			FStorage.UnmountFolder(FSharedFolderID);
		}

		/// <summary>
		/// LeaveACopy is forwarded unchanged, as in Unshare and RemoveUser.
		/// </summary>
		public void RelinquishAccess(bool LeaveACopy)
		{
			if (FSharedFolderID == null || FSharedFolderID.Length == 0)
				throw new EElDropboxDataStorageError(129088, "Folder is not shared");

			FStorage.RelinquishFolderAccess(FSharedFolderID, LeaveACopy);
		}

		public TSBDropboxObjectAccessLevel AccessLevel { get { return FAccessLevel; } }

		public bool IsInsideTeamFolder { get { return FIsInsideTeamFolder; } }

		public bool IsTeamFolder { get { return FIsTeamFolder; } }

		public TSBDropboxACLUpdatePolicy AclUpdatePolicy { get { return FAclUpdatePolicy; } }

		public TSBDropboxSharedLinkPolicy SharedLinkPolicy { get { return FSharedLinkPolicy; } }

		public TSBDropboxObjectUserPolicy MemberPolicy { get { return FMemberPolicy; } }

		public TSBDropboxObjectUserPolicy ResolvedMemberPolicy { get { return FResolvedMemberPolicy; } }

		public String PreviewURL { get { return FPreviewURL; } }

		public String SharedFolderID { get { return FSharedFolderID; } }

		public DateTime TimeInvited { get { return FTimeInvited; } }

		public String OwnerTeamID { get { return FOwnerTeamID; } }

		public String OwnerTeamName { get { return FOwnerTeamName; } }

		public String ParentSharedFolderID { get { return FParentSharedFolderID; } }

		public String PathLower { get { return FPathLower; } }

		/// <summary>
		/// Returns the owned object itself, which stays valid until Destroy frees it.
		/// </summary>
		public TElDropboxSharedFolderPermissions Permissions { get { return FPermissions; } }
	}
}
