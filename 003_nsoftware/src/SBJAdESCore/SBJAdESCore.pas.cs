/*
 * Models parts of a JAdES signature's JSON header as objects that can be loaded from and saved to
 * the SBJSON tree. Each object type pairs two methods. LoadFromJSON first calls Clear and then
 * reads only the keys that are present. SaveToJSON builds a fresh JSON object or array and writes
 * a key only when that part is not empty. The three typed collections own the items they hold and
 * free them on Delete, Clear and Destroy. A static helper class holds the error codes, the message
 * formats, a two-way map between JAdES hash names and the library's integer algorithm ids, and a
 * parser that accepts either a bare CMS timestamp token or a full timestamp reply.
 */
using System;
using SBConstants;
using SBUtils;
using SBMIME;
using SBMessages;
using SBASN1;
using SBASN1Tree;
using SBX509;
using SBJSON;
using SBLists;
using SBSharedResource;
using SBCustomCrypto;
using SBJWCrypto;
using SBStrUtils;
using SBRDN;
using SBPKCS7;
using SBPKCS10;
using SBCMS;
using SBBaseClasses;
using SBAlgorithmIdentifier;
using SBJWCrypto;
namespace SBJAdESCore
{
    /// <summary>
    /// Ordered, owning list of PKI objects that is serialised as a JSON array, one
    /// TElJAdESPKIObject per element.
    /// </summary>
    public class TElJAdESPKIObjects : TElJAdESBaseArray
    {
        /// <summary>
        /// Filled only by Add, Insert and LoadFromJSON, each of which stores a TElJAdESPKIObject;
        /// every item held here is freed by this collection.
        /// </summary>
        internal SBLists.ArrayList FObjects;

        internal int GetCount()
        {
            int Result = FObjects.Count;

            return Result;
        }

        /// <summary>
        /// Bounds-checked access. An index outside 0..Count-1 raises EElJAdESError with the
        /// out-of-bounds code and the index, so index 3 on a list of 3 items fails.
        /// </summary>
        public TElJAdESPKIObject GetObject(int Index)
        {
            TElJAdESPKIObject Result;

            if ((Index >= 0) && (Index < FObjects.Count))
            {
                Result = FObjects[Index] as TElJAdESPKIObject;
            }
            else
            {
                throw new EElJAdESError(SBJAdESCore.__Global.SB_JADES_ERROR_INDEX_OUT_OF_BOUNDS, Convert.ToString(SBJAdESCore.__Global.SFIndexOutOfBounds), Index);
            }

            return Result;
        }

        public TElJAdESPKIObjects() : base()
        {
            FObjects = new SBLists.ArrayList();
        }

        /// <summary>
        /// Items are freed through Clear before the list itself is freed, so the list still exists
        /// while its entries are released.
        /// </summary>
        public override void Destroy()
        {
            Clear();
            object o_ = FObjects; SBUtils.__Global.FreeAndNil(ref o_); FObjects = (SBLists.ArrayList)(o_);
            base.Destroy();
        }

        /// <summary>
        /// Takes ownership of AObject, which Delete, Clear or Destroy will free later; a null
        /// argument is ignored and reported as -1 instead of a position.
        /// </summary>
        public int Add(TElJAdESPKIObject AObject)
        {
            int Result;

            if (AObject != null)
            {
                Result = FObjects.Add(AObject);
            }
            else
            {
                Result = -1;
            }

            return Result;
        }

        /// <summary>
        /// Null is skipped without notice; the index goes straight to the list, so the list's own
        /// range check decides what happens on a bad position.
        /// </summary>
        public void Insert(int Index, TElJAdESPKIObject AObject)
        {
            if (AObject != null)
            {
                FObjects.Insert(Index, AObject);
            }
        }

        /// <summary>
        /// Frees the item and then removes its slot, so any reference the caller kept to that item
        /// becomes unusable.
        /// </summary>
        public void Delete(int Index)
        {
            if ((Index >= 0) && (Index < FObjects.Count))
            {
                TElJAdESPKIObject o_0 = FObjects[Index] as TElJAdESPKIObject;
                object o_ = o_0;
                SBUtils.__Global.FreeAndNil(ref o_);
                o_0 = (TElJAdESPKIObject)(o_);
                FObjects.RemoveAt(Index);
            }
            else
            {
                throw new EElJAdESError(SBJAdESCore.__Global.SB_JADES_ERROR_INDEX_OUT_OF_BOUNDS, Convert.ToString(SBJAdESCore.__Global.SFIndexOutOfBounds), Index);
            }
        }

        /// <summary>
        /// Each slot is set to null before its item is freed, so the list never holds a freed
        /// object during the loop; the list is emptied only after every item has been released.
        /// </summary>
        public override void Clear()
        {
            TElJAdESPKIObject obj;
            int i;
            for (i = 0; i <= (int)(FObjects.Count - 1); i++)
            {
                obj = FObjects[i] as TElJAdESPKIObject;
                FObjects[i] = null;
                object o_ = obj;
                SBUtils.__Global.FreeAndNil(ref o_);
                obj = (TElJAdESPKIObject)(o_);
            }
            FObjects.Clear();
        }

        public override bool IsEmpty()
        {
            bool Result = FObjects.Count == 0;

            return Result;
        }

        /// <summary>
        /// Existing contents are discarded first, so a null JSON argument leaves the collection
        /// empty before the error is raised.
        /// </summary>
        public override void LoadFromJSON(SBJSON.TElJsonArray JSON, short Version)
        {
            TElJAdESPKIObject obj;
            int i;
            Clear();
            if (JSON == null)
            {
                throw new EElJAdESError(SBJAdESCore.__Global.SB_JADES_ERROR_NO_JSON_ARRAY, Convert.ToString(SBJAdESCore.__Global.SNoJsonArrayAvailable));
            }
            // Each element is read as a JSON object. If one fails, that new item is freed and the
            // exception rethrown, and items loaded before it stay in the list: a failure at
            // element 2 of 4 keeps elements 0 and 1.
            for (i = 0; i <= (int)(JSON.Length - 1); i++)
            {
                obj = new SBJAdESCore.TElJAdESPKIObject();
                try
                {
                    obj.LoadFromJSON(JSON.GetObject(i), Version);
                    FObjects.Add(obj);
                }
                catch (Exception E_)
                {
                    object o_ = obj;
                    SBUtils.__Global.FreeAndNil(ref o_);
                    obj = (TElJAdESPKIObject)(o_);
                    throw;
                }
            }
        }

