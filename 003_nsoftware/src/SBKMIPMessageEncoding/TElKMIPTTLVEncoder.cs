/*
 * Converts between a tree of TElKMIPNode objects and the KMIP TTLV binary form, in which each item
 * is a 3-byte tag, a type byte, a 4-byte big-endian length and a value padded to a multiple of 8
 * bytes. Encoding walks the tree recursively through InternalEncode, concatenating each
 * structure's encoded children after its header. Decoding first loads the whole message into
 * FMessage and checks the outer structure header. InternalDecode then walks the buffer item by
 * item, recursing into nested structures and handing Attribute structures to DecodeAttribute. All
 * decode helpers read offsets from FMessage, which every Decode or GetMessageSize call replaces,
 * and malformed input raises EElKMIPError.
 */
using System;
using System.IO;

using SBUtils;
using SBStreams;
using SBASN1Tree;
using SBASN1;
using SBConstants;
using SBX509;
using SBCryptoProv;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
using SBBufferUtils;
using SBDateUtils;
using SBDumper;
using static SBUtils.__Global;
using static SBStreams.__Global;
using static SBBufferUtils.__Global;
using static SBDateUtils.__Global;
using static SBDumper.__Global;
using static SBKMIPEncodingCommon.__Global;

namespace SBKMIPMessageEncoding
{
	/// <summary>
	/// The message encoder that encodes KMIP messages in TTLV format. 
	/// </summary>
	public partial class TElKMIPTTLVEncoder : TElKMIPEncoder
	{
		/// <summary>
		/// Type codes stored in the fourth byte of each item header; encoding writes TagType as
		/// this byte, and decoding rejects any byte outside these ten codes.
		/// </summary>
		private const int SB_KMIP_TTLV_STRUCTURE = 1;
		private const int SB_KMIP_TTLV_INTEGER = 2;
		private const int SB_KMIP_TTLV_LONG_INTEGER = 3;
		private const int SB_KMIP_TTLV_BIG_INTEGER = 4;
		private const int SB_KMIP_TTLV_ENUMERATION = 5;
		private const int SB_KMIP_TTLV_BOOLEAN = 6;
		private const int SB_KMIP_TTLV_TEXT_STRING = 7;
		private const int SB_KMIP_TTLV_BYTE_STRING = 8;
		private const int SB_KMIP_TTLV_DATE_TIME = 9;
		private const int SB_KMIP_TTLV_INTERVAL = 10;

		/// <summary>
		/// Buffer being decoded; every offset passed to the decode helpers indexes into this array.
		/// </summary>
		protected internal byte[] FMessage;

