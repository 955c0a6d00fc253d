using System;
using System.Collections;
using SBConstants;
using SBUtils;
using SBEx2;
using SBASN1;
using SBASN1Tree;
using SBProgressMonitor;

namespace SBKMIPMessages
{
	/// <summary>
	/// Defines KMIP object types.
	/// </summary>
	[SBAttributes.SBStringListConst("KMIPObjectType")]
	public class TSBKMIPObjectType
	{ 
	}
	
	/// <summary>
	/// Defines KMIP object state.
	/// </summary>
	[SBAttributes.SBStringListConst("KMIPObjectState")]
	public class TSBKMIPObjectState
	{ 
	}
	
	/// <summary>
	/// Defines KMIP object status.
	/// </summary>
	[SBAttributes.SBStringListConst("KMIPObjectStatus")]
	public class TSBKMIPObjectStatus
	{ 
	}
	
	/// <summary>
	/// Defines KMIP encodings.
	/// </summary>
	[SBAttributes.SBStringListConst("KMIPEncoding")]
	public class TSBKMIPEncoding
	{ 
	}
	
	/// <summary>
	/// Defines key usage flags used for keys affecting KMIP operations.
	/// </summary>
	[SBAttributes.SBStringListConst("KMIPKeyUsage")]
	public class TSBKMIPKeyUsage
	{ 
	}

	/// <summary>
	/// Represents a KMIP object.
	/// </summary>
	[SBAttributes.SBComponent("KMIPObject", 0x1301, "")]
	public class TElKMIPObject : TElKMIPTreeItem
	{
		protected string FID;
		protected int FObjectType;
		protected string FName;
		protected string FNameType;
		protected string FState;
		protected int FPaddingMethod;
		protected int FBlockCipherMode;
		protected string FReason;
		protected byte[] FData;
		protected int FCryptographicAlgorithm;
		protected string FHashingAlgorithm;
		protected bool FEnabledEncryption;
		protected bool FEnabledDecryption;
		protected byte[] FIV;

		/// <summary>
		/// Copies every field from another TElKMIPObject; any other item type raises a logic error.
		/// Data is cloned, so the two objects do not share the byte array. FIV is cloned as well.
		/// </summary>
		public override void Assign(TElKMIPTreeItem ASource)
		{
			TElKMIPObject __self = this;

			if (!((ASource is TElKMIPObject)))
				SBUtils.Unit.RaiseLogicError();
			FID = (ASource as TElKMIPObject).FID;
			FObjectType = (ASource as TElKMIPObject).FObjectType;
			FName = (ASource as TElKMIPObject).FName;
			FNameType = (ASource as TElKMIPObject).FNameType;
			FState = (ASource as TElKMIPObject).FState;
			FPaddingMethod = (ASource as TElKMIPObject).FPaddingMethod;
			FBlockCipherMode = (ASource as TElKMIPObject).FBlockCipherMode;
			FReason = (ASource as TElKMIPObject).FReason;
			FData = SBUtils.Unit.CloneArray((ASource as TElKMIPObject).FData);
			FCryptographicAlgorithm = (ASource as TElKMIPObject).FCryptographicAlgorithm;
			FHashingAlgorithm = (ASource as TElKMIPObject).FHashingAlgorithm;
			FEnabledEncryption = (ASource as TElKMIPObject).FEnabledEncryption;
			FEnabledDecryption = (ASource as TElKMIPObject).FEnabledDecryption;
			FIV = SBUtils.Unit.CloneArray((ASource as TElKMIPObject).FIV);
		}
		
		/// <summary>
		/// Creates a new item of the same type as the current one.
		/// </summary>
		/// <returns>a new instance of TElKMIPTreeItem.</returns>
		public override TElKMIPTreeItem CreateSame()
		{
			return new TElKMIPObject();
		}
		
		/// <summary>
		/// The three cryptographic parameters are only writable together through this method; their
		/// properties are read-only.
		/// </summary>
		public void SetCryptographicParameters(int PaddingMethod, int BlockCipherMode, string HashingAlgorithm)
		{
			FPaddingMethod = PaddingMethod;
			FBlockCipherMode = BlockCipherMode;
			FHashingAlgorithm = HashingAlgorithm;
		}

		/// <summary>
		/// Identifier of the object.
		/// </summary>
		public string ID
		{
			get
			{
				return FID;
			}
		}
		
		/// <summary>
		/// KMIP type of the object.
		/// </summary>
		[SBAttributes.SBProperty("KMIPObjectType")]
		public int Type
		{
			get
			{
				return FObjectType;
			}
			set
			{
				FObjectType = value;
			}
		}
		
		/// <summary>
		/// Common name of the object.
		/// </summary>
		public string Name
		{
			get
			{
				return FName;
			}
			set
			{
				FName = value;
			}
		}
		
		/// <summary>
		/// Name type of the object.
		/// </summary>
		public string NameType
		{
			set
			{
				FNameType = value;
			}
		}
		
		/// <summary>
		/// State of the object.
		/// </summary>
		public string State
		{
			get
			{
				return FState;
			}
			set
			{
				FState = value;
			}
		}
		
