/*
 * Read-only record of one KMIP object: a name, a type code, an object code, an integer value with
 * a length, and a tag. Fields are set only by the six-argument constructor or by CopyFrom. The
 * getters return them directly, except the two text getters, which format through
 * global::AlgorithmMapper.
 */
using System;

namespace CadesSigning
{
	[ElementInfo("KMIPObject", 4865, "")]
	public class KMIPObject : SettingsItem
	{
		protected internal string Identifier;
		protected internal int TypeCode;
		protected internal int Code;
		protected internal int Value;
		protected internal int Length;
		protected internal string TagText;

		/// <summary>
		/// Copies all six fields from another KMIPObject and does not call the base CopyFrom.
		/// </summary>
		public override void CopyFrom(SettingsItem source)
		{
			if (!(source is KMIPObject))
			{
				ErrorUtils.RaiseInvalidTypeError();
			}


			Identifier = ((KMIPObject)source).Identifier;
			TypeCode = ((KMIPObject)source).TypeCode;
			Code = ((KMIPObject)source).Code;
			Value = ((KMIPObject)source).Value;
			Length = ((KMIPObject)source).Length;
			TagText = ((KMIPObject)source).TagText;
		}

		public override SettingsItem CreateEmpty()
		{
			SettingsItem item = new KMIPObject();


			return item;
		}

		public string GetIdentifier()
		{
			string result = Identifier;


			return result;
		}

		public int GetTypeCode()
		{
			int result = TypeCode;


			return result;
		}

		public string GetObjectTypeName()
		{
			// This maps Code, not TypeCode, so ObjectTypeName and ObjectType come from different
			// fields.
			string result = global::AlgorithmMapper.ObjectTypeToString(Code);


			return result;
		}

		public string GetValueText()
		{
			string result;

			switch (TypeCode)
			{
			case 1:
			case 4:
			case 8:
				result = global::AlgorithmMapper.EnumValueToString(Value);
				break;

			case 2:
				result = global::AlgorithmMapper.ValueToString(Value, Length);
				break;

			default:
				result = "Unknown";
				break;
			}


			return result;
		}

		public int GetLength()
		{
			int result = Length;


			return result;
		}

		public string GetTagText()
		{
			string result = TagText;


			return result;
		}

		public KMIPObject()
		{
			Identifier = "";
			TypeCode = 0;
			Code = 0;
			Value = 0;
			Length = 0;
			TagText = "";
		}

		/// <summary>
		/// Chains to the parameterless constructor first, so defaults are set and then replaced by
		/// every argument.
		/// </summary>
		[ActionAttribute("", true)]
		public KMIPObject(string identifier, int typeCode, int code, int value, int length, string tag) : this()
		{
			Identifier = identifier;
			TypeCode = typeCode;
			Code = code;
			Value = value;
			Length = length;
			TagText = tag;
		}

		public override void Reset()
		{
			base.Reset();
		}

		public string ObjectName
		{
			get
			{
				KMIPObject self = this;


				return self.GetIdentifier();
			}
		}

		/// <summary>
		/// The element is named KMIPObjectType, and it returns the raw TypeCode number.
		/// </summary>
		[ElementName("KMIPObjectType")]
		public int ObjectType
		{
			get
			{
				KMIPObject self = this;


				return self.GetTypeCode();
			}
		}

		public string ObjectTypeName
		{
			get
			{
				KMIPObject self = this;


				return self.GetObjectTypeName();
			}
		}

		public string ValueText
		{
			get
			{
				KMIPObject self = this;


				return self.GetValueText();
			}
		}

		public int ValueLength
		{
			get
			{
				KMIPObject self = this;


				return self.GetLength();
			}
		}

		public string Tag
		{
			get
			{
				KMIPObject self = this;


				return self.GetTagText();
			}
		}
	}
}
