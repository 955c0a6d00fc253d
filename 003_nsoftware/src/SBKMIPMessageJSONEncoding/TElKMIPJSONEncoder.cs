using System;
using System.IO;
using SBJSON;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
using SBKMIPMessageEncoding;

// Written from its callers (the client engine's and the simple server's JSON encoding), in the structure of the
// first-commit XML encoder: the KMIP JSON profile, each node an object {"tag", "type", "value"} (the type left out for
// structures, whose value is the array of their children); tags by name (read also as "0x" hex), enumerations and masks
// by name where known, integers as numbers, byte strings and big integers as hex, date-times as ISO 8601 text.
namespace SBKMIPMessageJSONEncoding
{
	public class TElKMIPJSONEncoder : TElKMIPEncoder
	{
		protected internal TElJsonObject InternalEncode(TElKMIPNode AMessageNode)
		{
			TElJsonObject Result = new TElJsonObject();
			Result.SetStringValue("tag", SBKMIPEncodingCommon.__Global.CamelCase(SBKMIPEncodingCommon.__Global.TagNameByValue(AMessageNode.TagName)));
			if (AMessageNode.TagType != SBKMIPEncodingCommon.__Global.SB_KMIP_TYPE_STRUCTURE)
				Result.SetStringValue("type", SBKMIPEncodingCommon.__Global.TagTypeName(AMessageNode.TagType));
			switch (AMessageNode.TagType)
			{
				case 1:
					TElJsonArray Items = new TElJsonArray();
					for (int i = 0; i < AMessageNode.ChildNodesCount; i++)
						Items.Append(InternalEncode(AMessageNode[i]));
					Result.SetValue("value", Items);
					break;
				case 2:
					if (AMessageNode.IsMask)
						Result.SetStringValue("value", SBKMIPEncodingCommon.__Global.GetMaskAsText(AMessageNode.EnumTagName, AMessageNode.ValueAsInteger, "|"));
					else
						Result.SetIntegerValue("value", AMessageNode.ValueAsInteger);
					break;
				case 3:
				case 10:
					Result.SetIntegerValue("value", AMessageNode.ValueAsInt64);
					break;
				case 4:
					Result.SetStringValue("value", "0x" + SBBufferUtils.__Global.BinaryToString(AMessageNode.ValueAsByteArray));
					break;
				case 5:
					Result.SetStringValue("value", SBKMIPEncodingCommon.__Global.GetEnumAsText(AMessageNode.EnumTagName, AMessageNode.ValueAsInteger));
					break;
				case 6:
					Result.SetBooleanValue("value", AMessageNode.ValueAsBoolean);
					break;
				case 7:
					Result.SetStringValue("value", AMessageNode.ValueAsString);
					break;
				case 8:
					Result.SetStringValue("value", SBBufferUtils.__Global.BinaryToString(AMessageNode.ValueAsByteArray));
					break;
				case 9:
					Result.SetStringValue("value", SBDateUtils.__Global.DateTimeToISO8601Time(AMessageNode.ValueAsDateTime, false));
					break;
			}
			return Result;
		}

		/// <summary>Hexadecimal text, with or without "0x", as bytes; other text raises.</summary>
		protected internal static byte[] HexValue(string Value)
		{
			byte[] Result = null;
			int Size = 0;
			if (Value.StartsWith("0x"))
				Value = Value.Substring(2);
			SBUtils.__Global.StringToBinary(Value, ref Result, ref Size);
			Result = new byte[Size];
			if (!SBUtils.__Global.StringToBinary(Value, ref Result, ref Size))
				throw new EElKMIPError("Invalid JSON Message");
			return Result;
		}

		protected internal byte[] GetNodeTagName(TElJsonObject AJsonObject)
		{
			string Tag = AJsonObject.GetStringValue("tag");
			return Tag.StartsWith("0x") ? HexValue(Tag) : SBKMIPEncodingCommon.__Global.TagValueByName(Tag, true);
		}

		/// <summary>Fills ANode from one object; enumeration and mask names are read by AEnumTag (an Attribute Value's by
		/// its attribute's name, which may come before or after it), else by the node's own tag.</summary>
		protected internal void InternalDecode(TElJsonObject AJsonObject, TElKMIPNode ANode, byte[] AEnumTag)
		{
			ANode.TagName = GetNodeTagName(AJsonObject);
			ANode.TagType = SBKMIPEncodingCommon.__Global.TagTypeValue(AJsonObject.ValueExists("type") ? AJsonObject.GetStringValue("type") : "");
			ANode.EnumTagName = AEnumTag ?? ANode.TagName;
			if (ANode.TagType == SBKMIPEncodingCommon.__Global.SB_KMIP_TYPE_STRUCTURE)
			{
				TElJsonArray Items = AJsonObject.GetArray("value");
				byte[] AttributeTag = null;
				for (int i = 0; i < Items.Length; i++)
					if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE) && SBBufferUtils.__Global.CompareContent(GetNodeTagName(Items.GetObject(i)), SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_NAME))
						try { AttributeTag = SBKMIPEncodingCommon.__Global.TagValueByName(Items.GetObject(i).GetStringValue("value"), false); } catch (Exception) { }
				for (int i = 0; i < Items.Length; i++)
					InternalDecode(Items.GetObject(i), ANode[ANode.AddChildNode(null)], SBBufferUtils.__Global.CompareContent(GetNodeTagName(Items.GetObject(i)), SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_VALUE) ? AttributeTag : null);
				return;
			}
			string Value = AJsonObject.GetScalar("value").AsString;
			switch (ANode.TagType)
			{
				case 2:
				case 5:
				case 10:
					ANode.ValueAsInteger = ANode.IsMask ? SBKMIPEncodingCommon.__Global.GetMaskValue(ANode.EnumTagName, Value, "|") : SBKMIPEncodingCommon.__Global.GetEnumValue(ANode.EnumTagName, Value, true, true);
					break;
				case 3:
					ANode.ValueAsInt64 = long.Parse(Value, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case 4:
				case 8:
					ANode.ValueAsByteArray = HexValue(Value);
					break;
				case 6:
					ANode.ValueAsBoolean = Value == "true";
					break;
				case 7:
					ANode.ValueAsString = Value;
					break;
				case 9:
					ANode.ValueAsDateTime = SBDateUtils.__Global.ISO8601TimeToDateTime(Value);
					break;
			}
		}

		public override void Encode(TElKMIPNode AMessageNode, Stream AMessage)
		{
			SBStreams.__Global.StreamWrite(AMessage, Encode(AMessageNode));
		}

		public override byte[] Encode(TElKMIPNode AMessageNode)
		{
			return SBStrUtils.__Global.StrToUTF8(InternalEncode(AMessageNode).Write());
		}

		public override void Decode(Stream AMessage, TElKMIPNode AMessageNode)
		{
			Decode(SBStreams.__Global.StreamReadAll(AMessage), AMessageNode);
		}

		/// <summary>The root object maps onto AMessageNode itself; text that is no JSON object raises.</summary>
		public override void Decode(byte[] AMessage, TElKMIPNode AMessageNode)
		{
			TElJsonObject Root = TElJsonEntity.Read(AMessage) as TElJsonObject;
			if (Root == null)
				throw new EElKMIPError("Invalid JSON Message");
			InternalDecode(Root, AMessageNode, null);
		}

		public static string GetContentType()
		{
			return "application/json";
		}
	}
}
