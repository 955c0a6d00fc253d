/*
 * Defines an album type for OneDrive storage that acts as a folder and adds cloning and a per-type
 * metaclass. The metaclass keeps one shared instance and builds albums bound to a given storage,
 * so code holding only the metaclass can create albums.
 */
namespace SBOneDriveDataStorageV1
{
	using System;
	
	
	/// <summary>
	/// Represents OneDrive album object.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElOneDriveAlbum : TElOneDriveFolderV1
	{
		public override SBDataStorage.TElCustomDataStorageObject Clone()
		{
			// The copy is bound to this album's storage first, then Assign copies the rest of its
			// state.
			SBDataStorage.TElCustomDataStorageObject RV = new TElOneDriveAlbum(FStorage);
			RV.Assign(this);

			return RV;
		}

		public override TElOneDriveDataStorageObjectV1.MetaClass GetMetaClass()
		{
			return TElOneDriveAlbum.MetaClass.T;
		}

		/// <summary>
		/// Creates and initializes an instance of TElOneDriveAlbum class.
		/// </summary>
		/// <param name="Storage">OneDrive storage object that owns the album.</param>
		public TElOneDriveAlbum(TElOneDriveDataStorageV1 Storage) : base (Storage)
		{
		}


		public new class MetaClass : SBOneDriveDataStorageV1.TElOneDriveFolderV1.MetaClass
		{
			internal static readonly SBOneDriveDataStorageV1.TElOneDriveAlbum.MetaClass T;

			public MetaClass()
			{
			}
			
			public static SBOneDriveDataStorageV1.TElOneDriveAlbum.MetaClass Instance
			{
				get
				{
					return T;
				}
			}

			public override Type ActualType
			{
				get
				{
					return typeof(SBOneDriveDataStorageV1.TElOneDriveAlbum);
				}
			}


			/// <summary>
			/// Runs before T is first read, so Instance and GetMetaClass return the same object.
			/// </summary>
			static MetaClass()
			{
				T = new MetaClass();
			}

			public override object @new(SBOneDriveDataStorageV1.TElOneDriveDataStorageV1 Storage)
			{
				return new SBOneDriveDataStorageV1.TElOneDriveAlbum(Storage);
			}
		}
	}
}
