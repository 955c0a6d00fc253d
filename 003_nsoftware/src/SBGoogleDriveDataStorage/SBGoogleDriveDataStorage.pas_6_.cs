/*
 * Holds an owned list of permissions for one storage object, filled by Refresh from the storage's
 * PermissionList in a single request. Load replaces the contents each time instead of appending.
 * Unlike the comments collection, this list is not loaded lazily: FList stays null until Refresh,
 * Load or Assign from a loaded source runs. Count, the indexer and Add use FList directly, so one
 * of those must run first. Add creates the permission on the server and appends the returned
 * object. Permissions remove themselves from this list in their own Delete.
 */
using System;
using System.Collections;

namespace SBGoogleDriveDataStorage
{
	public class TElGoogleDrivePermissions : SBBaseClasses.TSBDisposableBase
	{
		protected internal ArrayList FList;

		protected internal TElGoogleDriveDataStorageObject FOwner;

		/// <summary>
		/// Makes a deep copy through Clone. If Source was never loaded, FList here ends null.
		/// </summary>
		protected internal void Assign(TElGoogleDrivePermissions Source)
		{
			TElGoogleDrivePermissions tElGoogleDrivePermissions = this;
			tElGoogleDrivePermissions.Clear();
			if (Source.FList != null)
			{
				FList = new ArrayList();
				// Visits indices 0 to Count-1. For example, a count of 2 gives num 1, raised to 2,
				// so the loop visits 0 and 1.
				int num = Source.FList.Count - 1;
				int num2 = 0;
				if (num2 <= num)
				{
					num++;
					do
					{
						FList.Add(((TElGoogleDrivePermission)Source.FList[num2]).Clone());
						num2++;
					}
					while (num2 != num);
				}
			}
		}