        /// <summary>
        /// Produces a new array with one entry per item, in list order; an empty collection yields
        /// an empty array.
        /// </summary>
        public override TElJsonArray SaveToJSON(short Version)
        {
            TElJsonArray Result;
            int i;
            Result = new SBJSON.TElJsonArray();
            for (i = 0; i <= (int)(FObjects.Count - 1); i++)
            {
                Result.Append((SBJSON.TElJsonEntity)((FObjects[i] as TElJAdESPKIObject).SaveToJSON(Version)));
            }

            return Result;
        }

        public int Count
        {
            get { return GetCount(); }
        }

        /// <summary>
        /// The IndexerName attribute makes this indexer appear as a property named Objects to
        /// languages that use named indexed properties.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Objects")]
        public TElJAdESPKIObject this[int Index]
        {
            get { return GetObject(Index); }
        }
    }

	/// <summary>
	/// Revocation data split into CRL values, OCSP values and free-form other values, read from and
	/// written to the keys crlVals, ocspVals and otherVals.
	/// </summary>
	public class TElJAdESCustomRevocationValues : TElJAdESBaseObject
	{
		internal TElJAdESPKIObjects FCRLValues;
		internal TElJAdESPKIObjects FOCSPValues;
		/// <summary>
		/// Kept as a raw JSON array; its elements are never interpreted, only stored and written
		/// back.
		/// </summary>
		internal SBJSON.TElJsonArray FOtherValues;

		
		public TElJAdESCustomRevocationValues() : base()
		{
			// All three parts are created here and live until Destroy, so the properties never
			// return null before then.
			FCRLValues = new TElJAdESPKIObjects();
			FOCSPValues = new TElJAdESPKIObjects();
			FOtherValues = new SBJSON.TElJsonArray();
		}
		
		public override void Destroy()
		{
			object o_ = FCRLValues; SBUtils.__Global.FreeAndNil(ref o_); FCRLValues = (SBJAdESCore.TElJAdESPKIObjects)(o_);
			o_ = FOCSPValues; SBUtils.__Global.FreeAndNil(ref o_); FOCSPValues = (SBJAdESCore.TElJAdESPKIObjects)(o_);
			o_ = FOtherValues; SBUtils.__Global.FreeAndNil(ref o_); FOtherValues = (SBJSON.TElJsonArray)(o_);
			base.Destroy();
		}
		
		/// <summary>
		/// Empties the contents but keeps the three part objects, so references obtained through
		/// the properties stay valid.
		/// </summary>
		public override void Clear()
		{
			FCRLValues.Clear();
			FOCSPValues.Clear();
			FOtherValues.Clear();
		}
		
		public override bool IsEmpty()
		{
			// True only when all three parts are empty.
			bool Result = FCRLValues.IsEmpty() && FOCSPValues.IsEmpty() && (FOtherValues.Length == 0);

			return Result;
		}
		
		public override void LoadFromJSON(SBJSON.TElJsonObject JSON, short Version)
		{
			// Clear runs before the null check, so even a failed call leaves this object empty; a
			// missing key leaves its part empty rather than raising an error.
			Clear();

			if (JSON == null)
			{
				throw new EElJAdESError(SBJAdESCore.__Global.SB_JADES_ERROR_NO_JSON_OBJECT, Convert.ToString(SBJAdESCore.__Global.SNoJsonObjectAvailable));
			}

			SBJSON.TElJsonArray arr;

			arr = JSON.GetArrayIfExists("crlVals");
			if (arr != null)
			{
				FCRLValues.LoadFromJSON(arr, Version);
			}

			arr = JSON.GetArrayIfExists("ocspVals");
			if (arr != null)
			{
				FOCSPValues.LoadFromJSON(arr, Version);
			}

			arr = JSON.GetArrayIfExists("otherVals");
			if (arr != null)
			{
				// Other values are taken over with Assign rather than parsed, so any JSON shape
				// inside the array is accepted.
				FOtherValues.Assign(arr);
			}
		}
		
		/// <summary>
		/// Empty parts are left out, so an object with no values saves as an empty JSON object, and
		/// loading that back gives the same empty state.
		/// </summary>
		public override TElJsonObject SaveToJSON(short Version)
		{
			TElJsonObject Result;

			Result = new SBJSON.TElJsonObject();

			if (!FCRLValues.IsEmpty())
			{
				Result.SetValue("crlVals", FCRLValues.SaveToJSON(Version));
			}

			if (!FOCSPValues.IsEmpty())
			{
				Result.SetValue("ocspVals", FOCSPValues.SaveToJSON(Version));
			}

			if (FOtherValues.Length > 0)
			{
				Result.SetArray("otherVals", FOtherValues);
			}

			return Result;
		}
		
		public TElJAdESPKIObjects CRLValues
		{
			get { return FCRLValues; }
		}

		public TElJAdESPKIObjects OCSPValues
		{
			get { return FOCSPValues; }
		}
		
		public SBJSON.TElJsonArray OtherValues
		{
			get { return FOtherValues; }
		}
	}
	
	/// <summary>
	/// Owning list of TElJAdESCertifiedAttrs entries, following the same add, delete, clear and
	/// JSON rules as TElJAdESPKIObjects.
	/// </summary>
	public class TElJAdESCertifiedAttrsArray : TElJAdESBaseArray
	{
		internal SBLists.ArrayList FItems;

		internal int GetCount()
		{
			int Result = FItems.Count;

			return Result;
		}
		
