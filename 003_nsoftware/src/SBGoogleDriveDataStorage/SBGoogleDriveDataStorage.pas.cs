/*
 * Holds the account-level details of a Google Drive storage: display name, permission ID, user,
 * storage quota, maximum upload size and the team-drive flag. Load fills the object from a
 * "drive#about" JSON object, and Refresh asks the owning storage's AboutGet to fill this same
 * instance again. The user and quota child objects are created in the constructor, owned by this
 * object and freed in Destroy. Name and PermissionID are copied from the user after every load, so
 * they always follow the user's values.
 */
namespace SBGoogleDriveDataStorage
{
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElGoogleDriveAccountInfo : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Back-reference used only by Refresh. It is not owned: Destroy sets it to null without
		/// freeing it.
		/// </summary>
		protected internal TElGoogleDriveDataStorage FStorage;

		protected internal string FName;

		protected internal string FPermissionID;

		protected internal TElGoogleDriveUser FUser;

		protected internal TElGoogleDriveStorageQuota FStorageQuota;

		protected internal long FMaxUploadSize;

		protected internal bool FCanCreateTeamDrives;

		/// <summary>
		/// The quota getters read the owned quota object, which exists from construction until
		/// Destroy.
		/// </summary>
		protected internal long GetQuotaLimit()
		{
			return FStorageQuota.Limit;
		}

		protected internal long GetQuotaUsage()
		{
			return FStorageQuota.Usage;
		}

		protected internal long GetQuotaUsageInDrive()
		{
			return FStorageQuota.UsageInDrive;
		}

		protected internal long GetQuotaUsageInDriveTrash()
		{
			return FStorageQuota.UsageInDriveTrash;
		}

		/// <summary>
		/// Children are cleared in place rather than recreated, so references handed out through
		/// User stay valid.
		/// </summary>
		protected internal void Clear()
		{
			FName = SBStrUtils.__Global.EmptyString;
			FPermissionID = SBStrUtils.__Global.EmptyString;
			FStorageQuota.Clear();
			FUser.Clear();
			FMaxUploadSize = 0;
			FCanCreateTeamDrives = false;
		}

		/// <summary>
		/// With Update false, all fields are reset first, so keys missing from Data end at their
		/// defaults. With Update true, each getter falls back to the current field value, so
		/// missing keys keep old values. For example, an update whose JSON lacks maxUploadSize
		/// leaves FMaxUploadSize unchanged.
		/// </summary>
		protected internal void Load(SBJSON.TElJsonObject Data, bool Update)
		{
			// Debug output runs only when a dumper exists and its level is nonzero; it writes the
			// whole JSON text.
			if (!(SBDumper.__Global.Dumper == null) && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveAccountInfo", "Load", "Data: " + Data.Text);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveAccountInfo", "Load", "Update: " + SBUtils.__Global.SBBoolToStr(Update));
			}
			if (!Update)
			{
				Clear();
			}
			// A missing or empty kind is accepted. Any other kind throws, but in a full load this
			// happens after Clear, so the object is left cleared.
			string text = Data.GetStringValue("kind", SBStrUtils.__Global.EmptyString);
			if (!SBStrUtils.__Global.StringIsEmpty(text) && !SBStrUtils.__Global.StringEquals(text, "drive#about"))
			{
				EElGoogleDriveDataStorageError ex = new EElGoogleDriveDataStorageError(129067, "Unexpected object kind: {0}; expected: {1}", text, "drive#about");
				throw ex;
			}
			// In update mode, a missing storageQuota object keeps the previous quota values.
			SBJSON.TElJsonObject objectIfExists = Data.GetObjectIfExists("storageQuota");
			if (objectIfExists != null)
			{
				FStorageQuota.Load(objectIfExists, Update);
			}
			else if (!Update)
			{
				FStorageQuota.Clear();
			}
			FMaxUploadSize = Data.GetIntegerValue("maxUploadSize", FMaxUploadSize);
			FCanCreateTeamDrives = Data.GetBooleanValue("canCreateTeamDrives", FCanCreateTeamDrives);
			objectIfExists = Data.GetObjectIfExists("user");
			if (objectIfExists != null)
			{
				FUser.Load(objectIfExists, Update);
			}
			else if (!Update)
			{
				FUser.Clear();
			}
			// Name and PermissionID are read after the user is loaded, so in update mode they take
			// the user's old or new values.
			FName = FUser.DisplayName;
			FPermissionID = FUser.PermissionID;
		}

		public TElGoogleDriveAccountInfo(TElGoogleDriveDataStorage AStorage)
		{
			// The children must exist before Clear runs, because Clear calls their Clear methods.
			TElGoogleDriveAccountInfo tElGoogleDriveAccountInfo = this;
			FStorage = AStorage;
			FUser = new TElGoogleDriveUser();
			FStorageQuota = new TElGoogleDriveStorageQuota();
			tElGoogleDriveAccountInfo.Clear();
		}

		public override void Destroy()
		{
			object obj = FUser;
			SBUtils.__Global.FreeAndNil(ref obj);
			FUser = (TElGoogleDriveUser)obj;
			obj = FStorageQuota;
			SBUtils.__Global.FreeAndNil(ref obj);
			FStorageQuota = (TElGoogleDriveStorageQuota)obj;
			FStorage = null;
			base.Destroy();
		}

		/// <summary>
		/// Throws if no storage is attached. Otherwise this instance is passed as the target, so
		/// AboutGet's result lands in this object rather than in a new one.
		/// </summary>
		public void Refresh()
		{
			if (FStorage == null)
			{
				EElGoogleDriveDataStorageError ex = new EElGoogleDriveDataStorageError(129043, "Google Drive data storage not found");
				throw ex;
			}
			FStorage.AboutGet(SBStrUtils.__Global.EmptyString, this);
		}

		public string Name => FName;

		public string PermissionID => FPermissionID;

		public long QuotaLimit
		{
			get
			{
				TElGoogleDriveAccountInfo tElGoogleDriveAccountInfo = this;
				return tElGoogleDriveAccountInfo.GetQuotaLimit();
			}
		}

		public long QuotaUsage
		{
			get
			{
				TElGoogleDriveAccountInfo tElGoogleDriveAccountInfo = this;
				return tElGoogleDriveAccountInfo.GetQuotaUsage();
			}
		}

		public long QuotaUsageInDrive
		{
			get
			{
				TElGoogleDriveAccountInfo tElGoogleDriveAccountInfo = this;
				return tElGoogleDriveAccountInfo.GetQuotaUsageInDrive();
			}
		}

		public long QuotaUsageInDriveTrash
		{
			get
			{
				TElGoogleDriveAccountInfo tElGoogleDriveAccountInfo = this;
				return tElGoogleDriveAccountInfo.GetQuotaUsageInDriveTrash();
			}
		}

		public TElGoogleDriveUser User => FUser;

		public long MaxUploadSize => FMaxUploadSize;

		public bool CanCreateTeamDrives => FCanCreateTeamDrives;
	}
}
