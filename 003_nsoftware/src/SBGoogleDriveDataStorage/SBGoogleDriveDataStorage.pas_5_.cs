/*
 * Models one sharing permission on a storage object: ID, display name, photo link, role, scope
 * (the JSON "type"), email, domain and the file-discovery flag. Load fills it from a
 * "drive#permission" JSON object, in full or update mode. Changing Role, TransferOwnership,
 * Refresh and Delete all go through the owner's storage, with the owner ID and this permission's
 * ID. PermissionSet and PermissionGet receive this instance, so the results come back into these
 * fields rather than being set locally. Clone copies every field onto a new permission with the
 * same owner.
 */
namespace SBGoogleDriveDataStorage
{
	public class TElGoogleDrivePermission : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FID;

		protected internal string FName;

		protected internal TElGoogleDriveDataStorageObject FOwner;

		protected internal string FPhotoLink;

		protected internal TSBGoogleDriveUserRole FRole;

		protected internal TSBGoogleDrivePermissionScope FScope;

		protected internal string FEmailAddress;

		protected internal string FDomain;

		protected internal bool FAllowFileDiscovery;

		/// <summary>
		/// Copies every field except the owner.
		/// </summary>
		protected internal void Assign(TElGoogleDrivePermission Source)
		{
			FScope = Source.FScope;
			FID = Source.FID;
			FName = Source.FName;
			FPhotoLink = Source.FPhotoLink;
			FRole = Source.FRole;
			FEmailAddress = Source.FEmailAddress;
			FDomain = Source.FDomain;
			FAllowFileDiscovery = Source.FAllowFileDiscovery;
		}

		protected internal void Clear()
		{
			FID = SBStrUtils.__Global.EmptyString;
			FName = SBStrUtils.__Global.EmptyString;
			FPhotoLink = SBStrUtils.__Global.EmptyString;
			FRole = TSBGoogleDriveUserRole.gdurReader;
			FScope = TSBGoogleDrivePermissionScope.gdpsUser;
			FEmailAddress = SBStrUtils.__Global.EmptyString;
			FDomain = SBStrUtils.__Global.EmptyString;
			FAllowFileDiscovery = false;
		}

		/// <summary>
		/// Throws once the permission is detached, for example after Delete.
		/// </summary>
		protected internal TElGoogleDriveDataStorage GetStorage()
		{
			if (FOwner == null)
			{
				EElGoogleDriveDataStorageError ex = new EElGoogleDriveDataStorageError(129043, "Google Drive data storage not found");
				throw ex;
			}
			return FOwner.GetStorage();
		}