		/// <summary>
		/// Raises the out-of-bounds error with the index for any position outside 0..Count-1.
		/// </summary>
		public TElJAdESCertifiedAttrs GetItem(int Index)
		{
			TElJAdESCertifiedAttrs Result;

			if ((Index >= 0) && (Index < FItems.Count))
			{
				Result = FItems[Index] as TElJAdESCertifiedAttrs;
			}
			else
			{
				throw new EElJAdESError(SBJAdESCore.__Global.SB_JADES_ERROR_INDEX_OUT_OF_BOUNDS, Convert.ToString(SBJAdESCore.__Global.SFIndexOutOfBounds), Index);
			}

			return Result;
		}
		
		public TElJAdESCertifiedAttrsArray() : base()
		{
			FItems = new SBLists.ArrayList();
		}
		
		public override void Destroy()
		{
			Clear();
			object o_ = FItems; SBUtils.__Global.FreeAndNil(ref o_); FItems = (SBLists.ArrayList)(o_);
			base.Destroy();
		}
		
		/// <summary>
		/// Ownership passes to this list; null yields -1 and nothing is stored.
		/// </summary>
		public int Add(TElJAdESCertifiedAttrs AItem)
		{
			int Result;

			if (AItem != null)
			{
				Result = FItems.Add(AItem);
			}
			else
			{
				Result = -1;
			}

			return Result;
		}
		
		public void Insert(int Index, TElJAdESCertifiedAttrs AItem)
		{
			if (AItem != null)
			{
				FItems.Insert(Index, AItem);
			}
		}
		
		/// <summary>
		/// Frees the entry first and then drops its slot; only in-range indexes are accepted.
		/// </summary>
		public void Delete(int Index)
		{
			if ((Index >= 0) && (Index < FItems.Count))
			{
				TElJAdESCertifiedAttrs o_0 = FItems[Index] as TElJAdESCertifiedAttrs;
				object o_ = o_0;
				SBUtils.__Global.FreeAndNil(ref o_);
				o_0 = (TElJAdESCertifiedAttrs)(o_);
				FItems.RemoveAt(Index);
			}
			else 
			{
				throw new EElJAdESError(SBJAdESCore.__Global.SB_JADES_ERROR_INDEX_OUT_OF_BOUNDS, Convert.ToString(SBJAdESCore.__Global.SFIndexOutOfBounds), Index);
			}
		}
		
		/// <summary>
		/// Nulls each slot before freeing the entry it held, then empties the list.
		/// </summary>
		public override void Clear()
		{
			TElJAdESCertifiedAttrs item;
			int i;
			for (i = 0; i <= (int)(FItems.Count - 1); i++)
			{
				item = FItems[i] as TElJAdESCertifiedAttrs;
				FItems[i] = null;
				object o_ = item;
				SBUtils.__Global.FreeAndNil(ref o_);
				item = (TElJAdESCertifiedAttrs)(o_);
			}
			FItems.Clear();
		}
		
		public override bool IsEmpty()
		{
			bool Result = FItems.Count == 0;

			return Result;
		}
		
		/// <summary>
		/// Each element must load as a JSON object; on failure the half-built entry is freed and
		/// the error rethrown, while earlier entries are kept.
		/// </summary>
		public override void LoadFromJSON(SBJSON.TElJsonArray JSON, short Version)
		{
			TElJAdESCertifiedAttrs item;
			int i;
			Clear();

			if (JSON == null)
			{
				throw new EElJAdESError(SBJAdESCore.__Global.SB_JADES_ERROR_NO_JSON_ARRAY, Convert.ToString(SBJAdESCore.__Global.SNoJsonArrayAvailable));
			}
			
			for (i = 0; i <= (int)(JSON.Length - 1); i++)
			{
				item = new SBJAdESCore.TElJAdESCertifiedAttrs();
				try
				{
					item.LoadFromJSON(JSON.GetObject(i), Version);
					FItems.Add(item);
				}
				catch (Exception E_)
				{
					object o_ = item;
					SBUtils.__Global.FreeAndNil(ref o_);
					item = (TElJAdESCertifiedAttrs)(o_);
					throw;
				}
			}
		}
		
		/// <summary>
		/// One saved object per entry, in list order.
		/// </summary>
		public override TElJsonArray SaveToJSON(short Version)
		{
			TElJsonArray Result;
			int i;
			Result = new SBJSON.TElJsonArray();
			
			for (i = 0; i <= (int)(FItems.Count - 1); i++)
			{
				Result.Append((SBJSON.TElJsonEntity)((FItems[i] as TElJAdESCertifiedAttrs).SaveToJSON(Version)));
			}

			return Result;
		}
		
		public int Count
		{
			get { return GetCount(); }
		}
		
		/// <summary>
		/// Exposed as Items to languages that see indexers as named properties.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElJAdESCertifiedAttrs this[int Index]
		{
			get { return GetItem(Index); }
		}
	}
	
	
	/// <summary>
	/// Attribute-certificate data held in two PKI objects, stored under x509AttrCert and
	/// otherAttrCert.
	/// </summary>
	public class TElJAdESCertifiedAttrs : TElJAdESBaseObject
	{
		internal TElJAdESPKIObject FX509AttrCert;
		internal TElJAdESPKIObject FOtherAttrCert;
		

		/// <summary>
		/// Both PKI objects exist from construction on; an absent part is marked by emptiness, not
		/// by null.
		/// </summary>
		public TElJAdESCertifiedAttrs() : base()
		{
			FX509AttrCert = new TElJAdESPKIObject();
			FOtherAttrCert = new TElJAdESPKIObject();
		}
		
		public override void Destroy()
		{
			object o_ = FX509AttrCert; SBUtils.__Global.FreeAndNil(ref o_); FX509AttrCert = (SBJAdESCore.TElJAdESPKIObject)(o_);
			o_ = FOtherAttrCert; SBUtils.__Global.FreeAndNil(ref o_); FOtherAttrCert = (SBJAdESCore.TElJAdESPKIObject)(o_);
			base.Destroy();
		}
		
		public override void Clear()
		{
			FX509AttrCert.Clear();
			FOtherAttrCert.Clear();
		}
		
		/// <summary>
		/// Empty only when neither PKI object holds data.
		/// </summary>
		public override bool IsEmpty()
		{
			bool Result = FX509AttrCert.IsEmpty() && FOtherAttrCert.IsEmpty();

			return Result;
		}
		
