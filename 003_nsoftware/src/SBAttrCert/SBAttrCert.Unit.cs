/*
 * Converts parts of an attribute certificate between typed objects and ASN.1 tag trees. Each
 * class's LoadFromTag checks the field count and each field's tag type, throws
 * EElAttrCertificateError 37377 on any mismatch, and then fills its fields. SaveToTag sets the
 * outer tag id to 48 and appends the fields in the same order, so a loaded object writes back the
 * same layout. TElACAttribute is the generic attribute: ExtractOID and CreateInstance let a caller
 * read an attribute's OID first and pick the class for it. The four subclasses at the end only set
 * FType in their constructors.
 */
using System;

using SBASN1Tree;
using SBLists;
using SBConstants;
using SBUtils;
using SBAlgorithmIdentifier;
using SBX509Ext;
using SBBaseClasses;

namespace SBAttrCert
{
	public class Unit : __Global
	{
		public Unit()
		{
		}
	}


	/// <summary>
	/// Holds issuer names, serial and an optional issuer unique ID, read from fields 0, 1 and an
	/// optional field 2 of its tag.
	/// </summary>
	public class TElACIssuerSerial : TSBDisposableBase
	{
		protected internal TElGeneralNames FIssuer;
		protected internal byte[] FSerial;
		protected internal byte[] FIssuerUID;

		public TElACIssuerSerial() : base()
		{
			FIssuer = new TElGeneralNames();
			// Starts from the bytes of a one-character string instead of an empty array.
			FSerial = SBUtils.__Global.BytesOfString(new string('\0', 1));
			FIssuerUID = SBUtils.__Global.EmptyArray();
		}


		public override void Destroy()
		{
			object __tempObject2 = FIssuer;
			SBUtils.__Global.FreeAndNil(ref __tempObject2);
			FIssuer = (TElGeneralNames)__tempObject2;
			SBUtils.__Global.ReleaseArrays(ref FIssuerUID, ref FSerial);
			base.Destroy();
		}

		
		public void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			// Fewer than two fields is rejected. Exactly three fields adds the unique ID. With
			// four or more, only the first two are read and the rest are ignored.
			if (Tag.Count < 2)
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");

			TElASN1ConstrainedTag tag = (TElASN1ConstrainedTag)(Tag.GetField(0));
			FIssuer.LoadFromTag(tag, false);

			TElASN1SimpleTag simpletag = (TElASN1SimpleTag)(Tag.GetField(1));
			if (!simpletag.CheckType(2, false))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			FSerial = simpletag.Content;

			if (Tag.Count == 3)
			{
				simpletag = (TElASN1SimpleTag)(Tag.GetField(2));
				if (!simpletag.CheckType(3, false))
					throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
				FIssuerUID = __Global.ACReadBitString(simpletag.Content);
			}
		}


		public void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			Tag.TagId = 48;

			TElASN1ConstrainedTag tag = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
			FIssuer.SaveToTag(tag);
			
			TElASN1SimpleTag simpletag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
			simpletag.TagId = 2;
			simpletag.Content = FSerial;
			
