/*
 * Defines KMIP attribute value holders and converts each to and from a TElKMIPNode tree. The
 * revocation reason and RNG parameter classes store enumerated codes in int fields, where 0 means
 * absent. SaveToNode appends one child node per present field to the caller's node, and
 * LoadFromNode clears the object, scans the node's children by tag and validates each value. The
 * RNG parameter list owns its items, which Add creates empty for callers to fill. The remaining
 * classes derive from string, integer, date-time or boolean attribute bases and set only a display
 * name, a read-only flag, value checks and the object types they apply to.
 */
using System;
using SBConstants;
using SBKMIPConstants;
using SBUtils;
using SBKMIPEncodingCommon;
using SBStrUtils;
using SBBufferUtils;
using SBLists;
using static SBKMIPEncodingCommon.__Global;
using static SBBufferUtils.__Global;

namespace SBKMIPAttributes
{
	/// <summary>
	/// Holds a revocation reason code with an optional message, serialized as a structure node; a
	/// code of 0 means nothing has been set.
	/// </summary>
	public class TElKMIPRevocationReason : SBBaseClasses.TSBDisposableBase
	{
		private const int KMIP_TYPE_STRUCTURE = 1;
		private const int KMIP_TYPE_ENUMERATION = 5;
		private const int KMIP_TYPE_TEXT_STRING = 7;

		/// <summary>
		/// Stays 0 after Clear; any nonzero value has passed SetReasonCode's 1..7 range check.
		/// </summary>
		protected internal int FReasonCode;
		protected internal string FMessage;
		
		/// <summary>
		/// Rejects any value outside 1..7 and keeps the previous code, so 3 is stored while 0 or 8
		/// throws EElKMIPError.
		/// </summary>
		protected internal void SetReasonCode(int Value)
		{
			if ((Value >= 1) && (Value <= 7))
				FReasonCode = Value;
			else
				throw new EElKMIPError("Unknown Revocation Reason Code");
		}
		
		public TElKMIPRevocationReason()
		{
			this.Clear();
		}
		
		/// <summary>
		/// The chained constructor clears first, so an out-of-range code makes construction itself
		/// throw.
		/// </summary>
		public TElKMIPRevocationReason(int ReasonCode)
			: this()
		{
			this.SetReasonCode(ReasonCode);
		}
		
		public void  Clear()
		{
			FReasonCode = 0;
			FMessage = "";
		}
		
		/// <summary>
		/// Only the code decides this, so an object holding just a message still counts as unset.
		/// </summary>
		public bool IsSet()
		{
			bool result = (FReasonCode > 0);
			return result;
		}
		
