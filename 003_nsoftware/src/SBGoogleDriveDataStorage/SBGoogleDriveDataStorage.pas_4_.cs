/*
 * Represents one key/value property on a storage object, together with its visibility. Reads
 * return the locally held fields. Changing Value, Delete and Refresh each go through the owner's
 * storage, with the key and visibility identifying the property. This instance is passed as the
 * target, so the storage writes the results back into it.
 */
namespace SBGoogleDriveDataStorage
{
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElGoogleDriveProperty : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FKey;

		protected internal TElGoogleDriveDataStorageObject FOwner;

		protected internal string FValue;

		protected internal TSBGoogleDrivePropertyVisibility FVisibility;

		/// <summary>
		/// Copies key, value and visibility but not the owner. Clone sets the owner through the
		/// constructor.
		/// </summary>
		protected internal void Assign(TElGoogleDriveProperty Source)
		{
			FKey = Source.FKey;
			FValue = Source.FValue;
			FVisibility = Source.FVisibility;
		}

		protected internal void Clear()
		{
			FKey = SBStrUtils.__Global.EmptyString;
			FValue = SBStrUtils.__Global.EmptyString;
			FVisibility = TSBGoogleDrivePropertyVisibility.gdpvPrivate;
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
		/// FValue is not assigned here. PropertySet receives this object and is expected to update
		/// it, so the local value changes only after a successful call.
		/// </summary>
		protected internal void SetValue(string Value)
		{
			TElGoogleDriveProperty tElGoogleDriveProperty = this;
			tElGoogleDriveProperty.GetStorage().PropertySet(FOwner.ID, FKey, FVisibility, Value, this);
		}

		/// <summary>
		/// Sets fields locally, with no server call.
		/// </summary>
		protected internal void Load(string AKey, string AValue, TSBGoogleDrivePropertyVisibility AVisibility)
		{
			FKey = AKey;
			FValue = AValue;
			FVisibility = AVisibility;
		}

		public TElGoogleDriveProperty(TElGoogleDriveDataStorageObject AOwner)
		{
			FOwner = AOwner;
			FKey = SBStrUtils.__Global.EmptyString;
			FValue = SBStrUtils.__Global.EmptyString;
			FVisibility = TSBGoogleDrivePropertyVisibility.gdpvPrivate;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FKey);
			SBUtils.__Global.ReleaseString(ref FValue);
			FOwner = null;
			base.Destroy();
		}

		public TElGoogleDriveProperty Clone()
		{
			TElGoogleDriveProperty tElGoogleDriveProperty = new TElGoogleDriveProperty(FOwner);
			tElGoogleDriveProperty.Assign(this);
			return tElGoogleDriveProperty;
		}

		/// <summary>
		/// The remote delete comes first. If it throws, the property stays in the owner's list and
		/// attached. Afterwards FOwner is null, so any later storage call on this object throws.
		/// </summary>
		public void Delete()
		{
			TElGoogleDriveProperty tElGoogleDriveProperty = this;
			tElGoogleDriveProperty.GetStorage().PropertyDelete(FOwner.ID, FKey, FVisibility);
			FOwner.FProperties.FList.Remove(this);
			FOwner = null;
		}

		public void Refresh()
		{
			TElGoogleDriveProperty tElGoogleDriveProperty = this;
			// The true argument is passed to PropertyGet unchanged. The result is written back
			// into this object.
			tElGoogleDriveProperty.GetStorage().PropertyGet(FOwner.ID, FKey, FVisibility, true, this);
		}

		public string Key => FKey;

		public string Value
		{
			get
			{
				return FValue;
			}
			set
			{
				TElGoogleDriveProperty tElGoogleDriveProperty = this;
				tElGoogleDriveProperty.SetValue(value);
			}
		}

		public TSBGoogleDrivePropertyVisibility Visibility => FVisibility;
	}
}