		public override void LoadFromJSON(SBJSON.TElJsonObject JSON, short Version)
		{
			// A missing key leaves its PKI object cleared, since Clear has already run; a null
			// JSON argument raises the no-object error.
			Clear();

			if (JSON == null)
			{
				throw new EElJAdESError(SBJAdESCore.__Global.SB_JADES_ERROR_NO_JSON_OBJECT, Convert.ToString(SBJAdESCore.__Global.SNoJsonObjectAvailable));
			}

			SBJSON.TElJsonObject obj;
			
			obj = JSON.GetObjectIfExists("x509AttrCert");
			if (obj != null)
			{
				FX509AttrCert.LoadFromJSON(obj, Version);
			}
			
			obj = JSON.GetObjectIfExists("otherAttrCert");
			if (obj != null)
			{
				FOtherAttrCert.LoadFromJSON(obj, Version);
			}
		}

		/// <summary>
		/// Writes only the parts that are not empty, so a default instance saves as an empty JSON
		/// object.
		/// </summary>
		public override TElJsonObject SaveToJSON(short Version)
		{
			TElJsonObject Result;

			Result = new SBJSON.TElJsonObject();

			if (!FX509AttrCert.IsEmpty())
			{
				Result.SetValue("x509AttrCert", FX509AttrCert.SaveToJSON(Version));
			}
			
			if (!FOtherAttrCert.IsEmpty())
			{
				Result.SetValue("otherAttrCert", FOtherAttrCert.SaveToJSON(Version));
			}

			return Result;
		}
		
		public TElJAdESPKIObject X509AttrCert
		{
			get { return FX509AttrCert; }
		}

		public TElJAdESPKIObject OtherAttrCert
		{
			get { return FOtherAttrCert; }
		}
	}
	
	/// <summary>
	/// Certificate and revocation values grouped together: certificates come from the array key
	/// xVals, revocation data from the object key rVals.
	/// </summary>
	public class TElJAdESCustomValidationData : TElJAdESBaseObject
	{
		internal TElJAdESCertificateValues FCertificateValues;
		internal TElJAdESRevocationValues FRevocationValues;
		
		public TElJAdESCustomValidationData() : base()
		{
			FCertificateValues = new TElJAdESCertificateValues();
			FRevocationValues = new TElJAdESRevocationValues();
		}
		
		public override void Destroy()
		{
			object o_ = FCertificateValues; SBUtils.__Global.FreeAndNil(ref o_); FCertificateValues = (SBJAdESCore.TElJAdESCertificateValues)(o_);
			o_ = FRevocationValues; SBUtils.__Global.FreeAndNil(ref o_); FRevocationValues = (SBJAdESCore.TElJAdESRevocationValues)(o_);
			base.Destroy();
		}
		
		public override void Clear()
		{
			FCertificateValues.Clear();
			FRevocationValues.Clear();
		}
		
		public override bool IsEmpty()
		{
			// Empty only when both groups are empty.
			bool Result = FCertificateValues.IsEmpty() && FRevocationValues.IsEmpty();

			return Result;
		}

		/// <summary>
		/// xVals is looked up as an array and rVals as an object; when either lookup returns null,
		/// that group stays cleared.
		/// </summary>
		public override void LoadFromJSON(SBJSON.TElJsonObject JSON, short Version)
		{
			Clear();

			if (JSON == null)
			{
				throw new EElJAdESError(SBJAdESCore.__Global.SB_JADES_ERROR_NO_JSON_OBJECT, Convert.ToString(SBJAdESCore.__Global.SNoJsonObjectAvailable));
			}

			SBJSON.TElJsonArray arr;
			SBJSON.TElJsonObject obj;

			arr = JSON.GetArrayIfExists("xVals");
			if (arr != null)
			{
				FCertificateValues.LoadFromJSON(arr, Version);
			}

			obj = JSON.GetObjectIfExists("rVals");
			if (obj != null)
			{
				FRevocationValues.LoadFromJSON(obj, Version);
			}
		}

		/// <summary>
		/// Mirrors LoadFromJSON: each group that is not empty is written under the same key it is
		/// read from.
		/// </summary>
		public override TElJsonObject SaveToJSON(short Version)
		{
			TElJsonObject Result;

			Result = new SBJSON.TElJsonObject();
			
			if (!FCertificateValues.IsEmpty())
			{
				Result.SetValue("xVals", FCertificateValues.SaveToJSON(Version));
			}

			if (!FRevocationValues.IsEmpty())
			{
				Result.SetValue("rVals", FRevocationValues.SaveToJSON(Version));
			}

			return Result;
		}
		
		public TElJAdESCertificateValues CertificateValues
		{
			get { return FCertificateValues; }
		}

		public TElJAdESRevocationValues RevocationValues
		{
			get { return FRevocationValues; }
		}
	}

	/// <summary>
	/// Shared constants and static helpers for this namespace; Unit inherits from this class, so
	/// the same members are reachable under that name too.
	/// </summary>
	public class __Global
	{
		/// <summary>
		/// Version value passed as the Version argument of LoadFromJSON and SaveToJSON; the methods
		/// here only pass it down to nested parts.
		/// </summary>
		public const short JAdES_v1_1_1 = 1;