		/// <summary>
		/// Returns one complete item for the node, calling itself for each child of a structure so
		/// that nested items come out depth-first in child order.
		/// </summary>
		protected internal byte[] InternalEncode(TElKMIPNode AMessageNode)
		{
			byte[] Result = null;
			int MessageLength = 0;

			// A TagType outside the listed codes matches no case, so Result stays null and the
			// length field written is 0.
			switch (AMessageNode.TagType)
			{
				case SB_KMIP_TTLV_STRUCTURE:
					{
						// A structure with no children gets an empty value and length 0; otherwise
						// its length is the total size of the encoded children, their headers and
						// padding included.
						Result = EmptyArray();
						int i = 0, Ti1 = (AMessageNode.ChildNodesCount - 1);
						if (i <= Ti1)
							do
							{
								Result = SBConcatArrays(Result, InternalEncode(AMessageNode[i]));
								i++;
							} while (i != Ti1 + 1);
						if (Result != null) MessageLength = Result.Length; else MessageLength = 0;
                    } break;
				case SB_KMIP_TTLV_INTEGER:
					{
						// The 4 big-endian bytes are followed by 4 zero bytes of padding while the
						// length field says 4, e.g. 5 becomes 00 00 00 05 00 00 00 00 with length
						// 4.
						Result = SuffixByteArray(GetByteArrayFromDWordBE((uint)AMessageNode.ValueAsInteger), 4, 0);
						MessageLength = 4;
                    } break;
				case SB_KMIP_TTLV_LONG_INTEGER:
					{
                        Result = GetByteArrayFromInt64BE(AMessageNode.ValueAsInt64);
                        MessageLength = 8;
                    } break;
				case SB_KMIP_TTLV_BIG_INTEGER:
					{
                        // Big integers are left-padded with zeros to a multiple of 8 and the
                        // length counts the padding, e.g. 5 value bytes get 3 leading zeros and
                        // length 8; a null value gives length 0.
                        int Msb = (AMessageNode.ValueAsByteArray != null) ? AMessageNode.ValueAsByteArray.Length : 0;
                        if ((Msb % 8) != 0)
                            MessageLength = (Msb / 8 + 1) * 8;
                        else
                            MessageLength = Msb;
                        Result = PrefixByteArray(AMessageNode.ValueAsByteArray, MessageLength - Msb, 0);
				    } break;
				case SB_KMIP_TTLV_ENUMERATION:
					{
						Result = SuffixByteArray(GetByteArrayFromDWordBE((uint)AMessageNode.ValueAsInteger), 4, 0);
						MessageLength = 4;
				    } break;
				case SB_KMIP_TTLV_BOOLEAN:
					{
						// Booleans are always 8 bytes, the last one being 1 for true and 0 for
						// false.
						if (AMessageNode.ValueAsBoolean)
							Result = BytesOfString("\x00\x00\x00\x00\x00\x00\x00\x01");
                        else
							Result = BytesOfString("\x00\x00\x00\x00\x00\x00\x00\x00");
                        MessageLength = 8;
				    } break;
				case SB_KMIP_TTLV_TEXT_STRING:
				case SB_KMIP_TTLV_BYTE_STRING:
					{
                        // Strings keep their real byte count in the length field, while the value
                        // is right-padded with zeros to the next multiple of 8, e.g. 13 bytes are
                        // written as 16 with length 13.
                        MessageLength = (AMessageNode.ValueAsByteArray != null) ? AMessageNode.ValueAsByteArray.Length : 0;
                        int Pl = 0;
                        if ((MessageLength % 8) != 0)
                            Pl = (MessageLength / 8 + 1) * 8;
                        else
                            Pl = MessageLength;
                        Result = SuffixByteArray(AMessageNode.ValueAsByteArray, Pl - MessageLength, 0);
				    } break;
				case SB_KMIP_TTLV_DATE_TIME:
					{
						// The date is stored as Unix time in 8 big-endian bytes.
						Result = GetByteArrayFromInt64BE(DateTimeToUnixTime(AMessageNode.ValueAsDateTime));
						MessageLength = 8;
				    } break;
				case SB_KMIP_TTLV_INTERVAL:
					{
						Result = SuffixByteArray(GetByteArrayFromDWordBE((uint)AMessageNode.ValueAsInteger), 4, 0);
						MessageLength = 4;
					} break;
			}

			// The header goes in front here, so a structure's length counts only its children and
			// not its own 8 header bytes.
			byte[] Header = SBConcatArrays(AMessageNode.TagName, GetByteArrayFromByte((byte)AMessageNode.TagType), GetByteArrayFromDWordBE((uint)MessageLength), Result);

			return Header;
		}

