/*
 * Holds OneDrive comment, tag and photo-image records that are filled from parsed JSON objects and
 * exposed through read-only properties. Each record has a Load method that reads its fields from a
 * TElJsonObject, a Clone method that copies those fields, and a Destroy override that frees owned
 * objects and releases strings. Comments and tags keep a reference to their owning collection,
 * which a clone shares with its source. TElOneDrivePhotoImages owns a list of photo images,
 * rebuilds it from a JSON array, and looks up entries by their type string.
 */
using SBJSON;
using SBStrUtils;
using SBDateUtils;
using SBConstants;
using SBUtils;

namespace SBOneDriveDataStorageV1
{
[SBTypes.PopulateAsyncMethods(true)]
public class TElOneDriveComment : SBBaseClasses.TSBDisposableBase
{
	protected internal System.DateTime FCreatedTime;
	protected internal TElOneDriveFriend FFrom;
	protected internal string FID;
	protected internal string FMessage;
	protected internal TElOneDriveComments FOwner;



	/// <summary>
	/// Reads the comment's fields from one JSON object; "message" and "created_time" fall back to
	/// the empty string when absent.
	/// </summary>
	protected internal void Load(TElJsonObject Data)
	{
		FID = Data.GetStringValue("id");
		// The sender is loaded only when "from" exists and is a JSON object; otherwise FFrom keeps
		// whatever it already held.
		TElJsonEntity V = Data.GetValueIfExists("from");
		if (V != null && (V is TElJsonObject))
			FFrom.Load( V as TElJsonObject);
		FMessage = Data.GetStringValue("message", SBStrUtils.__Global.EmptyString);
		__Global.O(Data.GetStringValue("created_time", SBStrUtils.__Global.EmptyString), out FCreatedTime);
	}

	/// <summary>
	/// Every field gets a non-null starting value, and the sender object is created here so Load
	/// can fill it in place.
	/// </summary>
	public TElOneDriveComment(TElOneDriveComments AOwner)
	{
		FOwner = AOwner;
		FCreatedTime = SBDateUtils.__Global.EmptyDateTime();
		FFrom = new TElOneDriveFriend();
		FID = SBStrUtils.__Global.EmptyString;
		FMessage = SBStrUtils.__Global.EmptyString;
	}

	public override void Destroy()
	{
		// FreeAndNil takes an object reference, so the field is routed through a temporary and the
		// nulled result is written back.
		object Temp_1 = FFrom;
		SBUtils.__Global.FreeAndNil(ref Temp_1);
		FFrom = (TElOneDriveFriend)Temp_1;
		SBUtils.__Global.ReleaseString(ref FID);
		SBUtils.__Global.ReleaseString(ref FMessage);
		base.Destroy();
	}

	/// <summary>
	/// The copy gets its own sender object from FFrom.Clone and shares FOwner with the original.
	/// </summary>
	public TElOneDriveComment Clone()
	{
		TElOneDriveComment Result = new TElOneDriveComment(FOwner);
		Result.FCreatedTime = SBDateUtils.__Global.DateTimeClone(FCreatedTime);
		Result.FFrom = FFrom.Clone();
		Result.FID = FID;
		Result.FMessage = FMessage;
		return Result;
	}

	/// <summary>
	/// Removal goes through the owning collection's DeleteItem, so the owner must have been set in
	/// the constructor.
	/// </summary>
	public void Delete()
	{
		FOwner.DeleteItem(this);
	}

	
	public System.DateTime CreatedTime
	{
		get { return FCreatedTime;  }
	}

	public TElOneDriveFriend From
	{
		get { return FFrom;  }
	}

	public string ID
	{
		get { return FID;  }
	}

	public string Message
	{
		get { return FMessage;  }
	}
}

[SBTypes.PopulateAsyncMethods(true)]
public class TElOneDriveTag : SBBaseClasses.TSBDisposableBase
{
	protected internal System.DateTime FCreatedTime;
	protected internal string FID;
	protected internal TElOneDriveTags FOwner;
	protected internal TElOneDriveFriend FUser;
	protected internal double FX;
	protected internal double FY;



	/// <summary>
	/// The "user" object is loaded only when present and a JSON object; "x" and "y" are read with 0
	/// passed as the fallback.
	/// </summary>
	protected internal void Load(TElJsonObject Data)
	{
		FID = Data.GetStringValue("id");
		TElJsonEntity V = Data.GetValueIfExists("user");
		if (V != null && (V is TElJsonObject))
			FUser.Load( V as TElJsonObject);
		FX = Data.GetDoubleValue("x", 0);
		FY = Data.GetDoubleValue("y", 0);
		__Global.O(Data.GetStringValue("created_time", SBStrUtils.__Global.EmptyString), out FCreatedTime);
	}