		/// <summary>
		/// JAdES error codes are this base plus a running number from 1 to 28;
		/// SB_JADES_ERROR_INDEX_OUT_OF_BOUNDS, for example, is base + 3.
		/// </summary>
		public const int SB_JSON_ERROR_JADES_BASE = 738560;
		public const int SB_JADES_ERROR_INTERNAL_ERROR = (int)(SB_JSON_ERROR_JADES_BASE + 1);
		public const int SB_JADES_ERROR_NOT_IMPLEMENTED = (int)(SB_JSON_ERROR_JADES_BASE + 2);
		public const int SB_JADES_ERROR_INDEX_OUT_OF_BOUNDS = (int)(SB_JSON_ERROR_JADES_BASE + 3);
		public const int SB_JADES_ERROR_INVALID_PARAMATER = (int)(SB_JSON_ERROR_JADES_BASE + 4);
		public const int SB_JADES_ERROR_NO_JSON_OBJECT = (int)(SB_JSON_ERROR_JADES_BASE + 5);
		public const int SB_JADES_ERROR_NO_JSON_ARRAY = (int)(SB_JSON_ERROR_JADES_BASE + 6);
		public const int SB_JADES_ERROR_UNSUPPORTED_HASH_ALGORITHM = (int)(SB_JSON_ERROR_JADES_BASE + 7);
		public const int SB_JADES_ERROR_UNKNOWN_SIGN_ALGORITHM = (int)(SB_JSON_ERROR_JADES_BASE + 8);
		public const int SB_JADES_ERROR_INVALID_SIGN_ALGORITHM = (int)(SB_JSON_ERROR_JADES_BASE + 9);
		public const int SB_JADES_ERROR_NOT_RFC3161_TIMESTAMP_TOKEN = (int)(SB_JSON_ERROR_JADES_BASE + 10);
		public const int SB_JADES_ERROR_TIMESTAMP_FAILED = (int)(SB_JSON_ERROR_JADES_BASE + 11);
		public const int SB_JADES_ERROR_SIGNING_CERTIFICATE_NOT_FOUND = (int)(SB_JSON_ERROR_JADES_BASE + 12);
		public const int SB_JADES_ERROR_RETRIEVED_CERTIFICATE_NOT_MATCH = (int)(SB_JSON_ERROR_JADES_BASE + 13);
		public const int SB_JADES_ERROR_RETRIEVED_CRL_NOT_MATCH = (int)(SB_JSON_ERROR_JADES_BASE + 14);
		public const int SB_JADES_ERROR_RETRIEVED_OCSP_RESPONSE_NOT_MATCH = (int)(SB_JSON_ERROR_JADES_BASE + 15);
		public const int SB_JADES_ERROR_REMOTE_SIGN_FAILED = (int)(SB_JSON_ERROR_JADES_BASE + 16);
		public const int SB_JADES_ERROR_NO_PRIVATE_KEY = (int)(SB_JSON_ERROR_JADES_BASE + 17);
		public const int SB_JADES_ERROR_SAVE_FAILED_NOT_SIGNED = (int)(SB_JSON_ERROR_JADES_BASE + 18);
		public const int SB_JADES_ERROR_INVALID_JSON_OBJECT = (int)(SB_JSON_ERROR_JADES_BASE + 19);
		public const int SB_JADES_ERROR_TIMESTAMP_FAILED_NO_CANON_METHOD = (int)(SB_JSON_ERROR_JADES_BASE + 20);
		public const int SB_JADES_ERROR_UNKNOWN_CANON_METHOD = (int)(SB_JSON_ERROR_JADES_BASE + 21);
		public const int SB_JADES_ERROR_ETSIU_HEADER_LOAD_FAILED = (int)(SB_JSON_ERROR_JADES_BASE + 22);
		public const int SB_JADES_ERROR_INVALID_JSON_VALUE_TYPE = (int)(SB_JSON_ERROR_JADES_BASE + 23);
		public const int SB_JADES_ERROR_COMPACT_FORM_SAVE_FAILED = (int)(SB_JSON_ERROR_JADES_BASE + 24);
		public const int SB_JADES_ERROR_INVALID_B64_VALUE = (int)(SB_JSON_ERROR_JADES_BASE + 25);
		public const int SB_JADES_ERROR_BAD_ASYNC_STATE = (int)(SB_JSON_ERROR_JADES_BASE + 26);
		public const int SB_JADES_ERROR_NO_ASYNC_SIGNATURE = (int)(SB_JSON_ERROR_JADES_BASE + 27);
		public const int SB_JADES_ERROR_CANT_UPGRADE_SIGNATURE_LEVEL = (int)(SB_JSON_ERROR_JADES_BASE + 28);

		/// <summary>
		/// Formats with a {0} slot are raised together with the value that fills it, such as the
		/// failing index or the unsupported algorithm.
		/// </summary>
		public const String SFIndexOutOfBounds = "Index out of bounds ({0}).";
		public const String SFUnsupportedHashAlgorithm = "Hash algorithm not supported: {0}";
		public const String SFUnsupportedHashAlgorithmInt = "Hash algorithm not supported: {0}";
		public const String SNoJsonObjectAvailable = "No JSON object available.";
		public const String SNoJsonArrayAvailable = "No JSON array available.";
		public const String SNotRFC3161TimestampToken = "Failed to parse timestamp token its not IETF RFC 3161";

		/// <summary>
		/// Maps a JAdES hash name to the library's integer algorithm id. Matching is exact and
		/// case-sensitive, so "s256" or " S256" raise the unsupported-hash error carrying the given
		/// name.
		/// </summary>
		public static int JAdESStringToHashAlgorithm(string Value)
		{
            int Result;

			if (Value == "S224")
			{
				Result = 28935;
			}
			else if (Value == "S256")
			{
				Result = 28932;
			}
			else if (Value == "S384")
			{
				Result = 28933;
			}
			else if (Value == "S512")
			{
				Result = 28934;
			}
			else if (Value == "S3-256")
			{
				Result = 28946;
			}
			else if (Value == "S3-384")
			{
				Result = 28944;
			}
			else if (Value == "S3-512")
			{
				Result = 28945;
			}
			else
			{
				throw new EElJAdESError(SBJAdESCore.__Global.SB_JADES_ERROR_UNSUPPORTED_HASH_ALGORITHM, Convert.ToString(SBJAdESCore.__Global.SFUnsupportedHashAlgorithm), Value);
			}

			return Result;
		}
		
