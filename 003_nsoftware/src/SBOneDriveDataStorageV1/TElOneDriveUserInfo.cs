/*
 * Holds one user's profile: ID, name parts, gender, locale, link and update time. Load fills it
 * from a JSON object. Refresh asks the owning TElOneDriveDataStorageV1 to fetch the user again by
 * ID, passing this instance to UserGet. A new instance starts with empty strings and the empty
 * date. Clear resets every field except the ID, which keeps Refresh pointed at the same user.
 * Clone gives a copy bound to the same storage.
 */
using System;
using SBJSON;
using SBTypes;

namespace SBOneDriveDataStorageV1
{
	[PopulateAsyncMethods(true)]
	public class TElOneDriveUserInfo : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FFirstName, FGender, FID, FLastName, FLink, FLocale, FName;
		protected internal TElOneDriveDataStorageV1 FStorage;
		protected internal DateTime FUpdatedTime;
		
		protected internal TElOneDriveDataStorageV1 GetStorage()
		{
			// Refresh goes through this guard, so an instance built with a null storage fails with
			// 129043 instead of a NullReferenceException.
			if (FStorage == null) throw new EElOneDriveDataStorageError(129043, "OneDrive data storage not found");
			return FStorage;
		}
		
		protected internal void Load(TElJsonObject Data)
		{
			// Clearing first means fields missing from Data end up empty instead of keeping values
			// from an earlier load.
			Clear();
			FID = Data.GetStringValue("id", SBStrUtils.__Global.EmptyString);
			// An absent or empty "id" is rejected with 129078. The instance is then left cleared,
			// with an empty ID.
			if (SBStrUtils.__Global.StringIsEmpty(FID)) throw new EElOneDriveDataStorageError(129078, "No object ID specified");
			FName = Data.GetStringValue("name", SBStrUtils.__Global.EmptyString);
			FFirstName = Data.GetStringValue("first_name", SBStrUtils.__Global.EmptyString);
			FLastName = Data.GetStringValue("last_name", SBStrUtils.__Global.EmptyString);
			FGender = Data.GetStringValue("gender", SBStrUtils.__Global.EmptyString);
			FLocale = Data.GetStringValue("locale", SBStrUtils.__Global.EmptyString);
			FLink = Data.GetStringValue("link", SBStrUtils.__Global.EmptyString);
			// The updated_time text goes through __Global.O, which writes FUpdatedTime through its
			// out parameter.
			__Global.O(Data.GetStringValue("updated_time", SBStrUtils.__Global.EmptyString), out FUpdatedTime);
		}
		
		public TElOneDriveUserInfo(TElOneDriveDataStorageV1 AStorage) : base()
		{
			FStorage = AStorage;
			FFirstName = SBStrUtils.__Global.EmptyString;
			FGender = SBStrUtils.__Global.EmptyString;
			FID = SBStrUtils.__Global.EmptyString;
			FLastName = SBStrUtils.__Global.EmptyString;
			FLink = SBStrUtils.__Global.EmptyString;
			FLocale = SBStrUtils.__Global.EmptyString;
			FName = SBStrUtils.__Global.EmptyString;
			FUpdatedTime = SBDateUtils.__Global.EmptyDateTime();
		}
		
		public override void Destroy()
		{
			// Each string field is released before the base Destroy runs.
			SBUtils.__Global.ReleaseString(ref FFirstName);
			SBUtils.__Global.ReleaseString(ref FGender);
			SBUtils.__Global.ReleaseString(ref FID);
			SBUtils.__Global.ReleaseString(ref FLastName);
			SBUtils.__Global.ReleaseString(ref FLink);
			SBUtils.__Global.ReleaseString(ref FLocale);
			SBUtils.__Global.ReleaseString(ref FName);
			base.Destroy();
		}
		
		public void Assign(TElOneDriveUserInfo Source)
		{
			// The check fails only for a null Source, so Assign(null) leaves every field
			// unchanged. FStorage is never copied.
			if (Source is TElOneDriveUserInfo)
			{
				FFirstName = Source.FFirstName;
				FGender = Source.FGender;
				FID = Source.FID;
				FLastName = Source.FLastName;
				FLink = Source.FLink;
				FLocale = Source.FLocale;
				FName = Source.FName;
				FUpdatedTime = Source.FUpdatedTime;
			}
		}
		
		public void Clear()
		{
			// FID is deliberately not reset here, so Refresh after Clear still asks for the same
			// user.
			FFirstName = SBStrUtils.__Global.EmptyString;
			FGender = SBStrUtils.__Global.EmptyString;
			FLastName = SBStrUtils.__Global.EmptyString;
			FLink = SBStrUtils.__Global.EmptyString;
			FLocale = SBStrUtils.__Global.EmptyString;
			FName = SBStrUtils.__Global.EmptyString;
			FUpdatedTime = SBDateUtils.__Global.EmptyDateTime();
		}
		
		public TElOneDriveUserInfo Clone()
		{
			// The clone shares the same storage reference, and its fields are then copied through
			// Assign.
			TElOneDriveUserInfo res = new TElOneDriveUserInfo(FStorage);
			res.Assign(this);
			return res;
		}
		
		public void Refresh()
		{
			// An empty ID is passed to UserGet as is; only a missing storage is caught here, by
			// GetStorage.
			GetStorage().UserGet(FID, this);
		}
		
		public string FirstName
		{
			get { return FFirstName; }
			set { FFirstName = value; }
		}
		
		public string Gender
		{
			get { return FGender; }
			set { FGender = value; }
		}
		
		public string ID
		{
			get { return FID; }
			set { FID = value; }
		}
		
		public string LastName
		{
			get { return FLastName; }
			set { FLastName = value; }
		}
		
		public string Link
		{
			get { return FLink; }
			set { FLink = value; }
		}
		
		public string Locale
		{
			get { return FLocale; }
			set { FLocale = value; }
		}
		
		public string Name
		{
			get { return FName; }
			set { FName = value; }
		}
		
		public DateTime UpdatedTime
		{
			get { return FUpdatedTime; }
			set { FUpdatedTime = value; }
		}
	}
}