	public TElOneDriveTag(TElOneDriveTags AOwner)
	{
		FOwner = AOwner;
		FCreatedTime = SBDateUtils.__Global.EmptyDateTime();
		FID = SBStrUtils.__Global.EmptyString;
		FUser = new TElOneDriveFriend();
		FX = (double) 0;
		FY = (double) 0;
	}

	public override void Destroy()
	{
		object Temp_1 = FUser;
		SBUtils.__Global.FreeAndNil(ref Temp_1);
		FUser = (TElOneDriveFriend)Temp_1;
		SBUtils.__Global.ReleaseString(ref FID);
		base.Destroy();
	}

	public TElOneDriveTag Clone()
	{
		TElOneDriveTag Result = new TElOneDriveTag(FOwner);
		Result.FCreatedTime = SBDateUtils.__Global.DateTimeClone(FCreatedTime);
		Result.FID = FID;
		// Unlike the comment clone, the tag copies the user into the object its constructor
		// already created, using Assign.
		Result.FUser.Assign(FUser);
		Result.FX = FX;
		Result.FY = FY;
		return Result;
	}
	
	public System.DateTime CreatedTime
	{
		get { return FCreatedTime;  }
	}

	public string ID
	{
		get { return FID;  }
	}

	public TElOneDriveFriend User
	{
		get { return FUser;  }
	}

	public double X
	{
		get { return FX;  }
	}

	public double Y
	{
		get { return FY;  }
	}
}

[SBTypes.PopulateAsyncMethods(true)]
public class TElOneDrivePhotoImage : SBBaseClasses.TSBDisposableBase
{
	protected internal int FHeight;
	protected internal string FSource;
	protected internal string FType;
	protected internal int FWidth;



	/// <summary>
	/// Width and height are read as integers with a fallback of 0 and then narrowed to int.
	/// </summary>
	protected internal void Load(TElJsonObject Data)
	{
		FHeight = (int)Data.GetIntegerValue("height", 0);
		FSource = Data.GetStringValue("source", SBStrUtils.__Global.EmptyString);
		FType = Data.GetStringValue("type", SBStrUtils.__Global.EmptyString);
		FWidth = (int)Data.GetIntegerValue("width", 0);
	}

	public TElOneDrivePhotoImage()
	{
		FHeight = 0;
		FSource = SBStrUtils.__Global.EmptyString;
		FType = SBStrUtils.__Global.EmptyString;
		FWidth = 0;
	}

	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref FSource);
		SBUtils.__Global.ReleaseString(ref FType);
		base.Destroy();
	}

	/// <summary>
	/// Returns the image to the same state the constructor sets up.
	/// </summary>
	public void Clear()
	{
		FHeight = 0;
		FSource = SBStrUtils.__Global.EmptyString;
		FType = SBStrUtils.__Global.EmptyString;
		FWidth = 0;
	}

	public TElOneDrivePhotoImage Clone()
	{
		TElOneDrivePhotoImage Result = new TElOneDrivePhotoImage();
		Result.FHeight = FHeight;
		Result.FSource = FSource;
		Result.FType = FType;
		Result.FWidth = FWidth;
		return Result;
	}
	
	public int Height
	{
		get { return FHeight;  }
	}

	public string ImageType
	{
		get { return FType;  }
	}

	public string Source
	{
		get { return FSource;  }
	}

	public int Width
	{
		get { return FWidth;  }
	}
}

[SBTypes.PopulateAsyncMethods(true)]
public class TElOneDrivePhotoImages : SBBaseClasses.TSBDisposableBase
{
	protected internal System.Collections.ArrayList FItems;


	protected internal TElOneDrivePhotoImage GetAlbum()
	{
		return GetItemByType("album");
	}

	protected internal int GetCount() { return FItems.Count; }

	protected internal TElOneDrivePhotoImage GetFull()
	{
		return GetItemByType("full");
	}

	protected internal TElOneDrivePhotoImage GetItem(int Index)
	{
		return FItems[Index] as TElOneDrivePhotoImage;
	}

