namespace SBKMIPAttributes 
{
	using System;
	using SBKMIPEncodingCommon;
	using SBBufferUtils;
	
	
	/// <summary>
	/// Inherited from TElKMIPIntegerAttribute, TElKMIPDigitalSignatureAlgorithmAttribute represents the Digital Signature Algorithm attribute. 
	/// It is used as part of the TElKMIPAttributes class to store Digital Signature Algorithm attribute for an object. 
	/// The attribute is read-only and may appear more than once. 
	/// </summary>
	public class TElKMIPDigitalSignatureAlgorithmAttribute : TElKMIPIntegerAttribute
	{
		
		protected internal override void SetValue(int Value)
		{
			int _dummy1= Value;
			// Only codes 1 to 16 are accepted, and anything else throws without touching FValue.
			// So a failed set leaves the previous value in place.
			if ((_dummy1 >= 1) && (_dummy1 <= 16))
			{
				FValue = Value;
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Unknown Digital Signature Algorithm");
			}
		}
		
		
		public TElKMIPDigitalSignatureAlgorithmAttribute() : base()
		{
			// Clear runs before the flags are set, so a new instance starts unset. IsSet stays
			// false until SetValue succeeds.
			Clear();
			FName = "Digital Signature Algorithm";
			FReadOnly = true;
			FMultiple = true;
		}
		
		public TElKMIPDigitalSignatureAlgorithmAttribute(int Value, int Index = 0) : this()
		{
			SetValue(Value);
			FIndex = Index;
		}
		
		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool SaveIndex = true)
		{
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
			}
			
			base.SaveToNode(ANode, SaveIndex);
			// The value is written as item type 5 with FValue. The extra tag names the
			// enumeration, so a reader can tell the integer is a signature algorithm code.
			ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_VALUE, 5, FValue, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DIGITAL_SIGNATURE_ALGORITHM));
		}
		
		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE))
			{
				// Clearing first means a load that throws partway leaves the attribute unset
				// instead of keeping old data.
				Clear();
				int I= LoadFromBaseNode(ANode);
				if (I >= 0)
				{
					int Buf= ANode[I].ValueAsInteger;
					int _dummy1= Buf;
					// This range check is the same one SetValue does. A node with an out-of-range
					// code fails here with the same message before any value is stored.
					if ((_dummy1 >= 1) && (_dummy1 <= 16))
					{
						SetValue(Buf);
					}
					else
					{
						throw new SBKMIPConstants.EElKMIPError("Unknown Digital Signature Algorithm");
					}
				}
				else
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
				// LoadFromBaseNode may leave the base part unset even when it returns an index.
				// This check rejects such a node after the value has already been read.
				if (!IsSet())
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Wrong Tag Name");
			}
		}
		
		public override bool IsSupportedObject(int ObjectType)
		{
			bool Result= false;
			int _dummy1= ObjectType;
			// Object types 1 and 9 are the only ones this attribute may be attached to, and every
			// other type returns false.
			if ((_dummy1 == 1) || (_dummy1 == 9))
			{
				Result = true;
			}
			return Result;
		}
	}
	
	
	/// <summary>
	/// Inherited from TElKMIPAttribute, TElKMIPBooleanAttribute represents a boolean attribute. 
	/// It is used as part of the TElKMIPAttributes class to store boolean attributes for an object. 
	/// The class introduces a Value property. 
	/// Value represents the value of the attribute. 
	/// In addition, the class reimplements the IsSet, Clear, Assign, SaveToNode and LoadFromNode methods of the base class. 
	/// </summary>
	public class TElKMIPBooleanAttribute : TElKMIPAttribute
	{
		
		protected internal bool FValue;
		
		protected internal bool FIsSetValue;
		
		protected internal void SetValue(bool Value)
		{
			// FIsSetValue records that a value was given. false is a valid value, so FValue alone
			// cannot show whether the attribute is set.
			FIsSetValue = true;
			FValue = Value;
		}
		
		protected internal override void Clear()
		{
			base.Clear();
			// Only the set flag is reset; FValue keeps its last value. IsSet and SaveToNode go by
			// the flag, not by FValue.
			FIsSetValue = false;
		}
		
		public override bool IsSet()
		{
			bool Result= base.IsSet() && FIsSetValue;
			return Result;
		}
		
		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool SaveIndex = true)
		{
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
			}
			
			base.SaveToNode(ANode, SaveIndex);
			ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_VALUE, FValue));
		}
		
		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE))
			{
				Clear();
				int I= LoadFromBaseNode(ANode);
				if (I >= 0)
				{
					SetValue(ANode[I].ValueAsBoolean);
				}
				else
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
				if (!IsSet())
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Wrong Tag Name");
			}
		}
		
		public override void Assign(TElKMIPAttribute Source)
		{
			if (!(Source is TElKMIPBooleanAttribute))
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			FValue = ((TElKMIPBooleanAttribute)Source).Value;
			// The source's set flag is copied too, so assigning from an unset attribute yields an
			// unset one even though Value is copied.
			FIsSetValue = ((TElKMIPBooleanAttribute)Source).IsSetValue;
		}
		
		public bool Value
		{
			get
			{
				return FValue;
			}
			set
			{
				SetValue(value);
			}
		}
		
		public bool IsSetValue
		{
			get
			{
				return FIsSetValue;
			}
		}
	}
	
	
	/// <summary>
	/// Inherited from TElKMIPAttribute, TElKMIPCustomAttribute is used to represent custom attributes. 
	/// It is used as part of the TElKMIPAttributes class to store custom text attributes for an object. 
	/// The class introduces Name and Value properties. 
	/// Value represents the value of the attribute. 
	/// In addition, the class reimplements the IsSet, Clear, Assign, SaveToNode and LoadFromNode methods of the base class. 
	/// </summary>
	public class TElKMIPCustomAttribute : TElKMIPAttribute
	{
		protected internal string FValue;
		
		protected internal override void Clear()
		{
			base.Clear();
			FValue = "";
		}
		
		public TElKMIPCustomAttribute(string Name, string Value = "") : base()
		{
			// Value defaults to an empty string. The name passed here is the one the base writes
			// when saving.
			FValue = Value;
			FName = Name;
			FMultiple = false;
		}
		
		public override bool IsSet()
		{
			// Only the base state decides IsSet, so an empty Value still counts as set and is
			// saved as an empty text string.
			bool Result= base.IsSet();
			return Result;
		}
		
		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool SaveIndex = true)
		{
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
			}
			
			base.SaveToNode(ANode, SaveIndex);
			// The value is written as item type 7 with FValue as its text.
			ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_VALUE, 7, FValue));
		}
		
		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE))
			{
				Clear();
				int I= LoadFromBaseNode(ANode);
				if (I >= 0)
				{
					FValue = ANode[I].ValueAsString;
				}
				else
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
				if (!IsSet())
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Wrong Tag Name");
			}
		}
		
		public override void Assign(TElKMIPAttribute Source)
		{
			if (!(Source is TElKMIPCustomAttribute))
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			// Name is copied after base.Assign, so the source's custom name is the one kept.
			FName = ((TElKMIPCustomAttribute)Source).Name;
			FValue = ((TElKMIPCustomAttribute)Source).Value;
		}
		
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
		
		public string Value
		{
			get
			{
				return FValue;
			}
			set
			{
				FValue = value;
			}
		}
	}
}