		/// <summary>
		/// Same update rule as elsewhere: with Update false the object is cleared first. Every
		/// getter falls back to the current value, so a partial update keeps the fields it lacks.
		/// </summary>
		protected internal void Load(SBJSON.TElJsonObject Data, bool Update)
		{
			TElGoogleDrivePermission tElGoogleDrivePermission = this;
			if (!(SBDumper.__Global.Dumper == null) && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, tElGoogleDrivePermission.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDrivePermission", "Load", "Data: " + Data.Text);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, tElGoogleDrivePermission.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDrivePermission", "Load", "Update: " + SBUtils.__Global.SBBoolToStr(Update));
			}
			if (!Update)
			{
				tElGoogleDrivePermission.Clear();
			}
			string text = Data.GetStringValue("kind", SBStrUtils.__Global.EmptyString);
			if (!SBStrUtils.__Global.StringIsEmpty(text) && !SBStrUtils.__Global.StringEquals(text, "drive#permission", true))
			{
				EElGoogleDriveDataStorageError ex = new EElGoogleDriveDataStorageError(129067, "Unexpected object kind: {0}; expected: {1}", text, "drive#permission");
				throw ex;
			}
			FID = Data.GetStringValue("id", FID);
			FName = Data.GetStringValue("displayName", FName);
			FPhotoLink = Data.GetStringValue("photoLink", FPhotoLink);
			FEmailAddress = Data.GetStringValue("emailAddress", FEmailAddress);
			FDomain = Data.GetStringValue("domain", FDomain);
			FAllowFileDiscovery = Data.GetBooleanValue("allowFileDiscovery", FAllowFileDiscovery);
			// The current value is the fallback for the conversion. So a missing or empty type
			// keeps FScope, which is gdpsUser after Clear, and a missing role likewise keeps
			// FRole.
			FScope = __Global.StringToPermissionScope(Data.GetStringValue("type", SBStrUtils.__Global.EmptyString), FScope);
			FRole = __Global.StringToUserRole(Data.GetStringValue("role", SBStrUtils.__Global.EmptyString), FRole);
		}

		/// <summary>
		/// Setting the current role sends no request. FRole is not assigned locally: PermissionSet
		/// receives this object to update it.
		/// </summary>
		protected internal void SetRole(TSBGoogleDriveUserRole Value)
		{
			TElGoogleDrivePermission tElGoogleDrivePermission = this;
			if ((int)FRole != (int)Value)
			{
				tElGoogleDrivePermission.GetStorage().PermissionSet(FOwner.ID, FID, Value, true, false, SBStrUtils.__Global.EmptyString, this);
			}
		}

		public TElGoogleDrivePermission(TElGoogleDriveDataStorageObject AOwner)
		{
			FOwner = AOwner;
			FID = SBStrUtils.__Global.EmptyString;
			FName = SBStrUtils.__Global.EmptyString;
			FPhotoLink = SBStrUtils.__Global.EmptyString;
			FRole = TSBGoogleDriveUserRole.gdurReader;
			FScope = TSBGoogleDrivePermissionScope.gdpsUser;
			FEmailAddress = SBStrUtils.__Global.EmptyString;
			FDomain = SBStrUtils.__Global.EmptyString;
			FAllowFileDiscovery = false;
		}

		/// <summary>
		/// Only the strings are released. The owner reference is left as is.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FID);
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseString(ref FPhotoLink);
			SBUtils.__Global.ReleaseString(ref FEmailAddress);
			SBUtils.__Global.ReleaseString(ref FDomain);
			base.Destroy();
		}

		public TElGoogleDrivePermission Clone()
		{
			TElGoogleDrivePermission tElGoogleDrivePermission = new TElGoogleDrivePermission(FOwner);
			tElGoogleDrivePermission.Assign(this);
			return tElGoogleDrivePermission;
		}

		/// <summary>
		/// Removes the permission remotely first, then from the owner's Permissions list, then
		/// detaches it. If the remote call throws, the list and the owner are unchanged.
		/// </summary>
		public void Delete()
		{
			TElGoogleDrivePermission tElGoogleDrivePermission = this;
			tElGoogleDrivePermission.GetStorage().PermissionDelete(FOwner.ID, FID);
			FOwner.Permissions.FList.Remove(tElGoogleDrivePermission);
			FOwner = null;
		}

		public void Refresh()
		{
			TElGoogleDrivePermission tElGoogleDrivePermission = this;
			// The requested fields are the keys that Load reads.
			tElGoogleDrivePermission.GetStorage().PermissionGet(FOwner.ID, FID, "domain,emailAddress,id,kind,displayName,photoLink,role,type,allowFileDiscovery", tElGoogleDrivePermission);
		}

		/// <summary>
		/// Calls PermissionSet with the owner role and a second true flag; SetRole passes false
		/// there. The result is written back into this object.
		/// </summary>
		public void TransferOwnership()
		{
			TElGoogleDrivePermission tElGoogleDrivePermission = this;
			tElGoogleDrivePermission.GetStorage().PermissionSet(FOwner.ID, FID, TSBGoogleDriveUserRole.gdurOwner, true, true, SBStrUtils.__Global.EmptyString, tElGoogleDrivePermission);
		}

		public string ID => FID;

		public string Name => FName;

		public TElGoogleDriveDataStorageObject Owner => FOwner;

		public string PhotoLink => FPhotoLink;

		public TSBGoogleDriveUserRole Role
		{
			get
			{
				return FRole;
			}
			set
			{
				TElGoogleDrivePermission tElGoogleDrivePermission = this;
				tElGoogleDrivePermission.SetRole(value);
			}
		}

		public TSBGoogleDrivePermissionScope Scope => FScope;

		public string EmailAddress => FEmailAddress;

		public string Domain => FDomain;

		public bool AllowFileDiscovery => FAllowFileDiscovery;
	}
}