		/// <summary>
		/// Decodes the children of an Attribute structure in FMessage into AParentNode. The
		/// Attribute Value child is decoded only after all siblings are read, because an integer or
		/// enumeration value takes its EnumTagName from the Attribute Name, wherever that sibling
		/// appears.
		/// </summary>
		protected internal void DecodeAttribute(int StartIndex, int DecodeLength, TElKMIPNode AParentNode)
		{
			// Offset, length and child index of the Attribute Value item; -1 means none has been
			// seen yet.
			int StartValueIndex = -1;
			int ValueLength = 0;
			int TempChildIndex = -1;

			// Filled from the Attribute Name; stays empty if the name is absent or cannot be
			// resolved.
			byte[] EnumTagName = EmptyArray();

			int TempIndex = StartIndex;
			int TypeRes;
			do
			{
				// More than 8 bytes must remain for each child, so an empty Attribute structure is
				// rejected here, whereas InternalDecode accepts exactly 8.
				if ((DecodeLength + StartIndex - TempIndex) <= 8)
					throw new EElKMIPError("Invalid TTLV Message");

				int Index = AParentNode.AddChildNode(null);
				// Tag bytes are copied first; the type byte that follows must be one of the ten
				// known codes.
				AParentNode[Index].TagName = CloneArray(FMessage, TempIndex, 3);
				int TempType = FMessage[TempIndex + 3];
				switch (TempType) {
				case SB_KMIP_TTLV_STRUCTURE:
				case SB_KMIP_TTLV_INTEGER:
				case SB_KMIP_TTLV_LONG_INTEGER:
				case SB_KMIP_TTLV_BIG_INTEGER:
				case SB_KMIP_TTLV_ENUMERATION:
				case SB_KMIP_TTLV_BOOLEAN:
				case SB_KMIP_TTLV_TEXT_STRING:
				case SB_KMIP_TTLV_BYTE_STRING:
				case SB_KMIP_TTLV_DATE_TIME:
				case SB_KMIP_TTLV_INTERVAL:
					AParentNode[Index].TagType = TempType;
				break;default:
					throw new EElKMIPError("Invalid TTLV Message");
}

				// The length field sits in bytes 4 to 7 of the item header.
				int ValueDataLength = GetIntegerValue(TempIndex + 4, 4);

				// Bytes after this item's 8-byte header up to the end of the range; only the
				// unpadded value length is checked against it.
				int DataLeft = DecodeLength + StartIndex - TempIndex - 8;
                if (ValueDataLength > DataLeft)
                    throw new EElKMIPError("Invalid TTLV Message");

                if (CompareContent(AParentNode[Index].TagName, SB_KMIP_TAG_ATTRIBUTE_NAME))
                {
					AParentNode[Index].ValueAsByteArray = CloneArray(FMessage, TempIndex + 8, ValueDataLength);
                    try {
						// An exception from the lookup is swallowed, so EnumTagName stays empty
						// and the check after the loop decides what happens.
						EnumTagName = TagValueByName(AParentNode[Index].ValueAsString, false);
                    } catch (Exception) {
                    }

                }
                else if (CompareContent(AParentNode[Index].TagName, SB_KMIP_TAG_ATTRIBUTE_INDEX))
                {
					AParentNode[Index].ValueAsInteger = GetIntegerValue(TempIndex + 8, ValueDataLength);
                }
                else if (CompareContent(AParentNode[Index].TagName, SB_KMIP_TAG_ATTRIBUTE_VALUE))
                {
					// Only the position is kept here; if several Attribute Value items appear, the
					// last one is the one decoded.
					StartValueIndex = TempIndex;
					ValueLength = ValueDataLength;
					TempChildIndex = Index;
                }

                // Advance past the header and the value padded to a multiple of 8, e.g. length 13
                // moves 8 + 16 = 24 bytes and length 4 moves 16.
                if ((ValueDataLength % 8) != 0)
					TempIndex = TempIndex + (ValueDataLength / 8 + 1) * 8 + 8;
                else
					TempIndex = TempIndex + ValueDataLength + 8;
			} while (TempIndex < DecodeLength + StartIndex);

			// Without a resolved attribute name an integer or enumeration value cannot be given
			// its enumeration tag, so it is refused.
			if ((EnumTagName != null ? EnumTagName.Length : 0) == 0)
            {
                TypeRes = AParentNode[TempChildIndex].TagType;
                switch (TypeRes)
                {
                    case SB_KMIP_TTLV_INTEGER:
                    case SB_KMIP_TTLV_ENUMERATION:
                        throw new EElKMIPError("Invalid TTLV Message");
                }

            }

			// Decode the deferred Attribute Value by its type; a structure value is parsed as an
			// ordinary nested structure through InternalDecode.
			if (StartValueIndex >= 0)
			{
				TypeRes = AParentNode[TempChildIndex].TagType;
				switch (TypeRes) {
				case SB_KMIP_TTLV_STRUCTURE:
					InternalDecode(StartValueIndex + 8, ValueLength, AParentNode[TempChildIndex]);
				break;
				case SB_KMIP_TTLV_INTEGER:
				case SB_KMIP_TTLV_ENUMERATION:
					// Inside an attribute, the tag looked up from the Attribute Name is used
					// rather than the value item's own tag.
					AParentNode[TempChildIndex].EnumTagName = EnumTagName;
					AParentNode[TempChildIndex].ValueAsInteger = GetIntegerValue(StartValueIndex + 8, ValueLength);
				break;
				case SB_KMIP_TTLV_INTERVAL:
					AParentNode[TempChildIndex].ValueAsInteger = GetIntegerValue(StartValueIndex + 8, ValueLength);
				break;
				case SB_KMIP_TTLV_LONG_INTEGER:
					AParentNode[TempChildIndex].ValueAsInt64 = GetInt64Value(StartValueIndex + 8, ValueLength);
				break;
				case SB_KMIP_TTLV_BIG_INTEGER:
					AParentNode[TempChildIndex].ValueAsByteArray = CloneArray(FMessage, StartValueIndex + 8, ValueLength);
				break;
				case SB_KMIP_TTLV_DATE_TIME:
					AParentNode[TempChildIndex].ValueAsDateTime = GetDateTimeValue(StartValueIndex + 8, ValueLength);
				break;
				case SB_KMIP_TTLV_BYTE_STRING:
					AParentNode[TempChildIndex].ValueAsByteArray = CloneArray(FMessage, StartValueIndex + 8, ValueLength);
				break;
				case SB_KMIP_TTLV_BOOLEAN:
					AParentNode[TempChildIndex].ValueAsBoolean = GetBooleanValue(StartValueIndex + 8, ValueLength);
				break;
				case SB_KMIP_TTLV_TEXT_STRING:
					AParentNode[TempChildIndex].ValueAsByteArray = CloneArray(FMessage, StartValueIndex + 8, ValueLength);
				break;
				}
			}
		}

