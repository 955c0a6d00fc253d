/*
 * Parameter objects for Box storage operations: fetching one item, listing, copying, creating and
 * writing. Each constructor stores its arguments, and each class derives from a disposable base
 * whose Destroy override releases the string fields with ReleaseString and only then calls
 * base.Destroy. Boolean and integer fields are left untouched on Destroy, and DateTime arguments
 * are passed through DateTimeClone instead of being assigned directly. Properties are read-only
 * getters, so after construction values change only through the protected internal fields.
 */
using System;
using SBUtils;
using SBBase64;
using SBXMLDefs;
using SBXMLParser;
using SBXPath;
using SBXMLUtils;
using SBStrUtils;
using SBDateUtils;
using SBBlobReader;
using SBHTTPUtils;
using SBHTTPClient;
using SBHTTPTransport;
using SBAsync;
using SBArrayBuffer;
using SBTypes;
using SBCustomCertStorage;
using SBCustomDataStorage;
using SBDataStorage;
using SBAESUtils;
using SBAES;
using SBHash;
using SBHTTPConnectionCommon;
using SBHTTPConnectionTransport;
using SBJSONUtil;
using SBJSONParser;
using SBConstants;
using SBMemoryDataStorage;
using SBEncryptionKeyStorage;
using SBProgressInfo;
using SBBufferUtils;
using SBKeyStorage;
using SBConverter;
using SBBits;
using SBTimeUtils;
using SBHTTPAuth;
using SBWebUtils;
using SBHTTPConnection;
using SBJWK;
using BigInteger = System.Numerics.BigInteger;
using SBCustomCryptoProvider;
using SBSelectStreams;
using SBHTTPS;
using SBAccessTokens;
using SBVariantArray;
using SBAzureCommonStream;
using System.Runtime;
using System.Runtime.CompilerServices;
using SBInetUtil;
using SBCrypto;


namespace SBBoxDataStorage
{
	/// <summary>
	/// Holds an item ID, an ETag and a fields string, plus the Folder and Trashed flags.
	/// </summary>
	internal class TElBoxAcquireParams : SBBaseClasses.TSBDisposableBase
	{
		protected internal String FETag;
        protected internal String FFields;
        protected internal bool FFolder;
        protected internal String FID;
        protected internal bool FTrashed;
        /// <summary>
        /// Parameter order is ID, ETag, fields, then the two flags, which differs from the field
        /// declaration order above; callers must follow this signature.
        /// </summary>
        public TElBoxAcquireParams(String AID, String AETag, String AFields, bool AFolder, bool ATrashed)
        {
			FID = AID;
            FETag = AETag;
            FFields = AFields;
            FFolder = AFolder;
            FTrashed = ATrashed;
        }
        /// <summary>
        /// Releases only the three string fields; FFolder and FTrashed are value types with nothing
        /// to release.
        /// </summary>
        public override void Destroy()
        {
			SBUtils.__Global.ReleaseString(ref FID);
            SBUtils.__Global.ReleaseString(ref FETag);
            SBUtils.__Global.ReleaseString(ref FFields);
            base.Destroy();
        }
        public String ETag
        {
            get {
                return FETag;
            }  
        }
        public String Fields
        {
            get {
                return FFields;
            }  
        }
        public bool Folder
        {
            get {
                return FFolder;
            }  
        }
        public String ID
        {
            get {
                return FID;
            }  
        }
        public bool Trashed
        {
            get {
                return FTrashed;
            }  
        }
    }

	/// <summary>
	/// Holds an ID, a fields string, and an offset and limit for paging.
	/// </summary>
	internal class TElBoxListParams : SBBaseClasses.TSBDisposableBase
	{
		protected internal String FFields;
        protected internal String FID;
        /// <summary>
        /// Offset and Limit are stored without range checks, so zero or negative values pass
        /// through unchanged.
        /// </summary>
        protected internal int FLimit;
        protected internal int FOffset;
        /// <summary>
        /// The offset comes before the limit in this signature, the reverse of the field order.
        /// </summary>
        public TElBoxListParams(String AID, String AFields, int AOffset, int ALimit)
        {
			FID = AID;
            FFields = AFields;
            FOffset = AOffset;
            FLimit = ALimit;
        }
        /// <summary>
        /// Both ints are value fields, so only the ID and fields strings are released.
        /// </summary>
        public override void Destroy()
        {
			SBUtils.__Global.ReleaseString(ref FID);
            SBUtils.__Global.ReleaseString(ref FFields);
            base.Destroy();
        }
        public String Fields
        {
            get {
                return FFields;
            }  
        }
        public String ID
        {
            get {
                return FID;
            }  
        }
        public int Limit
        {
            get {
                return FLimit;
            }  
        }
        public int Offset
        {
            get {
                return FOffset;
            }  
        }
    }