		/// <summary>
		/// Refuses to write an unset reason. AsAttributeValue picks the outer tag: the
		/// attribute-value tag when the reason is embedded as an attribute's value, otherwise the
		/// revocation-reason tag. Children are appended and existing children of ANode are left in
		/// place.
		/// </summary>
		public void  SaveToNode(TElKMIPNode ANode, bool AsAttributeValue = false)
		{
			if (!this.IsSet())
				throw new EElKMIPError("Invalid Revocation Reason");
			
			if (AsAttributeValue)
				ANode.TagName = SB_KMIP_TAG_ATTRIBUTE_VALUE;
			else 
				ANode.TagName = SB_KMIP_TAG_REVOCATION_REASON;
			ANode.TagType = KMIP_TYPE_STRUCTURE;
			ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_REVOCATION_REASON_CODE, KMIP_TYPE_ENUMERATION, (int)FReasonCode, null));
			// An empty message is omitted, so an empty message and an absent one serialize the
			// same way.
			if (FMessage != "")
				ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_REVOCATION_MESSAGE, KMIP_TYPE_TEXT_STRING, FMessage));
		}
		
		/// <summary>
		/// Accepts only the outer tag that SaveToNode would have chosen for the same
		/// AsAttributeValue. Children with other tags are ignored, and a repeated tag overwrites
		/// the earlier value because the loop visits every child in order.
		/// </summary>
		public void  LoadFromNode(TElKMIPNode ANode, bool AsAttributeValue = false)
		{
			if ((AsAttributeValue && CompareContent(ANode.TagName, SB_KMIP_TAG_ATTRIBUTE_VALUE)) || (!AsAttributeValue && CompareContent(ANode.TagName, SB_KMIP_TAG_REVOCATION_REASON)))
			{
				this.Clear();
				int I;
				int RealValue;
				int LastIndex = ANode.ChildNodesCount - 1;
				for (I = 0; I <= LastIndex; I++)
				{
					if (CompareContent(ANode[I].TagName, SB_KMIP_TAG_REVOCATION_REASON_CODE))
					{
						RealValue = ANode[I].ValueAsInteger;
						// Checks the range before calling the setter, so an out-of-range code read
						// from the node fails with the same error text.
						if ((RealValue >= 1) && (RealValue <= 7))
							this.SetReasonCode(RealValue);
						else
							throw new EElKMIPError("Unknown Revocation Reason Code");
					}
					if (CompareContent(ANode[I].TagName, SB_KMIP_TAG_REVOCATION_MESSAGE))
						FMessage = ANode[I].ValueAsString;
				}
				
				// Fails when no reason code child was found, even if a message was present.
				if (!this.IsSet())
					throw new EElKMIPError("Invalid Cryptographic Parameters");
			}
			else 
				throw new EElKMIPError("Wrong Tag Name");
		}
		
		/// <summary>
		/// Copies both values directly without validating them, so an unset source with code 0
		/// leaves this object unset too.
		/// </summary>
		public void  Assign(TElKMIPRevocationReason Source)
		{
			FReasonCode = Source.ReasonCode;
			FMessage = Source.Message;
		}
		
		public int ReasonCode
		{
			get { return FReasonCode; }
			// Goes through SetReasonCode, so assignments through the property are range-checked.
			set { this.SetReasonCode(value); }
		}
		
		public string Message
		{
			get { return FMessage; }
			set { FMessage = value; }
		}
	}
	
	/// <summary>
	/// Random number generator parameters: the RNG algorithm is required and every other field is
	/// optional, where 0 means absent. Prediction resistance keeps a separate presence flag because
	/// false is a meaningful value.
	/// </summary>
	public class TElKMIPRNGParameters : SBBaseClasses.TSBDisposableBase
	{
		private const int KMIP_TYPE_STRUCTURE = 1;
		private const int KMIP_TYPE_INTEGER = 2;
		private const int KMIP_TYPE_ENUMERATION = 5;

		protected internal int FRNGAlgorithm;
		protected internal int FCryptographicAlgorithm;
		protected internal int FCryptographicLength;
		protected internal int FHashAlgorithm;
		protected internal int FDRBGAlgorithm;
		protected internal int FRecommendedCurve;
		protected internal int FFIPS186Variation;
		protected internal bool FPredictionResistance;
		/// <summary>
		/// Records whether prediction resistance was supplied at all, because FPredictionResistance
		/// alone cannot tell false from absent.
		/// </summary>
		protected internal bool FIsSetPredictionResistance;
		
		/// <summary>
		/// Accepts 1..6; other values throw and leave the field unchanged.
		/// </summary>
		protected internal void SetRNGAlgorithm(int Value)
		{
			if ((Value >= 1) && (Value <= 6))
				FRNGAlgorithm = Value;
			else
				throw new EElKMIPError("Unknown RNG Algorithm");
		}
		
		protected internal void SetCryptographicAlgorithm(int Value)
		{
			if ((Value >= 1) && (Value <= 27))
				FCryptographicAlgorithm = Value;
			else
				throw new EElKMIPError("Unknown Cryptographic Algorithm");
		}
		
		/// <summary>
		/// Applies no range check; SaveToNode writes the length only when it is positive, so 0 or a
		/// negative value is dropped on save.
		/// </summary>
		protected internal void SetCryptographicLength(int Value = 0)
		{
			FCryptographicLength = Value;
		}
		
		protected internal void SetHashAlgorithm(int Value)
		{
			if ((Value >= 1) && (Value <= 13))
				FHashAlgorithm = Value;
			else
				throw new EElKMIPError("Unknown Hash Algorithm");
		}
		
		protected internal void SetDRBGAlgorithm(int Value)
		{
			if ((Value >= 1) && (Value <= 5))
				FDRBGAlgorithm = Value;
			else
				throw new EElKMIPError("Unknown DRBG Algorithm");
		}
		
		protected internal void SetRecommendedCurve(int Value)
		{
			if ((Value >= 1) && (Value <= 68))
				FRecommendedCurve = Value;
			else
				throw new EElKMIPError("Unknown Recommended Curve");
		}
		
		protected internal void SetFIPS186Variation(int Value)
		{
			if ((Value >= 1) && (Value <= 7))
				FFIPS186Variation = Value;
			else
				throw new EElKMIPError("Unknown FIPS186 Variation");
		}
		
		/// <summary>
		/// Marks the value present whether it is true or false.
		/// </summary>
		protected internal void SetPredictionResistance(bool Value)
		{
			FIsSetPredictionResistance = true;
			FPredictionResistance = Value;
		}
		
		/// <summary>
		/// Zeroes every numeric field and marks prediction resistance absent, which is the state in
		/// which IsSet returns false.
		/// </summary>
		protected internal void Clear()
		{
			FCryptographicAlgorithm = 0;
			FCryptographicLength = 0;
			FHashAlgorithm = 0;
			FRNGAlgorithm = 0;
			FDRBGAlgorithm = 0;
			FRecommendedCurve = 0;
			FFIPS186Variation = 0;
			FIsSetPredictionResistance = false;
		}
		
		public TElKMIPRNGParameters()
		{
			this.Clear();
		}
		
		public TElKMIPRNGParameters(int RNGAlgorithm)
			: this()
		{
			FRNGAlgorithm = RNGAlgorithm;
		}
		
		public bool IsSet()
		{
			bool result = (FRNGAlgorithm > 0);
			return result;
		}
		
		/// <summary>
		/// Writes the required algorithm first, then each optional field in a fixed order and only
		/// when it is positive or flagged. For example, RNGAlgorithm 2 with HashAlgorithm 4 and
		/// nothing else produces exactly two children.
		/// </summary>
		public void  SaveToNode(TElKMIPNode ANode)
		{
			if (!this.IsSet())
				throw (new EElKMIPError("Invalid RNG Parameters"));
			ANode.TagName = SB_KMIP_TAG_RNG_PARAMETERS;
			ANode.TagType = KMIP_TYPE_STRUCTURE;
			ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_RNG_ALGORITHM, KMIP_TYPE_ENUMERATION, (int)FRNGAlgorithm, null));
			if (FCryptographicAlgorithm > 0)
				ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_CRYPTOGRAPHIC_ALGORITHM, KMIP_TYPE_ENUMERATION, (int)FCryptographicAlgorithm, null));
			if (FCryptographicLength > 0)
				ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_CRYPTOGRAPHIC_LENGTH, KMIP_TYPE_INTEGER, (int)FCryptographicLength, null));
			if (FHashAlgorithm > 0)
				ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_HASH_ALGORITHM, KMIP_TYPE_ENUMERATION, (int)FHashAlgorithm, null));
			if (FDRBGAlgorithm > 0)
				ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_DRBG_ALGORITHM, KMIP_TYPE_ENUMERATION, (int)FDRBGAlgorithm, null));
			if (FRecommendedCurve > 0)
				ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_RECOMMENDED_CURVE, KMIP_TYPE_ENUMERATION, (int)FRecommendedCurve, null));
			if (FFIPS186Variation > 0)
				ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_FIPS186_VARIATION, KMIP_TYPE_ENUMERATION, (int)FFIPS186Variation, null));
			// Uses the boolean form of the node constructor, which takes only a tag and a value.
			if (FIsSetPredictionResistance)
				ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_PREDICTION_RESISTANCE, FPredictionResistance));
		}
		
		/// <summary>
		/// Mirrors SaveToNode: the object is cleared, each known child tag is range-checked and
		/// stored, unknown tags are skipped, and a later duplicate overwrites an earlier one. The
		/// cryptographic length is taken without checks.
		/// </summary>
		public void  LoadFromNode(TElKMIPNode ANode)
		{
			if (CompareContent(ANode.TagName, SB_KMIP_TAG_RNG_PARAMETERS))
			{
				this.Clear();
				int I;
				int RealValue;
				int LastIndex = ANode.ChildNodesCount - 1;
				for (I = 0; I <= LastIndex; I++)
				{
					if (CompareContent(ANode[I].TagName, SB_KMIP_TAG_RNG_ALGORITHM))
					{
						RealValue = ANode[I].ValueAsInteger;
						if ((RealValue >= 1) && (RealValue <= 6))
							this.SetRNGAlgorithm(RealValue);
						else
							throw new EElKMIPError("Unknown RNG Algorithm");
					}
					if (CompareContent(ANode[I].TagName, SB_KMIP_TAG_CRYPTOGRAPHIC_ALGORITHM))
					{
						RealValue = ANode[I].ValueAsInteger;
						if ((RealValue >= 1) && (RealValue <= 27))
							this.SetCryptographicAlgorithm(RealValue);
						else
							throw new EElKMIPError("Unknown Cryptographic Algorithm");
					}
					if (CompareContent(ANode[I].TagName, SB_KMIP_TAG_CRYPTOGRAPHIC_LENGTH))
						this.SetCryptographicLength(ANode[I].ValueAsInteger);
					if (CompareContent(ANode[I].TagName, SB_KMIP_TAG_HASH_ALGORITHM))
					{
						RealValue = ANode[I].ValueAsInteger;
						if ((RealValue >= 1) && (RealValue <= 13))
							this.SetHashAlgorithm(RealValue);
						else
							throw new EElKMIPError("Unknown Hash Algorithm");
					}
					if (CompareContent(ANode[I].TagName, SB_KMIP_TAG_DRBG_ALGORITHM))
					{
						RealValue = ANode[I].ValueAsInteger;
						if ((RealValue >= 1) && (RealValue <= 5))
							this.SetDRBGAlgorithm(RealValue);
						else
							throw new EElKMIPError("Unknown DRBG Algorithm");
					}
					if (CompareContent(ANode[I].TagName, SB_KMIP_TAG_RECOMMENDED_CURVE))
					{
						RealValue = ANode[I].ValueAsInteger;
						if ((RealValue >= 1) && (RealValue <= 68))
							this.SetRecommendedCurve(RealValue);
						else
							throw new EElKMIPError("Unknown Recommended Curve");
					}
					if (CompareContent(ANode[I].TagName, SB_KMIP_TAG_FIPS186_VARIATION))
					{
						RealValue = ANode[I].ValueAsInteger;
						if ((RealValue >= 1) && (RealValue <= 7))
							this.SetFIPS186Variation(RealValue);
						else
							throw new EElKMIPError("Unknown FIPS186 Variation");
					}
					if (CompareContent(ANode[I].TagName, SB_KMIP_TAG_PREDICTION_RESISTANCE))
						this.SetPredictionResistance(ANode[I].ValueAsBoolean);
				}
				
				// Requires that an RNG algorithm child was present among the children.
				if (!this.IsSet())
					throw new EElKMIPError("Invalid RNG Parameters");
			}
			else 
				throw new EElKMIPError("Wrong Tag Name");
		}
		
		/// <summary>
		/// Copies the presence flag along with the boolean, so an absent prediction resistance
		/// stays absent in the copy.
		/// </summary>
		public void  Assign(TElKMIPRNGParameters Source)
		{
			FRNGAlgorithm = Source.RNGAlgorithm;
			FCryptographicAlgorithm = Source.CryptographicAlgorithm;
			FCryptographicLength = Source.CryptographicLength;
			FHashAlgorithm = Source.HashAlgorithm;
			FDRBGAlgorithm = Source.DRBGAlgorithm;
			FRecommendedCurve = Source.RecommendedCurve;
			FFIPS186Variation = Source.FIPS186Variation;
			FPredictionResistance = Source.PredictionResistance;
			FIsSetPredictionResistance = Source.IsSetPredictionResistance;
		}
		
		public int RNGAlgorithm
		{
			get { return FRNGAlgorithm; }
			set { this.SetRNGAlgorithm(value); }
		}
		
		public int CryptographicAlgorithm
		{
			get { return FCryptographicAlgorithm; }
			set { this.SetCryptographicAlgorithm(value); }
		}
		
		public int CryptographicLength
		{
			get { return FCryptographicLength; }
			set { this.SetCryptographicLength(value); }
		}
		
		public int HashAlgorithm
		{
			get { return FHashAlgorithm; }
			set { this.SetHashAlgorithm(value); }
		}
		
		public int DRBGAlgorithm
		{
			get { return FDRBGAlgorithm; }
			set { this.SetDRBGAlgorithm(value); }
		}
		
		public int RecommendedCurve
		{
			get { return FRecommendedCurve; }
			set { this.SetRecommendedCurve(value); }
		}
		
		public int FIPS186Variation
		{
			get { return FFIPS186Variation; }
			set { this.SetFIPS186Variation(value); }
		}
		
		public bool PredictionResistance
		{
			get { return FPredictionResistance; }
			// Assigning either value through the property also marks it present.
			set { this.SetPredictionResistance(value); }
		}
		
		/// <summary>
		/// Read-only; it becomes true only through the PredictionResistance setter, LoadFromNode or
		/// Assign.
		/// </summary>
		public bool IsSetPredictionResistance
		{
			get { return FIsSetPredictionResistance; }
		}
	}
	
	/// <summary>
	/// Owns a list of RNG parameter objects. Add appends an empty item and returns its index, and
	/// callers fill it through the indexer.
	/// </summary>
	public class TElKMIPRNGParametersList : SBBaseClasses.TSBDisposableBase
	{
		protected internal ArrayList FItems;
		
		/// <summary>
		/// Returns null for an index at or past Count instead of throwing; a negative index reaches
		/// ArrayList, which throws ArgumentOutOfRangeException.
		/// </summary>
		protected internal TElKMIPRNGParameters GetItems(int Index)
		{
			TElKMIPRNGParameters result;
			if (Index < FItems.Count)
				result = FItems[Index] as TElKMIPRNGParameters;
			else 
				result = null;
			return result;
		}
		
		protected internal int GetCount()
		{
			int result = FItems.Count;
			return result;
		}
		
		public TElKMIPRNGParametersList()
			: base()
		{
			FItems = new ArrayList();
		}
		
		/// <summary>
		/// FreeAndNil takes an object by reference, so the list goes through an object-typed local
		/// and the result is cast back into FItems before base cleanup.
		/// </summary>
		public override void  Destroy()
		{
			if (FItems.Count > 0)
				this.Clear();
			object Items = FItems;
			SBUtils.__Global.FreeAndNil(ref Items);
			FItems = (ArrayList)Items;
			base.Destroy();
		}
		
		/// <summary>
		/// Empties this list, then for each source item adds a fresh object and copies into it. Two
		/// source items give new indexes 0 and 1, and a null source leaves the list empty.
		/// </summary>
		public void  Assign(TElKMIPRNGParametersList Source)
		{
			this.Clear();
			if (Source != null)
			{
				int i;
				int NewIndex;
				int LastIndex = Source.Count - 1;
				for (i = 0; i <= LastIndex; i++)
				{
					NewIndex = this.Add();
					this.GetItems(NewIndex).Assign(Source[i]);
				}
			}
		}
		
		/// <summary>
		/// Frees the item before removing its slot, so the removed object must not be used
		/// afterwards; later items shift down by one index.
		/// </summary>
		public void  Remove(int Index)
		{
			(FItems[Index] as TElKMIPRNGParameters).Free();
			FItems.RemoveAt(Index);
		}
		
		/// <summary>
		/// Returns the ArrayList index of the new item, which equals Count - 1 after the call.
		/// </summary>
		public int Add()
		{
			int result = FItems.Add(new TElKMIPRNGParameters());
			return result;
		}
		
		public void  Clear()
		{
			FItems.Clear();
		}
		
		/// <summary>
		/// Exposes the indexer under the name Items to other .NET languages.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElKMIPRNGParameters this[int Index]
		{
			get { return GetItems(Index); }
		}
		public int Count
		{
			get { return GetCount(); }
		}
	}

	/// <summary>
	/// Read-only string attribute that counts as set only when the base agrees and the value is
	/// non-empty.
	/// </summary>
	public class TElKMIPUniqueIdentifierAttribute : TElKMIPStringAttribute
	{
		public TElKMIPUniqueIdentifierAttribute(string Value = "")
		{
			FValue = Value;
			FName = "Unique Identifier";
			FReadOnly = true;
		}
		
		public override bool IsSet()
		{
			bool result = base.IsSet() && FValue != "";
			return result;
		}
	}
	
	/// <summary>
	/// Read-only integer attribute limited to the two certificate type constants, written as an
	/// enumeration value.
	/// </summary>
	public class TElKMIPCertificateTypeAttribute : TElKMIPIntegerAttribute
	{
		private const int KMIP_TYPE_ENUMERATION = 5;
		private const int CERTIFICATE_TYPE_X509 = 1;
		private const int CERTIFICATE_TYPE_PGP = 2;
		private const int OBJECT_TYPE_CERTIFICATE = 1;

		/// <summary>
		/// Accepts only CERTIFICATE_TYPE_X509..CERTIFICATE_TYPE_PGP; any other value throws and
		/// keeps the current value.
		/// </summary>
		protected internal override void SetValue(int Value)
		{
			if ((Value >= CERTIFICATE_TYPE_X509) && (Value <= CERTIFICATE_TYPE_PGP))
				FValue = Value;
			else
				throw new EElKMIPError("Unknown Certificate Type");
		}
		
		public TElKMIPCertificateTypeAttribute()
			: base()
		{
			// Clear runs before the name and flag are assigned, so they are not reset by it.
			this.Clear();
			FName = "Certificate Type";
			FReadOnly = true;
		}
		
		public TElKMIPCertificateTypeAttribute(int Value)
			: this()
		{
			this.SetValue(Value);
		}
		
		/// <summary>
		/// Lets the base class write its part of the node, then appends the attribute-value child
		/// holding the enumeration.
		/// </summary>
		public override void  SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
		{
			if (!IsSet())
				throw new EElKMIPError("Invalid Attribute");
			
			base.SaveToNode(ANode, SaveIndex);
			
			ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_VALUE, KMIP_TYPE_ENUMERATION, (int)FValue, SB_KMIP_TAG_CERTIFICATE_TYPE));
		}
		
		/// <summary>
		/// LoadFromBaseNode returns the index of the value child; a negative result is treated as a
		/// missing value and throws.
		/// </summary>
		public override void  LoadFromNode(TElKMIPNode ANode)
		{
			if (CompareContent(ANode.TagName, SB_KMIP_TAG_ATTRIBUTE))
			{
				this.Clear();
				
				int Index = this.LoadFromBaseNode(ANode);
				if (Index >= 0)
				{
					int RealValue = ANode[Index].ValueAsInteger;
					if ((RealValue >= CERTIFICATE_TYPE_X509) && (RealValue <= CERTIFICATE_TYPE_PGP))
						this.SetValue(RealValue);
					else
						throw new EElKMIPError("Unknown Certificate Type");
				}
				else 
					throw new EElKMIPError("Invalid Attribute");
				if (!IsSet())
					throw new EElKMIPError("Invalid Attribute");
			}
			else 
				throw new EElKMIPError("Wrong Tag Name");
		}
		
		/// <summary>
		/// Applies only to the certificate object type.
		/// </summary>
		public override bool IsSupportedObject(int ObjectType)
		{
			bool result = (ObjectType == OBJECT_TYPE_CERTIFICATE);
			return result;
		}
	}
	
	/// <summary>
	/// Read-only integer attribute written with the interval node type.
	/// </summary>
	public class TElKMIPLeaseTimeAttribute : TElKMIPIntegerAttribute
	{
		private const int KMIP_TYPE_INTERVAL = 10;

		/// <summary>
		/// Stores any integer unchecked, including 0 and negative values.
		/// </summary>
		protected internal override void SetValue(int Value)
		{
			FValue = Value;
		}
		
		public TElKMIPLeaseTimeAttribute()
			: base()
		{
			this.Clear();
			FName = "Lease Time";
			FReadOnly = true;
		}
		
		public TElKMIPLeaseTimeAttribute(int Value)
			: this()
		{
			this.SetValue(Value);
		}
		
		public override void  SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
		{
			if (!IsSet())
				throw new EElKMIPError("Invalid Attribute");
			
			base.SaveToNode(ANode, SaveIndex);
			
			// Passes null as the last constructor argument, unlike the certificate type, which
			// passes its own tag there.
			ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_VALUE, KMIP_TYPE_INTERVAL, (int)FValue, null));
		}
		
		public override void  LoadFromNode(TElKMIPNode ANode)
		{
			if (CompareContent(ANode.TagName, SB_KMIP_TAG_ATTRIBUTE))
			{
				this.Clear();
				
				int Index = this.LoadFromBaseNode(ANode);
				if (Index >= 0)
					this.SetValue(ANode[Index].ValueAsInteger);
				else 
					throw new EElKMIPError("Invalid Attribute");
				if (!IsSet())
					throw new EElKMIPError("Invalid Attribute");
			}
			else 
				throw new EElKMIPError("Wrong Tag Name");
		}
	}
	
	/// <summary>
	/// Read-only date attribute; storage and serialization come entirely from
	/// TElKMIPDateTimeAttribute.
	/// </summary>
	public class TElKMIPInitialDateAttribute : TElKMIPDateTimeAttribute
	{
		public TElKMIPInitialDateAttribute()
			: base()
		{
			FName = "Initial Date";
			FReadOnly = true;
		}
		
		public TElKMIPInitialDateAttribute(DateTime Value)
			: this()
		{
			this.SetValue(Value);
		}
	}
	
	/// <summary>
	/// Read-only date attribute limited to the symmetric key and split key object types.
	/// </summary>
	public class TElKMIPProcessStartDateAttribute : TElKMIPDateTimeAttribute
	{
		private const int OBJECT_TYPE_SYMMETRIC_KEY = 2;
		private const int OBJECT_TYPE_SPLIT_KEY = 5;

		public TElKMIPProcessStartDateAttribute()
			: base()
		{
			FName = "Process Start Date";
			FReadOnly = true;
		}
		
		public TElKMIPProcessStartDateAttribute(DateTime Value)
			: this()
		{
			this.SetValue(Value);
		}
		
		/// <summary>
		/// Returns true only for OBJECT_TYPE_SYMMETRIC_KEY (2) or OBJECT_TYPE_SPLIT_KEY (5).
		/// </summary>
		public override bool IsSupportedObject(int ObjectType)
		{
			bool result = (ObjectType == OBJECT_TYPE_SYMMETRIC_KEY) || (ObjectType == OBJECT_TYPE_SPLIT_KEY);
			return result;
		}
	}
	
	/// <summary>
	/// Read-only date attribute with the same object-type restriction as the process start date.
	/// </summary>
	public class TElKMIPProtectStopDateAttribute : TElKMIPDateTimeAttribute
	{
		private const int OBJECT_TYPE_SYMMETRIC_KEY = 2;
		private const int OBJECT_TYPE_SPLIT_KEY = 5;

		public TElKMIPProtectStopDateAttribute()
			: base()
		{
			FName = "Protect Stop Date";
			FReadOnly = true;
		}

		public TElKMIPProtectStopDateAttribute(DateTime Value)
			: this()
		{
			this.SetValue(Value);
		}
		
		public override bool IsSupportedObject(int ObjectType)
		{
			bool result = (ObjectType == OBJECT_TYPE_SYMMETRIC_KEY) || (ObjectType == OBJECT_TYPE_SPLIT_KEY);
			return result;
		}
	}
	
	/// <summary>
	/// Read-only date attribute with no object-type restriction of its own.
	/// </summary>
	public class TElKMIPDestroyDateAttribute : TElKMIPDateTimeAttribute
	{
		public TElKMIPDestroyDateAttribute()
			: base()
		{
			FName = "Destroy Date";
			FReadOnly = true;
		}
		
		public TElKMIPDestroyDateAttribute(DateTime Value)
			: this()
		{
			this.SetValue(Value);
		}
	}
	
	public class TElKMIPCompromiseOccurrenceDateAttribute : TElKMIPDateTimeAttribute
	{
		public TElKMIPCompromiseOccurrenceDateAttribute()
			: base()
		{
			FName = "Compromise Occurrence Date";
			FReadOnly = true;
		}
		
		public TElKMIPCompromiseOccurrenceDateAttribute(DateTime Value)
			: this()
		{
			this.SetValue(Value);
		}
	}
	
	public class TElKMIPCompromiseDateAttribute : TElKMIPDateTimeAttribute
	{
		public TElKMIPCompromiseDateAttribute()
			: base()
		{
			FName = "Compromise Date";
			FReadOnly = true;
		}
		
		public TElKMIPCompromiseDateAttribute(DateTime Value)
			: this()
		{
			this.SetValue(Value);
		}
	}
	
	public class TElKMIPArchiveDateAttribute : TElKMIPDateTimeAttribute
	{
		public TElKMIPArchiveDateAttribute()
			: base()
		{
			FName = "Archive Date";
			FReadOnly = true;
		}
		
		public TElKMIPArchiveDateAttribute(DateTime Value)
			: this()
		{
			this.SetValue(Value);
		}
	}
	
	/// <summary>
	/// Read-only boolean attribute; Clear runs before the name and flag are set.
	/// </summary>
	public class TElKMIPFreshAttribute : TElKMIPBooleanAttribute
	{
		public TElKMIPFreshAttribute()
			: base()
		{
			this.Clear();
			FName = "Fresh";
			FReadOnly = true;
		}
		
		public TElKMIPFreshAttribute(bool Value)
			: this()
		{
			this.SetValue(Value);
		}
	}
	
	/// <summary>
	/// String attribute that does not set FReadOnly, so the base class default applies.
	/// </summary>
	public class TElKMIPContactInformationAttribute : TElKMIPStringAttribute
	{
		public TElKMIPContactInformationAttribute(string Value = "")
		{
			FValue = Value;
			FName = "Contact Information";
		}
		
		/// <summary>
		/// Defers entirely to the base, so unlike the unique identifier it adds no non-empty check.
		/// </summary>
		public override bool IsSet()
		{
			bool result = base.IsSet();
			return result;
		}
	}
	
	/// <summary>
	/// Read-only date attribute built the same way as the other date attributes.
	/// </summary>
	public class TElKMIPLastChangeDateAttribute : TElKMIPDateTimeAttribute
	{
		public TElKMIPLastChangeDateAttribute()
			: base()
		{
			FName = "Last Change Date";
			FReadOnly = true;
		}

		public TElKMIPLastChangeDateAttribute(DateTime Value)
			: this()
		{
			this.SetValue(Value);
		}
	}
}