		/// <summary>
		/// Parses consecutive items in FMessage from StartIndex over DecodeLength bytes, adding
		/// each as a child of AParentNode and recursing into structures; a zero length means an
		/// empty structure and adds nothing.
		/// </summary>
		protected internal void InternalDecode(int StartIndex, int DecodeLength, TElKMIPNode AParentNode)
		{
			if (DecodeLength == 0)
				return;

			int TempIndex = StartIndex;

			do 
			{
				// Each item needs its full 8-byte header inside the range.
				if (((DecodeLength + StartIndex) - TempIndex) < 8)
					throw new EElKMIPError("Invalid TTLV Message");

				int Index = AParentNode.AddChildNode(null);
				AParentNode[Index].TagName = CloneArray(FMessage, TempIndex, 3);
				int TempType = FMessage[TempIndex + 3];
				switch (TempType) {
				case SB_KMIP_TTLV_STRUCTURE:
				case SB_KMIP_TTLV_INTEGER:
				case SB_KMIP_TTLV_LONG_INTEGER:
				case SB_KMIP_TTLV_BIG_INTEGER:
				case SB_KMIP_TTLV_ENUMERATION:
				case SB_KMIP_TTLV_BOOLEAN:
				case SB_KMIP_TTLV_TEXT_STRING:
				case SB_KMIP_TTLV_BYTE_STRING:
				case SB_KMIP_TTLV_DATE_TIME:
				case SB_KMIP_TTLV_INTERVAL:
					AParentNode[Index].TagType = TempType;
				break;default:
					throw new EElKMIPError("Invalid TTLV Message");
}

				int ValueLength = GetIntegerValue(TempIndex + 4, 4);

				int DataLeft = DecodeLength + StartIndex - TempIndex - 8;

                if (ValueLength > DataLeft)
                    throw new EElKMIPError("Invalid TTLV Message");

				switch (TempType) {
				case SB_KMIP_TTLV_STRUCTURE:
					// Attribute structures need the deferred, name-dependent handling in
					// DecodeAttribute; every other structure recurses here.
					if (CompareContent(AParentNode[Index].TagName, SB_KMIP_TAG_ATTRIBUTE))
					{
						DecodeAttribute(TempIndex + 8, ValueLength, AParentNode[Index]);
					}
					else
					{
						InternalDecode(TempIndex + 8, ValueLength, AParentNode[Index]);
					}
				break;
				case SB_KMIP_TTLV_INTEGER:
				case SB_KMIP_TTLV_ENUMERATION:
					// Plain integers and enumerations use their own tag as EnumTagName, unlike
					// values inside an Attribute.
					AParentNode[Index].EnumTagName = AParentNode[Index].TagName;
					AParentNode[Index].ValueAsInteger = GetIntegerValue(TempIndex + 8, ValueLength);
				break;
				case SB_KMIP_TTLV_INTERVAL:
					AParentNode[Index].ValueAsInteger = GetIntegerValue(TempIndex + 8, ValueLength);
				break;
				case SB_KMIP_TTLV_LONG_INTEGER:
					AParentNode[Index].ValueAsInt64 = GetInt64Value(TempIndex + 8, ValueLength);
				break;
				case SB_KMIP_TTLV_BIG_INTEGER:
					AParentNode[Index].ValueAsByteArray = CloneArray(FMessage, TempIndex + 8, ValueLength);
				break;
				case SB_KMIP_TTLV_DATE_TIME:
					AParentNode[Index].ValueAsDateTime = GetDateTimeValue(TempIndex + 8, ValueLength);
				break;
				case SB_KMIP_TTLV_BYTE_STRING:
					AParentNode[Index].ValueAsByteArray = CloneArray(FMessage, TempIndex + 8, ValueLength);
				break;
				case SB_KMIP_TTLV_BOOLEAN:
					AParentNode[Index].ValueAsBoolean = GetBooleanValue(TempIndex + 8, ValueLength);
				break;
				case SB_KMIP_TTLV_TEXT_STRING:
					AParentNode[Index].ValueAsByteArray = CloneArray(FMessage, TempIndex + 8, ValueLength);
				break;
				}

				// Same alignment step as in DecodeAttribute, so the next item starts on an 8-byte
				// boundary of the range.
				if ((ValueLength % 8) != 0)
					TempIndex = TempIndex + (ValueLength / 8 + 1) * 8 + 8;
				else
					TempIndex = TempIndex + ValueLength + 8;
			} while (TempIndex < DecodeLength + StartIndex);
		}