	/// <summary>
	/// Walks the list in order and returns the first image whose type string matches, or null if
	/// none does. For a list of three holding "thumbnail", "normal", "full", asking for "full"
	/// checks i = 0, 1, 2 and returns the third entry.
	/// </summary>
	protected internal TElOneDrivePhotoImage GetItemByType(string ImageType)
	{
		// The bound starts at Count - 1, so an empty list skips the loop. Otherwise it is raised
		// to Count, and the loop stops once i reaches Count.
		int Temp_1 = FItems.Count - 1;
		int i = 0;
		if (i <= Temp_1)
		{
			Temp_1++;
			do
			{
				TElOneDrivePhotoImage Image = FItems[i] as TElOneDrivePhotoImage;
				if (SBStrUtils.__Global.StringEquals(Image.FType, ImageType, true))
					return Image;
				i++;
			} while (i != Temp_1);
		}
		return null;
	}

	protected internal TElOneDrivePhotoImage GetNormal()
	{
		return GetItemByType("normal");
	}

	protected internal TElOneDrivePhotoImage GetSmall()
	{
		return GetItemByType("thumbnail");
	}

	/// <summary>
	/// Clears the current images first, so the collection reflects only the given array afterward.
	/// Array entries that are null or are not JSON objects are skipped.
	/// </summary>
	protected internal void Load(TElJsonArray Data)
	{
		Clear();
		int Temp_1 = Data.Length - 1;
		int i = 0;
		if (i <= Temp_1)
		{
			Temp_1++;
			do
			{
				TElJsonEntity Entity = Data[i];
				if (Entity != null && (Entity is TElJsonObject))
				{
					TElOneDrivePhotoImage Image = new TElOneDrivePhotoImage();
					try
					{
						Image.Load( Entity as TElJsonObject);
						// The image is added only after Load returns, so a partly loaded image
						// never enters the list.
						FItems.Add(Image);
					}
					catch (System.Exception E_2)
					{
						// The shared handler decides whether to rethrow. If it does not, the
						// failed image is freed and loading moves on to the next array entry.
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E_2, InternalObjectID))
							throw;
						object Temp_3 = Image;
						SBUtils.__Global.FreeAndNil(ref Temp_3);
						Image = (TElOneDrivePhotoImage)Temp_3;
					}

				}
				i++;
			} while (i != Temp_1);
		}

	}

	public TElOneDrivePhotoImages()
	{
		FItems = new System.Collections.ArrayList();
	}

	public override void Destroy()
	{
		// Images are freed before the list that holds them.
		Clear();
		object Temp_1 = FItems;
		SBUtils.__Global.FreeAndNil(ref Temp_1);
		FItems = (System.Collections.ArrayList)Temp_1;
		base.Destroy();
	}
	
	/// <summary>
	/// Makes a deep copy: existing images are freed, and then each source image is cloned into this
	/// list in order.
	/// </summary>
	public void Assign(TElOneDrivePhotoImages Source)
	{
		Clear();
		int Temp_1 = Source.FItems.Count - 1;
		int i = 0;
		if (i <= Temp_1)
		{
			Temp_1++;
			do
			{
				FItems.Add((Source.FItems[i] as TElOneDrivePhotoImage).Clone());
				i++;
			} while (i != Temp_1);
		}
	}

	public void Clear()
	{
		int Temp_1 = FItems.Count - 1;
		int i = 0;
		if (i <= Temp_1)
		{
			Temp_1++;
			do
			{
				TElOneDrivePhotoImage Image = FItems[i] as TElOneDrivePhotoImage;
				// The slot is set to null before the image is freed, so the list never holds a
				// reference to a freed image.
				FItems[i] = null;
				object Temp_2 = Image;
				SBUtils.__Global.FreeAndNil(ref Temp_2);
				Image = (TElOneDrivePhotoImage)Temp_2;
				i++;
			} while (i != Temp_1);
		}
		FItems.Clear();
	}
	
	public TElOneDrivePhotoImage Album
	{
		get { return GetAlbum();  }
	}

	public int Count
	{
		get { return GetCount();  }
	}

	public TElOneDrivePhotoImage Full
	{
		get { return GetFull();  }
	}
	
	[System.Runtime.CompilerServices.IndexerName("Items")]
	public TElOneDrivePhotoImage this[int Index]
	{
		get { return GetItem(Index);  }
	}

	public TElOneDrivePhotoImage Normal
	{
		get { return GetNormal();  }
	}

	public TElOneDrivePhotoImage Small
	{
		get { return GetSmall();  }
	}
}
}