		/// <summary>
		/// Inverse of JAdESStringToHashAlgorithm for the same seven ids, so passing the id for
		/// "S3-384" returns "S3-384". Any other value raises the unsupported-hash error with the
		/// number as its argument.
		/// </summary>
		public static string JAdESHashAlgorithmToString(int Value)
		{
			string Result;
            switch (Value)
            {
                case 28935:
                    Result = "S224";
                    break;
                case 28932:
                    Result = "S256";
                    break;
                case 28933:
                    Result = "S384";
                    break;
                case 28934:
                    Result = "S512";
                    break;
                case 28946:
                    Result = "S3-256";
                    break;
                case 28944:
                    Result = "S3-384";
                    break;
                case 28945:
                    Result = "S3-512";
                    break;
                default:
                    throw new EElJAdESError(SBJAdESCore.__Global.SB_JADES_ERROR_UNSUPPORTED_HASH_ALGORITHM, Convert.ToString(SBJAdESCore.__Global.SFUnsupportedHashAlgorithm), Value);
            }

			return Result;
		}

		/// <summary>
		/// Returns parsed timestamp info, or null when Data cannot be read. Data is first tried as
		/// a CMS timestamp token; if that fails, it is treated as a complete timestamp reply whose
		/// embedded CMS is extracted and parsed instead.
		/// </summary>
		internal static SBTSPClient.TElClientTSPInfo ParseTimestampInfo(byte[] Data)
		{
			SBTSPClient.TElClientTSPInfo Result = new SBTSPClient.TElClientTSPInfo();

			int ret_val;
			
			// Zero means success; any other result sends Data down the reply path.
			ret_val = Result.ParseCMS(Data);

			if (ret_val != 0)
			{
				byte[] content;
				int server_result;
				int failure_info;
				string status_string;
				
				// These defaults mean that if ProcessReply throws and the exception is swallowed,
				// the status check below fails and no content is parsed.
				content = SBUtils.__Global.EmptyArray();

				server_result = 2;
				failure_info = 0;

				// The client only unpacks the reply; it is created without an owner and freed
				// right after use.
				TElFileTSPClientExt tsp_client = new SBJAdESCore.TElFileTSPClientExt(null);

				try
				{
					ret_val = tsp_client.ProcessReply(Data, out server_result, out failure_info, out content, out status_string);
				}
				catch (Exception E_)
				{
					// DefaultExceptionHandler decides whether the error propagates. When it
					// returns false, ret_val keeps the non-zero code from the first ParseCMS, so
					// the method ends by returning null.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E_, ""))
					{
						throw;
					}
				}
				object o_0 = tsp_client;
				SBUtils.__Global.FreeAndNil(ref o_0);
				tsp_client = (SBJAdESCore.TElFileTSPClientExt)(o_0);

				// The CMS content is parsed only when the reply was processed without error and
				// the server status is 0 or 1; any other status keeps ret_val non-zero.
				if ((ret_val == 0) && ((server_result == 0) || (server_result == 1)))
				{
					ret_val = Result.ParseCMS(content);
				}

				// The extracted content is released whether or not it was parsed.
				SBUtils.__Global.ReleaseArray(ref content);
				
				object o_ = null;
				// On any remaining failure the info object is freed and null is returned, so
				// callers must check the result instead of expecting an exception.
				if (ret_val != 0)
				{
					o_ = Result;
					SBUtils.__Global.FreeAndNil(ref o_);
					Result = (SBTSPClient.TElClientTSPInfo)(o_);
				}
			}

			return Result;
		}
	}
	
	/// <summary>
	/// Subclass that gives code in this namespace access to ProcessReply with out parameters,
	/// forwarding to the base method unchanged.
	/// </summary>
	internal class TElFileTSPClientExt : SBTSPClient.TElFileTSPClient
	{
		// Problems with ProcessReply signature on other platforms
		protected internal int ProcessReply(byte[] Reply, out int ServerResult, out int FailureInfo, out byte[] ReplyCMS, out string StatusString)
		{
            int ProcessReply_result = default(int);
			ProcessReply_result = base.ProcessReply(Reply, out ServerResult, out FailureInfo, out ReplyCMS, out StatusString);
			return ProcessReply_result;
		}

		public TElFileTSPClientExt(SBBaseClasses.TSBComponentBase AOwner)
			:
			base(AOwner)
		{
			
		}
		
		/// <summary>
		/// Parameterless constructor; ParseTimestampInfo uses the owner overload with null instead.
		/// </summary>
		public TElFileTSPClientExt()
			:
			base()
		{
			
		}
	}

	/// <summary>
	/// Declares nothing of its own; it only makes the __Global members reachable under the name
	/// Unit.
	/// </summary>
	public class Unit : SBJAdESCore.__Global
	{
	}
	
	/// <summary>
	/// Signer commitment: an object id under commId plus an optional raw JSON array of qualifiers
	/// under commQuals.
	/// </summary>
	public class TElJAdESSignerCommitment : TElJAdESBaseObject
	{
		internal TElJAdESObjectId FCommitmentId;
		internal SBJSON.TElJsonArray FQualifyingInfo;
		
		public TElJAdESSignerCommitment() : base()
		{
			FCommitmentId = new TElJAdESObjectId();
			FQualifyingInfo = new SBJSON.TElJsonArray();
		}
		
		public override void Destroy()
		{
			object o_ = FQualifyingInfo; SBUtils.__Global.FreeAndNil(ref o_); FQualifyingInfo = (SBJSON.TElJsonArray)(o_);
			o_ = FCommitmentId; SBUtils.__Global.FreeAndNil(ref o_); FCommitmentId = (SBJAdESCore.TElJAdESObjectId)(o_);
			base.Destroy();
		}
		
		/// <summary>
		/// Empties both parts but keeps the objects themselves.
		/// </summary>
		public override void Clear()
		{
			FCommitmentId.Clear();
			FQualifyingInfo.Clear();
		}
		
		public override bool IsEmpty()
		{
			// Depends on the commitment id alone, so qualifiers without an id still count as
			// empty.
			bool Result = FCommitmentId.IsEmpty();

			return Result;
		}
		