		/// <summary>
		/// Reads an 8-byte big-endian signed value; any other length is rejected.
		/// </summary>
		protected internal long GetInt64Value(int StartIndex, int ValueLength) 
		{
			if (ValueLength == 8)
				return GetInt64FromByteArrayBE(FMessage, StartIndex);
			throw new EElKMIPError("Invalid TTLV Message");
        }

		protected internal bool GetBooleanValue(int StartIndex, int ValueLength) 
		{
			if (ValueLength != 8)
				throw new EElKMIPError("Invalid TTLV Message");
			
			// Only the exact bytes 00 00 00 00 00 00 00 01 give true; any other 8-byte content
			// gives false, not just all zeros.
			return CompareContent(FMessage, StartIndex, ValueLength, BytesOfString("\x00\x00\x00\x00\x00\x00\x00\x01"));
        }

		protected internal DateTime GetDateTimeValue(int StartIndex, int ValueLength) 
		{
			// The 8 bytes are read as Unix time and converted back to a DateTime.
			if (ValueLength == 8)
				return UnixTimeToDateTime(GetInt64Value(StartIndex, ValueLength));
			throw new EElKMIPError("Invalid TTLV Message");
        }
		
		/// <summary>
		/// Encodes the message node as a TTLV message.
		/// </summary>
		/// <param name="AMessageNode">The message node to encode.</param>
		/// <param name="AMessage">The encoded message.</param>
		public override void Encode(TElKMIPNode AMessageNode, Stream AMessage)
		{
			byte[] Message = null;

			// The encoded buffer is passed to ReleaseArray in finally, even when writing to the
			// stream throws.
			try
			{
				Message = Encode(AMessageNode);
				StreamWrite(AMessage, Message);
			}
			finally
			{
				ReleaseArray(ref Message);
			}
		}

