/*
 * Two body-part reference types keep their data in arrays and release those arrays in Destroy
 * before calling the base teardown. TElBodyPartPath holds a list of integers and converts it to
 * and from an ASN.1 SEQUENCE of INTEGERs through SaveToTag and LoadFromTag. TElExtendedFailInfo
 * keeps an OID and a value as byte arrays, set and read through its properties.
 */
using System;
using SBUtils;
using SBConstants;
using SBRDN;
using SBX509;
using SBASN1;
using SBTSPCommon;
using SBPKCS10;
using SBASN1Tree;
using SBASN1Builder;
using SBReferencedStore;

namespace SBCMC
{
	public class TElBodyPartPath : TElBodyPartReference
	{
		internal int[] FBodyPartPath;
		internal int[] GetBodyPartPath() { return FBodyPartPath; }
		internal void  SetBodyPartPath(int[]  Value) {FBodyPartPath = SBBufferUtils.__Global.CloneArray<int>(Value);}
		public TElBodyPartPath() 
		{
			// Starts with an empty path, so SaveToTag throws until a path is assigned.
			SBUtils.__Global.SetLength(ref FBodyPartPath, 0);
		}
		
		public TElBodyPartPath(int[] Value) : this()
		{
			// Assigns the given array directly rather than going through SetBodyPartPath.
			FBodyPartPath = Value;
		}
		
		public override void  Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FBodyPartPath);
			base.Destroy();
		}
		
		protected internal override void SaveToTag( TElASN1CustomTag Tag)
		{
			// A null or empty path is rejected before the tag is touched.
			if ((FBodyPartPath != null ? FBodyPartPath.Length : 0) == 0)
				throw new EElCertificateRequestError("BodyPartPath property should contain at least one value");
			
			if (Tag != null)
			{
				// Any tag that is not a constrained tag fails this cast with InvalidCastException,
				// not the error thrown below.
				TElASN1ConstrainedTag PathTag = (TElASN1ConstrainedTag) Tag;
				// 0x30 is the ASN.1 universal SEQUENCE tag.
				PathTag.TagId = 0x30;
				
				TElASN1SimpleTag SegTag;
				// Each element becomes one INTEGER child in order; for example, path {1, 4} gives
				// a SEQUENCE holding INTEGER 1 and then INTEGER 4.
				for (int I = 0; I <= (FBodyPartPath != null ? FBodyPartPath.Length : 0) - 1; I++)
				{
					SegTag = (TElASN1SimpleTag) PathTag.GetField(PathTag.AddField(false));
					SBASN1Tree.__Global.ASN1WriteInteger(SegTag, FBodyPartPath[I]);
				}
			}
			else
				throw new EElCertificateRequestError("Wrong ASN.1 tag type");
		}
		
		protected internal override void LoadFromTag(TElASN1CustomTag Tag)
		{
			TElASN1SimpleTag SegTag;
			
			if (Tag != null)
			{
				TElASN1ConstrainedTag PathTag = (TElASN1ConstrainedTag) Tag;
				
				// Resizing to the child count replaces any earlier path, and a tag with no
				// children gives an empty path.
				SBUtils.__Global.SetLength(ref FBodyPartPath, PathTag.Count);
				
				for (int I = 0; I <= PathTag.Count - 1; I++)
				{
					// Every child must be a simple tag; a constructed child fails the cast.
					SegTag = (TElASN1SimpleTag) PathTag.GetField(I);
					FBodyPartPath[I] = SBASN1Tree.__Global.ASN1ReadInteger(SegTag);
				}
			}
			else
				throw new EElCertificateRequestError("Wrong ASN.1 tag type");
		}
		
		public int[] BodyPartPath
		{
			get { return GetBodyPartPath(); }
			set { SetBodyPartPath(value); }
		}
	}

	public class TElExtendedFailInfo : TElBodyPartReference
	{
		internal byte[] FFailInfoOID;
		internal byte[] FFailInfoValue;
		internal byte[] GetFailInfoOID() { return FFailInfoOID; }
		internal void  SetFailInfoOID(byte[] Value) {FFailInfoOID = SBBufferUtils.__Global.CloneArray<byte>(Value);}
		internal byte[] GetFailInfoValue() { return FFailInfoValue; }
		internal void  SetFailInfoValue(byte[] Value) {FFailInfoValue = SBBufferUtils.__Global.CloneArray<byte>(Value);}
		
		public override void  Destroy()
		{
			// Both arrays are released before the base teardown, in the same order as
			// TElBodyPartPath.Destroy.
			SBUtils.__Global.ReleaseArrays(ref FFailInfoOID, ref FFailInfoValue);
			base.Destroy();
		}
		
		public byte[] FailInfoOID
		{
			get { return GetFailInfoOID(); }
			set { SetFailInfoOID(value); }
		}
		
		public byte[] FailInfoValue
		{
			get { return GetFailInfoValue(); }
			set { SetFailInfoValue(value); }
		}
	}
}