		public override void LoadFromJSON(SBJSON.TElJsonObject JSON, short Version)
		{
			Clear();

			if (JSON == null)
			{
				throw new EElJAdESError(SBJAdESCore.__Global.SB_JADES_ERROR_NO_JSON_OBJECT, Convert.ToString(SBJAdESCore.__Global.SNoJsonObjectAvailable));
			}

			// commId is looked up with GetObjectIfExists and passed on as returned, so
			// TElJAdESObjectId.LoadFromJSON decides how a missing commId is handled.
			FCommitmentId.LoadFromJSON(JSON.GetObjectIfExists("commId"), Version);
			SBJSON.TElJsonArray Q = JSON.GetArrayIfExists("commQuals");
			if (Q != null)
			{
				// Qualifiers are stored with Assign and not interpreted.
				FQualifyingInfo.Assign(Q);
			}
		}
		
		/// <summary>
		/// commId is written on every call, even when the id is empty, while commQuals is written
		/// only when it has at least one element.
		/// </summary>
		public override TElJsonObject SaveToJSON(short Version)
		{
			TElJsonObject Result;

			Result = new SBJSON.TElJsonObject();

			Result.SetValue("commId", FCommitmentId.SaveToJSON(Version));
			if (FQualifyingInfo.Length > 0)
			{
				Result.SetArray("commQuals", FQualifyingInfo);
			}

			return Result;
		}
		
		public TElJAdESObjectId CommitmentId
		{
			get { return FCommitmentId; }
		}

		public SBJSON.TElJsonArray QualifyingInfo
		{
			get { return FQualifyingInfo; }
		}
	}

	/// <summary>
	/// One entry of a q-array: a media type, an encoding and a raw JSON array of values stored
	/// under qVals.
	/// </summary>
	public class TElJAdESQArrayItem : TElJAdESBaseObject
	{
		internal string FMediaType;
		internal string FEncoding;
		internal SBJSON.TElJsonArray FValues;

		/// <summary>
		/// Both strings start empty and the values array is created here, so none of the three is
		/// null after construction.
		/// </summary>
		public TElJAdESQArrayItem() : base()
		{
			FMediaType = SBStrUtils.__Global.EmptyString;
			FEncoding = SBStrUtils.__Global.EmptyString;
			FValues = new SBJSON.TElJsonArray();
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FMediaType);
			SBUtils.__Global.ReleaseString(ref FEncoding);
			object o_ = FValues; SBUtils.__Global.FreeAndNil(ref o_); FValues = (SBJSON.TElJsonArray)(o_);
			base.Destroy();
		}

		public override void Clear()
		{
			FMediaType = SBStrUtils.__Global.EmptyString;
			FEncoding = SBStrUtils.__Global.EmptyString;			
			FValues.Clear();
		}
		
		public override bool IsEmpty()
		{
			// Empty only when the values array, the media type and the encoding are all empty;
			// setting any one of them makes the item non-empty.
			bool Result = ((FValues.Length == 0) && SBStrUtils.__Global.StringIsEmpty(FMediaType) && SBStrUtils.__Global.StringIsEmpty(FEncoding));
			
			return Result;
		}