	internal class TElBoxCopyParams : SBBaseClasses.TSBDisposableBase
	{
		protected internal String FDestID;
        protected internal String FFields;
        protected internal String FNewName;
        /// <summary>
        /// Argument order is destination ID, new name, fields; the fields are assigned in a
        /// different order, which has no effect since each assignment is independent.
        /// </summary>
        public TElBoxCopyParams(String ADestID, String ANewName, String AFields)
        {
			FDestID = ADestID;
            FFields = AFields;
            FNewName = ANewName;
        }
        public override void Destroy()
        {
			SBUtils.__Global.ReleaseString(ref FDestID);
            SBUtils.__Global.ReleaseString(ref FFields);
            SBUtils.__Global.ReleaseString(ref FNewName);
            base.Destroy();
        }
        public String DestID
        {
            get {
                return FDestID;
            }  
        }
        public String Fields
        {
            get {
                return FFields;
            }  
        }
        public String NewName
        {
            get {
                return FNewName;
            }  
        }
    }

	/// <summary>
	/// Holds the name, parent ID and two timestamps for a new item, plus FResult.
	/// </summary>
	internal class TElBoxCreateParams : SBBaseClasses.TSBDisposableBase
	{
		protected internal DateTime FCreatedAt;
        protected internal DateTime FModifiedAt;
        protected internal String FName;
        protected internal String FParentID;
        /// <summary>
        /// Starts null and has no property; Destroy sets it back to null without freeing the
        /// object, so any object placed here is not cleaned up by this class.
        /// </summary>
        protected internal TElBoxDataStorageObject FResult;
        public TElBoxCreateParams(String AName, DateTime ACreatedAt, DateTime AModifiedAt, String AParentID)
        {
			FName = AName;
            FParentID = AParentID;
            // Dates go through DateTimeClone instead of plain assignment; DateTime is a .NET value
            // type, so the stored value is independent of the caller's variable either way.
            FCreatedAt = SBDateUtils.__Global.DateTimeClone(ACreatedAt);
            FModifiedAt = SBDateUtils.__Global.DateTimeClone(AModifiedAt);
            FResult = null;
        }
        public override void Destroy()
        {
			SBUtils.__Global.ReleaseString(ref FName);
            SBUtils.__Global.ReleaseString(ref FParentID);
            FResult = null;
            base.Destroy();
        }
        public DateTime CreatedAt
        {
            get {
                return FCreatedAt;
            }  
        }
        public DateTime ModifiedAt
        {
            get {
                return FModifiedAt;
            }  
        }
        public String Name
        {
            get {
                return FName;
            }  
        }
        public String ParentID
        {
            get {
                return FParentID;
            }  
        }
    }

	/// <summary>
	/// Write arguments, with the ETag held as a string.
	/// </summary>
	internal class TElBoxWriteParams : SBBaseClasses.TSBDisposableBase
	{
		protected internal String FETag;
        protected internal String FID;
        protected internal DateTime FModifiedAt;
        protected internal String FName;
        public TElBoxWriteParams(String AID, String AName, String AETag, DateTime AModifiedAt)
        {
			FID = AID;
            FName = AName;
            FETag = AETag;
            // Only the modification time is cloned; the three strings are stored as given and
            // released in Destroy.
            FModifiedAt = SBDateUtils.__Global.DateTimeClone(AModifiedAt);
        }
        public override void Destroy()
        {
			SBUtils.__Global.ReleaseString(ref FID);
            SBUtils.__Global.ReleaseString(ref FName);
            SBUtils.__Global.ReleaseString(ref FETag);
            base.Destroy();
        }
        public String ETag
        {
            get {
                return FETag;
            }  
        }
        public String ID
        {
            get {
                return FID;
            }  
        }
        public DateTime ModifiedAt
        {
            get {
                return FModifiedAt;
            }  
        }
        public String Name
        {
            get {
                return FName;
            }  
        }
    }

}