		/// <summary>
		/// Padding method of the object's cryptographic parameters.
		/// </summary>
		public int PaddingMethod
		{
			get
			{
				return FPaddingMethod;
			}
		}
		
		/// <summary>
		/// Block cipher mode of the object's cryptographic parameters.
		/// </summary>
		public int BlockCipherMode
		{
			get
			{
				return FBlockCipherMode;
			}
		}
		
		/// <summary>
		/// Reason of the object.
		/// </summary>
		public string Reason
		{
			get
			{
				return FReason;
			}
			set
			{
				FReason = value;
			}
		}
		
		/// <summary>
		/// Data associated with the object.
		/// </summary>
		public byte[] Data
		{
			// Returns the stored array itself, so changes by the caller affect this object. The
			// setter stores a clone of the value.
			get
			{
				return FData;
			}
			set
			{
				FData = SBUtils.Unit.CloneArray(value);
			}
		}
		
		/// <summary>
		/// Cryptographic algorithm of the object.
		/// </summary>
		public int CryptographicAlgorithm
		{
			get
			{
				return FCryptographicAlgorithm;
			}
			set
			{
				FCryptographicAlgorithm = value;
			}
		}
		
		/// <summary>
		/// Hashing algorithm of the object's cryptographic parameters.
		/// </summary>
		public string HashingAlgorithm
		{
			get
			{
				return FHashingAlgorithm;
			}
		}
		
		/// <summary>
		/// Determines whether the key can be used for encryption operations.
		/// </summary>
		public bool EnabledEncryption
		{
			get
			{
				return FEnabledEncryption;
			}
			set
			{
				FEnabledEncryption = value;
			}
		}
		
		/// <summary>
		/// Determines whether the key can be used for decryption operations.
		/// </summary>
		public bool EnabledDecryption
		{
			get
			{
				return FEnabledDecryption;
			}
			set
			{
				FEnabledDecryption = value;
			}
		}
		
		/// <summary>
		/// Initialization vector data.
		/// </summary>
		public byte[] IV
		{
			get
			{
				return FIV;
			}
			// The setter stores a clone, so later changes to the caller's array do not reach this
			// object.
			set
			{
				FIV = SBUtils.Unit.CloneArray(value);
			}
		}

		/// <summary>
		/// Every string starts empty and Data starts as an empty array rather than null. ID stays
		/// empty unless the identifier constructor is used, because ID has no setter.
		/// </summary>
		public TElKMIPObject()
		{
			TElKMIPObject __self = this;

			FID = "";
			FObjectType = 0;
			FName = "";
			FNameType = "";
			FState = "";
			FPaddingMethod = 0;
			FBlockCipherMode = 0;
			FReason = "";
			FData = SBUtils.Unit.BytesOfString("");
			FCryptographicAlgorithm = 0;
			FHashingAlgorithm = "";
			FEnabledEncryption = false;
			FEnabledDecryption = false;
		}

		[SBAttributes.SBMethod("", true)]
		public TElKMIPObject(string Identifier) : this()
		{
			FID = Identifier;
		}

		public override void Dispose()
		{
			base.Dispose();
		}

	}
	
	/// <summary>
	/// Represents a list of KMIP objects.
	/// </summary>
	[SBAttributes.SBListComponent("KMIPObjectList", "KMIPObject")]
	public class TElKMIPObjectList : TElKMIPTreeItemList, System.Collections.IList
	{
		/// <summary>
		/// Creates a new list of the same type as the current one.
		/// </summary>
		/// <returns>a new instance of TElKMIPTreeItemList.</returns>
		public override TElKMIPTreeItemList CreateSame()
		{
			return new TElKMIPObjectList();
		}
		
		/// <summary>
		/// Creates an item in the current container of the type that should be used.
		/// </summary>
		/// <returns>a new instance of TElKMIPTreeItem.</returns>
		public override TElKMIPTreeItem CreateItem()
		{
			return new TElKMIPObject();
		}
		
		public TElKMIPObject GetObject(int Index)
		{
			TElKMIPObjectList __self = this;
			return (TElKMIPObject)(__self.GetItem(Index));
		}

		public TElKMIPObjectList() : base()
		{
		}

		public override void Dispose()
		{
			base.Dispose();
		}

		/// <summary>
		/// Only another TElKMIPObjectList may be assigned; anything else raises a logic error.
		/// </summary>
		public override void Assign(TElKMIPTreeItemList ASource)
		{
			if (!((ASource is TElKMIPObjectList)))
				SBUtils.Unit.RaiseLogicError();
			base.Assign(ASource);
		}

		/// <summary>
		/// Returns the first object whose ID matches case-insensitively, or null when none matches.
		/// </summary>
		public TElKMIPObject FindByID(string ID)
		{
			TElKMIPObjectList __self = this;
			TElKMIPObject ResultValue = null;
			int ItemCount = __self.Count;
			for (int i = 0; i < ItemCount; i++)
			{
				if (SBStrUtils.__Global.StringEquals(__self.GetObject(i).ID, ID, true))
				{
					ResultValue = (TElKMIPObject)(__self.GetItem(i));
					break;
				}
			}
			return ResultValue;
		}

	}
}