		public override void LoadFromJSON(SBJSON.TElJsonObject JSON, short Version)
		{
			Clear();

			if (JSON == null)
			{
				throw new EElJAdESError(SBJAdESCore.__Global.SB_JADES_ERROR_NO_JSON_OBJECT, Convert.ToString(SBJAdESCore.__Global.SNoJsonObjectAvailable));
			}

			// mediaType and encoding fall back to the empty string when absent; qVals, if present,
			// is stored with Assign without checking its elements.
			FMediaType = SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "mediaType", SBStrUtils.__Global.EmptyString);
			FEncoding = SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "encoding", SBStrUtils.__Global.EmptyString);

			SBJSON.TElJsonArray arr;

			arr = JSON.GetArrayIfExists("qVals");
			if (arr != null)
			{
				FValues.Assign(arr);
			}
		}

		/// <summary>
		/// Both strings are passed to SaveStringToJSON on every call; the values array is added
		/// only when it has elements.
		/// </summary>
		public override TElJsonObject SaveToJSON(short Version)
		{
			TElJsonObject Result;

			Result = new SBJSON.TElJsonObject();

			SBJWCrypto.__Global.SaveStringToJSON(Result, "mediaType", FMediaType);
			SBJWCrypto.__Global.SaveStringToJSON(Result, "encoding", FEncoding);

			if (FValues.Length != 0)
			{
				Result.SetArray("qVals", FValues);
			}

			return Result;
		}
		
		public string MediaType
		{
			get { return FMediaType; }
			set { FMediaType = value; }
		}

		public string Encoding
		{
			get { return FEncoding; }
			set { FEncoding = value; }
		}
		
		public TElJsonArray Values
		{
			get { return FValues; }
		}
	}

	/// <summary>
	/// Owning list of q-array items, with the same ownership, bounds and load/save behaviour as the
	/// other collections here.
	/// </summary>
	public class TElJAdESQArrays : TElJAdESBaseArray
	{
		internal SBLists.ArrayList FItems;

		internal int GetCount()
		{
			int Result = FItems.Count;

			return Result;
		}
		
		/// <summary>
		/// An out-of-range index raises the out-of-bounds error carrying that index.
		/// </summary>
		public TElJAdESQArrayItem GetItem(int Index)
		{
			TElJAdESQArrayItem Result;

			if ((Index >= 0) && (Index < FItems.Count))
			{
				Result = FItems[Index] as TElJAdESQArrayItem;
			}
			else
			{
				throw new EElJAdESError(SBJAdESCore.__Global.SB_JADES_ERROR_INDEX_OUT_OF_BOUNDS, Convert.ToString(SBJAdESCore.__Global.SFIndexOutOfBounds), Index);
			}

			return Result;
		}
		
		public TElJAdESQArrays() : base()
		{
			FItems = new SBLists.ArrayList();
		}
		
		public override void Destroy()
		{
			Clear();
			object o_ = FItems; SBUtils.__Global.FreeAndNil(ref o_); FItems = (SBLists.ArrayList)(o_);
			base.Destroy();
		}
		
		/// <summary>
		/// Null is refused with -1; otherwise the item becomes owned by this list.
		/// </summary>
		public int Add(TElJAdESQArrayItem AItem)
		{
			int Result;

			if (AItem != null)
			{
				Result = FItems.Add(AItem);
			}
			else
			{
				Result = -1;
			}

			return Result;
		}
		
		public void Insert(int Index, TElJAdESQArrayItem AItem)
		{
			if (AItem != null)
			{
				FItems.Insert(Index, AItem);
			}
		}
		
		/// <summary>
		/// Frees the item, then removes its slot.
		/// </summary>
		public void Delete(int Index)
		{
			if ((Index >= 0) && (Index < FItems.Count))
			{
				TElJAdESQArrayItem o_0 = FItems[Index] as TElJAdESQArrayItem;
				object o_ = o_0;
				SBUtils.__Global.FreeAndNil(ref o_);
				o_0 = (TElJAdESQArrayItem)(o_);
				FItems.RemoveAt(Index);
			}
			else 
			{
				throw new EElJAdESError(SBJAdESCore.__Global.SB_JADES_ERROR_INDEX_OUT_OF_BOUNDS, Convert.ToString(SBJAdESCore.__Global.SFIndexOutOfBounds), Index);
			}
		}
		
		/// <summary>
		/// Slots are nulled before their items are freed, then the list is emptied.
		/// </summary>
		public override void Clear()
		{
			TElJAdESQArrayItem item;
			int i;
			for (i = 0; i <= (int)(FItems.Count - 1); i++)
			{
				item = FItems[i] as TElJAdESQArrayItem;
				FItems[i] = null;
				object o_ = item;
				SBUtils.__Global.FreeAndNil(ref o_);
				item = (TElJAdESQArrayItem)(o_);
			}
			FItems.Clear();
		}
		
		public override bool IsEmpty()
		{
			bool Result = FItems.Count == 0;

			return Result;
		}
		
		/// <summary>
		/// Clears first; an element that fails frees its new item and rethrows, keeping the
		/// elements loaded before it.
		/// </summary>
		public override void LoadFromJSON(SBJSON.TElJsonArray JSON, short Version)
		{
			TElJAdESQArrayItem item;
			int i;
			Clear();

			if (JSON == null)
			{
				throw new EElJAdESError(SBJAdESCore.__Global.SB_JADES_ERROR_NO_JSON_ARRAY, Convert.ToString(SBJAdESCore.__Global.SNoJsonArrayAvailable));
			}
			
			for (i = 0; i <= (int)(JSON.Length - 1); i++)
			{
				item = new SBJAdESCore.TElJAdESQArrayItem();
				try
				{
					item.LoadFromJSON(JSON.GetObject(i), Version);
					FItems.Add(item);
				}
				catch (Exception E_)
				{
					object o_ = item;
					SBUtils.__Global.FreeAndNil(ref o_);
					item = (TElJAdESQArrayItem)(o_);
					throw;
				}
			}
		}
		
		/// <summary>
		/// Saves each item in list order into a new array.
		/// </summary>
		public override TElJsonArray SaveToJSON(short Version)
		{
			TElJsonArray Result;
			int i;
			Result = new SBJSON.TElJsonArray();
			
			for (i = 0; i <= (int)(FItems.Count - 1); i++)
			{
				Result.Append((SBJSON.TElJsonEntity)((FItems[i] as TElJAdESQArrayItem).SaveToJSON(Version)));
			}

			return Result;
		}
		
		public int Count
		{
			get { return GetCount(); }
		}
		
		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElJAdESQArrayItem this[int Index]
		{
			get { return GetItem(Index); }
		}
	}
	
	/// <summary>
	/// Identifies a responder by key bytes, by name bytes, or both, stored under byKey and byName.
	/// </summary>
	public class TElJAdESResponderId : TElJAdESBaseObject
	{
		internal byte[] FByKey;
		internal byte[] FByName;
		
		public TElJAdESResponderId() : base()
		{
			FByKey = SBUtils.__Global.EmptyArray();
			FByName = SBUtils.__Global.EmptyArray();
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArrays(ref FByKey, ref FByName);
			base.Destroy();
		}
		
		/// <summary>
		/// Resets both fields to empty arrays rather than null.
		/// </summary>
		public override void Clear()
		{
			FByKey = SBUtils.__Global.EmptyArray();
			FByName = SBUtils.__Global.EmptyArray();
		}
		
		public override bool IsEmpty()
		{
			// A null array counts as length 0, so a null assigned through the properties is
			// treated like an empty array here.
			bool Result = ((FByKey == null ? 0 : ((System.Array)(FByKey)).Length) == 0) && ((FByName == null ? 0 : ((System.Array)(FByName)).Length) == 0);
			
			return Result;
		}

		public override void LoadFromJSON(SBJSON.TElJsonObject JSON, short Version)
		{
			Clear();

			if (JSON == null)
			{
				throw new EElJAdESError(SBJAdESCore.__Global.SB_JADES_ERROR_NO_JSON_OBJECT, Convert.ToString(SBJAdESCore.__Global.SNoJsonObjectAvailable));
			}
			// Both fields are overwritten with whatever GetJSONByteArrayUrl returns for their
			// keys, so that helper decides what a missing key yields.
			FByKey = SBJWCrypto.__Global.GetJSONByteArrayUrl(JSON, "byKey", false);
			FByName = SBJWCrypto.__Global.GetJSONByteArrayUrl(JSON, "byName", false);
		}

		/// <summary>
		/// Both byte arrays are passed to SaveByteArrayToJSON on every call, whatever their length.
		/// </summary>
		public override TElJsonObject SaveToJSON(short Version)
		{
			TElJsonObject Result;

			Result = new SBJSON.TElJsonObject();
			
			SBJWCrypto.__Global.SaveByteArrayToJSON(Result, "byKey", FByKey);
			SBJWCrypto.__Global.SaveByteArrayToJSON(Result, "byName", FByName);
			
			return Result;
		}
		
		/// <summary>
		/// The setters store the array reference as given, with no length or null check.
		/// </summary>
		public byte[] ByName
		{
			get { return FByName; }
			set { FByName = value; }
		}

		public byte[] ByKey
		{
			get { return FByKey; }
			set { FByKey = value; }
		}
	}	
}