			// A null or empty IssuerUID writes no third field, so loading that output into a new
			// object leaves IssuerUID at its empty default.
			if (FIssuerUID != null && FIssuerUID.Length > 0)
			{
				simpletag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
				simpletag.TagId = 3;
				simpletag.Content = __Global.ACWriteBitString(FIssuerUID);
			}
		}

		
		public TElGeneralNames Issuer
		{
			get { return FIssuer; }
		}
		
		
		public byte[] Serial
		{
			get { return FSerial; }
			set { FSerial = value; }
		}
		
		
		public byte[] IssuerUID
		{
			get { return FIssuerUID; }
			set { FIssuerUID = value; }
		}
	}


	public class TElACObjectDigestInfo : TSBDisposableBase
	{
		protected internal TSBDigestedObjectType FDigestedObjType;		
		/// <summary>
		/// Stays null until loaded or assigned; SaveToTag throws 37378 without it.
		/// </summary>
		protected internal TElAlgorithmIdentifier FDigestAlg;
		protected internal byte[] FObjDigest;

		public TElACObjectDigestInfo() : base()
		{
			FDigestedObjType = TSBDigestedObjectType.dotUnknown;
			FObjDigest = SBUtils.__Global.EmptyArray();
		}
		
		
		public override void Destroy()
		{	
			object __tempObject2 = FDigestAlg;
			SBUtils.__Global.FreeAndNil(ref __tempObject2);
			FDigestAlg = (TElAlgorithmIdentifier)__tempObject2;
			SBUtils.__Global.ReleaseArray(ref FObjDigest);
			base.Destroy();
		}

		
		public void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			if (Tag.Count < 3)
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");

			TElASN1SimpleTag tag = (TElASN1SimpleTag)(Tag.GetField(0));
			if (!tag.CheckType(10, false))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			// The tag-10 value must be 1 or 2, mapping to dotPublicKey and dotPublicKeyCert; 0 or
			// any other value is rejected. SaveToTag writes the same two values back and rejects
			// dotUnknown with 37379.
			int digestedObjType = SBASN1Tree.__Global.ASN1ReadInteger(tag);
			switch (digestedObjType)
			{
				case 1:
					FDigestedObjType = TSBDigestedObjectType.dotPublicKey;
					break;
				
				case 2:
					FDigestedObjType = TSBDigestedObjectType.dotPublicKeyCert;
					break;
				
				default:
					throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			}

			TElASN1ConstrainedTag constrainedTag = (TElASN1ConstrainedTag)(Tag.GetField(1));
			FDigestAlg = TElAlgorithmIdentifier.CreateFromTag(constrainedTag);

			tag = (TElASN1SimpleTag)(Tag.GetField(2));
			if (!tag.CheckType(3, false))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			FObjDigest = __Global.ACReadBitString(tag.Content);
		}


		public void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			Tag.TagId = 48;
			TElASN1SimpleTag tag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
			tag.TagId = 10;
			switch (FDigestedObjType)
			{
				case TSBDigestedObjectType.dotPublicKey:
					tag.Content = SBBufferUtils.__Global.GetByteArrayFromByte((byte)1);
					break;

				case TSBDigestedObjectType.dotPublicKeyCert:
					tag.Content = SBBufferUtils.__Global.GetByteArrayFromByte((byte)2);
					break;
                
				default:
					throw new EElAttrCertificateError(37379, "Wrong certificate field value");
            }

			if (FDigestAlg != null) {
				TElASN1ConstrainedTag constrainedTag = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
				FDigestAlg.SaveToTag(constrainedTag);
            } else
				throw new EElAttrCertificateError(37378, "Mandatory certificate field is missing");

            tag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
			tag.TagId = 3;
			tag.Content = __Global.ACWriteBitString(FObjDigest);
        }
		
		
		public TSBDigestedObjectType DigestedObjType
		{
			get { return FDigestedObjType; }
			set { FDigestedObjType = value; }
		}
		
		
		public TElAlgorithmIdentifier DigestAlg
		{
			get { return FDigestAlg; }
			// Destroy passes whatever object is assigned here to FreeAndNil, so assigning hands it
			// over to this object.
			set { FDigestAlg = value; }
		}
		
		
		public byte[] ObjDigest
		{
			get {return FObjDigest;}
			
			set {FObjDigest = value;}
		}
	}


	public class TElACAttribute : TSBDisposableBase
	{
		protected internal byte[] FType;
		protected internal SBLists.TElByteArrayList FValues;

		public TElACAttribute() : base()
		{
			FType = SBUtils.__Global.EmptyArray();
			FValues = new SBLists.TElByteArrayList();
		}
		
		
		public override void Destroy()
		{
			object __tempObject2 = FValues;
			SBUtils.__Global.FreeAndNil(ref __tempObject2);
			FValues = (TElByteArrayList)__tempObject2;
			SBUtils.__Global.ReleaseArray(ref FType);
			base.Destroy();
		}


		/// <summary>
		/// Applies the same outer checks as LoadFromTag (tag 48, exactly two fields, first field of
		/// type 6) but returns only the OID bytes. This lets a caller pick a class with
		/// CreateInstance before loading.
		/// </summary>
		public static byte[] ExtractOID(TElASN1ConstrainedTag Tag)
		{
			byte[] result;

			if (!Tag.CheckType(48, true))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			if (Tag.Count != 2)
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");

			TElASN1SimpleTag simpletag = (TElASN1SimpleTag)(Tag.GetField(0));
			if (!simpletag.CheckType(6, false))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");

			result = simpletag.Content;
			return result;
		}


		/// <summary>
		/// Compares the OID content against six known OIDs in turn; any unmatched OID gets a plain
		/// TElACAttribute. For example, bytes equal to SB_OID_AC_GROUP yield a TElACGroupAttribute.
		/// The result is empty until LoadFromTag is called on it.
		/// </summary>
		public static TElACAttribute CreateInstance(byte[] OID)
		{
			TElACAttribute result;

			if (SBBufferUtils.__Global.CompareContent(OID, __Global.SB_OID_AC_AUTHENTICATION_INFO))
				result = new TElACAuthenticationInfoAttribute();
			else
				if (SBBufferUtils.__Global.CompareContent(OID, __Global.SB_OID_AC_ACCESS_IDENTITY))
					result = new TElACAccessIndentityAttribute();
				else
					if (SBBufferUtils.__Global.CompareContent(OID, __Global.SB_OID_AC_CHARGING_IDENTITY))
						result = new TElACChargingIdentityAttribute();
					else
						if (SBBufferUtils.__Global.CompareContent(OID, __Global.SB_OID_AC_GROUP))
							result = new TElACGroupAttribute();
						else
							if (SBBufferUtils.__Global.CompareContent(OID, __Global.SB_OID_AC_AT_ROLE))
								result = new TElACRoleAttribute();
							else
								if (SBBufferUtils.__Global.CompareContent(OID, __Global.SB_OID_AC_AT_CLEARANCE))
									result = new TElACClearanceAttribute();
								else
									result = new TElACAttribute();

			return result;
		}


		public virtual void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			if (!Tag.CheckType(48, true))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			if (Tag.Count != 2)
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");

			TElASN1SimpleTag simpletag = (TElASN1SimpleTag)(Tag.GetField(0));
			
			if (!simpletag.CheckType(6, false))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");

			FType = simpletag.Content;
			TElASN1ConstrainedTag constrainedTag = (TElASN1ConstrainedTag)(Tag.GetField(1));
			// The second field must have tag id 49 and at least one element. An empty set is
			// rejected, matching SaveToTag's refusal to write zero values.
			if ((constrainedTag.TagId != 49) || (constrainedTag.Count == 0))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");

			byte[] tagContent = null;
			int tagContentLen;
            int i;
			// Each element is stored as its SaveToBuffer output, not as its bare content.
			// SaveToBuffer runs twice with SetLength after each call, and the length reported by
			// the first call sizes tagContent for the second.
			for ( i = 0; i <= constrainedTag.Count - 1; i ++)
			{
				simpletag = (TElASN1SimpleTag)(constrainedTag.GetField(i));
				tagContentLen = 0;
				simpletag.SaveToBuffer(ref tagContent, 0, ref tagContentLen);
				SBUtils.__Global.SetLength(ref tagContent, tagContentLen);
				simpletag.SaveToBuffer(ref tagContent, 0, ref tagContentLen);
				SBUtils.__Global.SetLength(ref tagContent, tagContentLen);
                FValues.Add(tagContent);
            }
		}


		public virtual void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			// Checked before anything is written, so an attribute with no values leaves Tag
			// untouched.
			if (FValues.Count == 0)
				throw new EElAttrCertificateError(37378, "Mandatory certificate field is missing");
			
			Tag.TagId = 48;

			TElASN1SimpleTag simpleTag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
			simpleTag.TagId = 6;
			simpleTag.Content = FType;

			TElASN1ConstrainedTag constrainedTag = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
			constrainedTag.TagId = 49;
			for (int i = 0; i <= FValues.Count - 1; i++)
			{
				simpleTag = (TElASN1SimpleTag)(constrainedTag.GetField(constrainedTag.AddField(false)));
				// Stored values already come from SaveToBuffer in LoadFromTag, so each one is
				// written with WriteHeader turned off.
				simpleTag.WriteHeader = false;
				simpleTag.Content = FValues[i];
			}
		}
		
		
		public byte[] AType
		{
			get { return FType; }
			set { FType = value; }
		}
		
		
		public TElByteArrayList Values
		{
			get { return FValues; }
		}
	}


	public class TElACAuthenticationInfoAttribute : TElACSvceAuthInfoBasedAttribute
	{
		public TElACAuthenticationInfoAttribute() : base()
		{
			// Runs after the base constructors, so this OID replaces any earlier FType. A
			// CreateInstance result for this OID therefore saves with the matching type.
			FType = __Global.SB_OID_AC_AUTHENTICATION_INFO;
		}
	}


	public class TElACAccessIndentityAttribute : TElACSvceAuthInfoBasedAttribute
	{
		public TElACAccessIndentityAttribute() : base()
		{
			FType = __Global.SB_OID_AC_ACCESS_IDENTITY;
		}
	}


	public class TElACChargingIdentityAttribute : TElACIetfAttrSyntaxBasedAttribute 
	{
		public TElACChargingIdentityAttribute() : base()
		{
			FType = __Global.SB_OID_AC_CHARGING_IDENTITY;
		}
	}


	public class TElACGroupAttribute : TElACIetfAttrSyntaxBasedAttribute 
	{
		public TElACGroupAttribute() : base()
		{
			FType = __Global.SB_OID_AC_GROUP;
		}
	}
}