		/// <summary>
		/// Frees each permission and then the list, leaving FList null.
		/// </summary>
		protected internal void Clear()
		{
			if (FList == null)
			{
				return;
			}
			if (FList.Count > 0)
			{
				int num = FList.Count - 1;
				int num2 = 0;
				if (num2 <= num)
				{
					num++;
					do
					{
						TElGoogleDrivePermission tElGoogleDrivePermission = (TElGoogleDrivePermission)FList[num2];
						FList[num2] = null;
						object obj = tElGoogleDrivePermission;
						SBUtils.__Global.FreeAndNil(ref obj);
						tElGoogleDrivePermission = (TElGoogleDrivePermission)obj;
						num2++;
					}
					while (num2 != num);
				}
			}
			object obj2 = FList;
			SBUtils.__Global.FreeAndNil(ref obj2);
			FList = (ArrayList)obj2;
		}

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
		/// Always replaces the list. A null Data still leaves an empty, non-null list, so Count
		/// then returns 0.
		/// </summary>
		protected internal void Load(SBJSON.TElJsonObject Data)
		{
			TElGoogleDrivePermissions tElGoogleDrivePermissions = this;
			tElGoogleDrivePermissions.Clear();
			FList = new ArrayList();
			if (Data == null)
			{
				return;
			}
			string text = Data.GetStringValue("kind", SBStrUtils.__Global.EmptyString);
			if (!SBStrUtils.__Global.StringIsEmpty(text) && !SBStrUtils.__Global.StringEquals(text, "drive#permissionList", true))
			{
				EElGoogleDriveDataStorageError ex = new EElGoogleDriveDataStorageError(129067, "Unexpected object kind: {0}; expected: {1}", text, "drive#permissionList");
				throw ex;
			}
			SBUtils.__Global.ReleaseString(ref text);
			// A missing or empty permissions array leaves the new list empty.
			SBJSON.TElJsonArray arrayIfExists = Data.GetArrayIfExists("permissions");
			if (arrayIfExists == null || arrayIfExists.Length == 0)
			{
				return;
			}
			int length = arrayIfExists.Length - 1;
			int num2 = 0;
			if (num2 > length)
			{
				return;
			}
			length++;
			while (true)
			{
				// Array entries that are not JSON objects are skipped.
				SBJSON.TElJsonObject objectIfExists = arrayIfExists.GetObjectIfExists(num2);
				if (objectIfExists != null)
				{
					// If one entry fails to load, only that new permission is freed. Entries added
					// before it stay, and the exception propagates.
					TElGoogleDrivePermission tElGoogleDrivePermission = new TElGoogleDrivePermission(FOwner);
					try
					{
						tElGoogleDrivePermission.Load(objectIfExists, false);
						FList.Add(tElGoogleDrivePermission);
					}
					catch (Exception)
					{
						object obj2 = tElGoogleDrivePermission;
						SBUtils.__Global.FreeAndNil(ref obj2);
						tElGoogleDrivePermission = (TElGoogleDrivePermission)obj2;
						throw;
					}
				}
				num2++;
				if (num2 == length)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Reads FList directly, with no lazy Refresh.
		/// </summary>
		protected internal int GetCount()
		{
			return FList.Count;
		}

		protected internal TElGoogleDrivePermission GetItem(int Index)
		{
			return (TElGoogleDrivePermission)FList[Index];
		}

		public TElGoogleDrivePermissions(TElGoogleDriveDataStorageObject AOwner)
		{
			FOwner = AOwner;
		}

		public override void Destroy()
		{
			TElGoogleDrivePermissions tElGoogleDrivePermissions = this;
			tElGoogleDrivePermissions.Clear();
			base.Destroy();
		}

		/// <summary>
		/// The server call is made before anything touches FList. The new permission is then
		/// appended, so FList must already exist. The field list matches the one PermissionGet and
		/// Refresh use. Returns the new item's index.
		/// </summary>
		public int Add(TSBGoogleDriveUserRole Role, TSBGoogleDrivePermissionScope AccountType, bool AllowFileDiscovery, string Domain, string EmailAddress, bool SendNotificationEMails, string EMailMessage)
		{
			TElGoogleDrivePermissions tElGoogleDrivePermissions = this;
			int result = -1;
			SBJSON.TElJsonObject tElJsonObject = tElGoogleDrivePermissions.GetStorage().PermissionCreate(FOwner.ID, Role, AccountType, AllowFileDiscovery, Domain, EmailAddress, EMailMessage, SendNotificationEMails, "domain,emailAddress,id,kind,displayName,photoLink,role,type,allowFileDiscovery");
			try
			{
				TElGoogleDrivePermission tElGoogleDrivePermission = new TElGoogleDrivePermission(FOwner);
				try
				{
					tElGoogleDrivePermission.Load(tElJsonObject, false);
				}
				catch (Exception)
				{
					// A permission that fails to load is freed and never added.
					object obj = tElGoogleDrivePermission;
					SBUtils.__Global.FreeAndNil(ref obj);
					tElGoogleDrivePermission = (TElGoogleDrivePermission)obj;
					throw;
				}
				result = FList.Add(tElGoogleDrivePermission);
			}
			finally
			{
				// The response JSON is freed in every case.
				object obj = tElJsonObject;
				SBUtils.__Global.FreeAndNil(ref obj);
				tElJsonObject = (SBJSON.TElJsonObject)obj;
			}
			return result;
		}

		/// <summary>
		/// Fetches in one request with no paging. Load then discards the previous items and
		/// rebuilds the list.
		/// </summary>
		public void Refresh()
		{
			TElGoogleDrivePermissions tElGoogleDrivePermissions = this;
			SBJSON.TElJsonObject tElJsonObject = tElGoogleDrivePermissions.GetStorage().PermissionList(FOwner.ID, "kind,permissions(domain,emailAddress,id,kind,displayName,photoLink,role,type,allowFileDiscovery)");
			try
			{
				tElGoogleDrivePermissions.Load(tElJsonObject);
			}
			finally
			{
				object obj = tElJsonObject;
				SBUtils.__Global.FreeAndNil(ref obj);
				tElJsonObject = (SBJSON.TElJsonObject)obj;
			}
		}

		public int Count
		{
			get
			{
				TElGoogleDrivePermissions tElGoogleDrivePermissions = this;
				return tElGoogleDrivePermissions.GetCount();
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElGoogleDrivePermission this[int Index]
		{
			get
			{
				TElGoogleDrivePermissions tElGoogleDrivePermissions = this;
				return tElGoogleDrivePermissions.GetItem(Index);
			}
		}

		public TElGoogleDriveDataStorageObject Owner => FOwner;
	}
}