		/// <summary>
		/// Encodes the message node as TTLV message.
		/// </summary>
		/// <param name="AMessageNode">The message node to encode.</param>
		/// <returns>The encoded message.</returns>
		public override byte[] Encode(TElKMIPNode AMessageNode)
		{
			// Logging runs only when a dumper exists and its level is not ddlNone; the input node
			// is dumped at debug level and the encoded bytes at trace level.
			if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
						"KMIPCommon", "SBKMIPMessageEncoding", "TElKMIPTTLVEncoder", "Encode", "Input Node:");
				DumperKMIPNode(TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
					"KMIPCommon", "SBKMIPMessageEncoding", "TElKMIPTTLVEncoder", "Encode",	AMessageNode);
			}

			byte[] Result = InternalEncode(AMessageNode);
			if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, 
						"KMIPCommon", "SBKMIPMessageEncoding", "TElKMIPTTLVEncoder", "Encode", "Result:");
				Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, 
						"KMIPCommon", "SBKMIPMessageEncoding", "TElKMIPTTLVEncoder", "Encode", Result, 0 , ((Result != null) ? Result.Length : 0));
			}

			return Result;
		}

		/// <summary>
		/// Decodes the TTLV message and outputs the message node that describes the message.
		/// </summary>
		/// <param name="AMessage">The message to decode.</param>
		/// <param name="AMessageNode">The decoded message.</param>
		public override void Decode(Stream AMessage, TElKMIPNode AMessageNode)
		{
			if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone) && (AMessage != null))
			{
				Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID,
					"KMIPCommon", "SBKMIPMessageEncoding", "TElKMIPTTLVEncoder", "Decode", "Input message:");
				Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID,
						"KMIPCommon", "SBKMIPMessageEncoding", "TElKMIPTTLVEncoder", "Decode", AMessage);
			}

			// The whole stream is read into FMessage, so a stream holding more than one message
			// fails the length check below.
			FMessage = StreamReadAll(AMessage);

			// A valid message needs more than its 8-byte header.
			if ((FMessage != null ? FMessage.Length : 0) <= 8)
				throw new EElKMIPError("Invalid TTLV Message");

			AMessageNode.TagName = CloneArray(FMessage, 0, 3);
			// The outer item must be a structure, since its value is parsed as a list of child
			// items.
			if (FMessage[3] == SB_KMIP_TTLV_STRUCTURE)
			{
				AMessageNode.TagType = SB_KMIP_TTLV_STRUCTURE;

				int ChildsLength = GetIntegerValue(4, 4);

				// The declared length must equal exactly the bytes after the header, e.g. a
				// 120-byte buffer needs a length field of 112; short or trailing data is rejected.
				if (ChildsLength != (FMessage != null ? FMessage.Length : 0) - 8)
					throw new EElKMIPError("Invalid TTLV Message");

                InternalDecode(8, (FMessage != null ? FMessage.Length : 0) - 8, AMessageNode);
			}
			else
				throw new EElKMIPError("Invalid TTLV Message");

			if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
					"KMIPCommon", "SBKMIPMessageEncoding", "TElKMIPTTLVEncoder", "Decode", "Result:");
				DumperKMIPNode(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					"KMIPCommon", "SBKMIPMessageEncoding", "TElKMIPTTLVEncoder", "Decode", AMessageNode);
			}
		}

		public override void Decode(byte[] AMessage, TElKMIPNode AMessageNode)
		{
			if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID,
					"KMIPCommon", "SBKMIPMessageEncoding", "TElKMIPTTLVEncoder", "Decode", "Input message:");
				Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID,
					"KMIPCommon", "SBKMIPMessageEncoding", "TElKMIPTTLVEncoder", "Decode", AMessage, 0, ((AMessage != null) ? AMessage.Length : 0));
			}

			// Same checks and parse as the stream overload, working on the buffer held in
			// FMessage.
			FMessage = CloneArray(AMessage);

			if ((FMessage != null ? FMessage.Length : 0) <= 8)
				throw new EElKMIPError("Invalid TTLV Message");

			AMessageNode.TagName = CloneArray(FMessage, 0, 3);
			if (FMessage[3] == SB_KMIP_TTLV_STRUCTURE)
			{
				AMessageNode.TagType = SB_KMIP_TTLV_STRUCTURE;

				int ChildsLength = GetIntegerValue(4, 4);

				if (ChildsLength != (FMessage != null ? FMessage.Length : 0) - 8)
					throw new EElKMIPError("Invalid TTLV Message");

				InternalDecode(8, (FMessage != null ? FMessage.Length : 0) - 8, AMessageNode);
			}
			else
				throw new EElKMIPError("Invalid TTLV Message");

			if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
					"KMIPCommon", "SBKMIPMessageEncoding", "TElKMIPTTLVEncoder", "Decode", "Result:");
				DumperKMIPNode(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					"KMIPCommon", "SBKMIPMessageEncoding", "TElKMIPTTLVEncoder", "Decode", AMessageNode);
			}
		}

		/// <summary>
		/// Returns the complete length of the first TTLV message in the AMessage buffer. If the AMessage is longer than 
		/// this length, tail is probably another message.
		/// </summary>
		/// <param name="AMessage">The complete message.</param>
		/// <returns>Length of the first TTLV message.</returns>
		public int GetMessageSize(byte[] AMessage)
		{
			// Overwrites FMessage, just as the Decode methods do.
			FMessage = CloneArray(AMessage);

			if ((FMessage != null ? FMessage.Length : 0) <= 8)
				throw new EElKMIPError("Invalid TTLV Message");

			byte[] Tag = CloneArray(FMessage, 0, 3);
			int Result;
			// Only Request Message and Response Message tags with structure type are accepted.
			if (CompareContent(Tag, SB_KMIP_TAG_RESPONSE_MESSAGE) || CompareContent(Tag, SB_KMIP_TAG_REQUEST_MESSAGE))
			{
				if (FMessage[3] == SB_KMIP_TTLV_STRUCTURE)
				{
					// Size is the length field plus the 8-byte header, e.g. length 112 gives 120;
					// the buffer only has to hold the header, not the whole message.
					Result = GetIntegerValue(4, 4) + 8;
				}
				else
					throw new EElKMIPError("Invalid TTLV Message");
			}
			else
				throw new EElKMIPError("Invalid TTLV Message");

			return Result;			
		}

		/// <summary>
		/// Returns the recommended Content-Type HTTP header value for the TTLV encoding.
		/// </summary>
		/// <returns>The Content-Type string.</returns>
		public static string GetContentType()
		{
			// The same constant string is returned on every call, whatever was encoded.
			string Result = "application/octet-stream";
			return Result;
		}
	}
}
