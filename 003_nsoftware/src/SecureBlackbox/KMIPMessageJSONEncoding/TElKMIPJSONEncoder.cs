/*
 * Converts KMIP message node trees to JSON text and back. Encoding walks the tree recursively with
 * InternalEncode, turning each node into a JSON object with a "tag", an optional "name", a "type"
 * and a "value", where child objects go in a "value" array; the result is then serialized to
 * bytes. Decoding parses the JSON and rebuilds the tree with InternalDecode, which hands Attribute
 * structures to DecodeAttribute because their value type depends on a sibling Attribute Name. Six
 * flags, shared by every call and set through the public properties, choose the output forms,
 * while decoding accepts both hex and text forms for most types.
 */
using System;
using System.IO;
using SecureBlackbox.Base;
using SecureBlackbox.Types;
using SecureBlackbox.KMIPMessageEncoding;
using SecureBlackbox.KMIPEncodingCommon;
using SecureBlackbox.KMIPConstants;
using SecureBlackbox.JSON;
using SecureBlackbox.KMIPCommon;

namespace SecureBlackbox.KMIPMessageJSONEncoding
{
    public partial class TElKMIPJSONEncoder : TElKMIPEncoder
    {
        /// <summary>
        /// Read only while decoding, where it is passed to GetEnumValue for every enumeration; the
        /// constructor sets it to true.
        /// </summary>
        protected internal bool FEnumerationLiberalMode;

        /// <summary>
        /// When set, "tag" holds the camel-cased tag name; when clear, "tag" holds the tag bytes as
        /// 0x-prefixed hex and the name goes into a separate "name" member.
        /// </summary>
        protected internal bool FTagsAsText;
        /// <summary>
        /// The flags below affect encoding only; decoding detects the form from the value text
        /// itself.
        /// </summary>
        protected internal bool FEnumsAsText;
        protected internal bool FMasksAsText;
        protected internal bool FValuesAsHex;
        protected internal bool FShowStructure;

        /// <summary>
        /// Builds one JSON object per node and recurses into structure children, so the returned
        /// object mirrors the whole subtree. The value form depends on the node type and the flags,
        /// e.g. an integer 12 with FValuesAsHex becomes "0x0000000C", otherwise "12".
        /// </summary>
        protected internal TElJsonObject InternalEncode(TElKMIPNode AMessageNode)
        {
            int i = 0; TElJsonArray Array = null; TElJsonObject ChildJsonObject = new TElJsonObject();
            if (FTagsAsText)
                ChildJsonObject.SetStringValue("tag", KMIPEncodingCommon_Globals.CamelCase(KMIPEncodingCommon_Globals.TagNameByValue(AMessageNode.TagName)));
            else
            {
                ChildJsonObject.SetStringValue("tag", "0x" + BufferUtils_Globals.BinaryToString(AMessageNode.TagName));
                ChildJsonObject.SetStringValue("name", KMIPEncodingCommon_Globals.CamelCase(KMIPEncodingCommon_Globals.TagNameByValue(AMessageNode.TagName)));
            }

            // Structures omit "type" unless FShowStructure is set; every other type always carries
            // it.
            if ((AMessageNode.TagType != KMIPCommon_Globals.SB_KMIP_TTS_STRUCTURE) || (FShowStructure))
                ChildJsonObject.SetStringValue("type", KMIPEncodingCommon_Globals.TagTypeName(AMessageNode.TagType));

            switch (AMessageNode.TagType)
            {
                case KMIPCommon_Globals.SB_KMIP_TTS_STRUCTURE:
                    Array = new TElJsonArray();
                    try
                    {
                        // Children are encoded in index order, so the JSON array keeps the node
                        // order.
                        for (i = 0; i <= AMessageNode.ChildNodesCount - 1; i++)
                        {
                            Array.Append(InternalEncode(AMessageNode[i]));
                        }
                        ChildJsonObject.SetArray("value", Array);
                    }
                    finally { object _temp_object = Array; SecureBlackbox.Base.Utils_Globals.FreeAndNil(ref _temp_object); Array = (TElJsonArray)_temp_object; }
                    break;

                case KMIPCommon_Globals.SB_KMIP_TTS_INTEGER:
                    // Masks take their own branch ahead of FValuesAsHex: either flag names joined
                    // by '|' via GetMaskAsText, or four big-endian bytes in hex even when
                    // FValuesAsHex is clear.
                    if (AMessageNode.IsMask)
                    {
                        if (FMasksAsText)
                            ChildJsonObject.SetStringValue("value", KMIPEncodingCommon_Globals.GetMaskAsText(AMessageNode.EnumTagName, AMessageNode.ValueAsInteger, new String('|', 1)));
                        else
                        {
                            ChildJsonObject.SetStringValue("value", "0x" + BufferUtils_Globals.BinaryToString(BufferUtils_Globals.GetByteArrayFromDWordBE((uint)AMessageNode.ValueAsInteger)));
                        }
                    }
                    else if (FValuesAsHex == true)
                    {
                        ChildJsonObject.SetStringValue("value", "0x" + BufferUtils_Globals.BinaryToString(BufferUtils_Globals.GetByteArrayFromDWordBE((uint)AMessageNode.ValueAsInteger)));
                    }
                    else
                    {
                        ChildJsonObject.SetStringValue("value", AMessageNode.ValueAsString);
                    }

                    break;

                case KMIPCommon_Globals.SB_KMIP_TTS_LONG:

                    // Long values are written as eight big-endian bytes, e.g. 1 becomes
                    // "0x0000000000000001".
                    if (FValuesAsHex == true)
                    {
                        ChildJsonObject.SetStringValue("value", "0x" + BufferUtils_Globals.BinaryToString(BufferUtils_Globals.GetByteArrayFromInt64BE(AMessageNode.ValueAsInt64)));
                    }
                    else if (AMessageNode.ValueAsInt64 >= 4503599627370496L)
                    {
                        ChildJsonObject.SetStringValue("value", "0x" + BufferUtils_Globals.BinaryToString(BufferUtils_Globals.GetByteArrayFromInt64BE(AMessageNode.ValueAsInt64)));
                    }
                    else
                    {
                        ChildJsonObject.SetStringValue("value", AMessageNode.ValueAsString);
                    }
                    break;

                case KMIPCommon_Globals.SB_KMIP_TTS_BIGINT:

                    // Big integers are always hex with a "0x" prefix, whatever the flags.
                    ChildJsonObject.SetStringValue("value", "0x" + BufferUtils_Globals.BinaryToString(AMessageNode.ValueAsByteArray));

                    break;

                case KMIPCommon_Globals.SB_KMIP_TTS_ENUMERATION:
                    // Precedence is text name first, then hex, then the node's decimal string.
                    if (FEnumsAsText)
                        ChildJsonObject.SetStringValue("value", KMIPEncodingCommon_Globals.GetEnumAsText(AMessageNode.EnumTagName, AMessageNode.ValueAsInteger));
                    else if (FValuesAsHex == true)
                        ChildJsonObject.SetStringValue("value", "0x" + BufferUtils_Globals.BinaryToString(BufferUtils_Globals.GetByteArrayFromDWordBE((uint)AMessageNode.ValueAsInteger)));
                    else
                        ChildJsonObject.SetStringValue("value", AMessageNode.ValueAsString);
                    break;

                case KMIPCommon_Globals.SB_KMIP_TTS_BOOLEAN:
                    // The hex form uses eight bytes, which is the only length GetInt64Value
                    // accepts when the value is decoded again.
                    if (FValuesAsHex == true)
                    {
                        if (AMessageNode.ValueAsBoolean == true)
                            ChildJsonObject.SetStringValue("value", "0x" + BufferUtils_Globals.BinaryToString(BufferUtils_Globals.GetByteArrayFromInt64BE(1)));
                        else
                            ChildJsonObject.SetStringValue("value", "0x" + BufferUtils_Globals.BinaryToString(BufferUtils_Globals.GetByteArrayFromInt64BE(0)));
                    }
                    else
                    {
                        if (AMessageNode.ValueAsBoolean == true)
                            ChildJsonObject.SetStringValue("value", "true");
                        else
                            ChildJsonObject.SetStringValue("value", "false");
                    }
                    break;

                case KMIPCommon_Globals.SB_KMIP_TTS_TEXTSTRING:
                    ChildJsonObject.SetStringValue("value", AMessageNode.ValueAsString);
                    break;

                case KMIPCommon_Globals.SB_KMIP_TTS_BYTESTRING:
                    // Byte strings are hex without a "0x" prefix; the BYTESTRING decode branch
                    // reads them the same way.
                    ChildJsonObject.SetStringValue("value", BufferUtils_Globals.BinaryToString(AMessageNode.ValueAsByteArray));
                    break;

                case KMIPCommon_Globals.SB_KMIP_TTS_DATETIME:
                    // The hex form is the Unix time as eight big-endian bytes, matching the
                    // eight-byte rule in GetInt64Value on the way back.
                    if (FValuesAsHex == true)
                    {
                        ChildJsonObject.SetStringValue("value", "0x" + BufferUtils_Globals.BinaryToString(BufferUtils_Globals.GetByteArrayFromInt64BE(DateUtils_Globals.DateTimeToUnixTime(AMessageNode.ValueAsDateTime))));
                    }
                    else
                    {
                        ChildJsonObject.SetStringValue("value", DateUtils_Globals.DateTimeToISO8601Time(AMessageNode.ValueAsDateTime, false));
                    }
                    break;

                case KMIPCommon_Globals.SB_KMIP_TTS_INTERVAL:
                    // Intervals use four big-endian bytes in hex, like integers.
                    if (FValuesAsHex == true)
                    {
                        ChildJsonObject.SetStringValue("value", "0x" + BufferUtils_Globals.BinaryToString(BufferUtils_Globals.GetByteArrayFromDWordBE((uint)AMessageNode.ValueAsInteger)));
                    }
                    else
                    {
                        ChildJsonObject.SetStringValue("value", AMessageNode.ValueAsString);
                    }
                    break;
            }

            return ChildJsonObject;

        }

        /// <summary>
        /// Parses either "0x" followed by hex for exactly eight bytes, e.g. "0x0000000000000001"
        /// gives 1 while "0x01" throws, or a decimal string through StrToInt. The result type is
        /// int.
        /// </summary>
        protected internal int GetInt64Value(string Value)
        {
            int i = 0; string FinalValue; byte[] FinalBin = null; int Result;

            FinalValue = Value;
            // The prefix counts only at position 0; any other string goes to the decimal path.
            if (StringUtils_Globals.StringIndexOf(FinalValue, "0x") == 0)
            {
                FinalValue = StringUtils_Globals.StringRemove(FinalValue, 0, 2);
                i = 0;
                // The converter is called twice with the buffer resized to i in between, so the
                // second pass fills a buffer of the length the first pass reported.
                BufferUtils_Globals.StringToBinary(FinalValue, ref FinalBin, ref i);
                Utils_Globals.SetLength(ref FinalBin, i);
                BufferUtils_Globals.StringToBinary(FinalValue, ref FinalBin, ref i);
                Utils_Globals.SetLength(ref FinalBin, i);
                if (i == 8)
                {
                    Result = (int)BufferUtils_Globals.GetInt64FromByteArrayBE(FinalBin, 0);
                }
                else
                {
                    throw new EElKMIPError("Invalid integer value");
                }
            }
            else
            {
                try
                {
                    Result = StringUtils_Globals.StrToInt(FinalValue);
                }
                catch (System.Exception)
                {
                    // A parse failure is logged at error level when a dumper is active and then
                    // raised as a KMIP error, so callers see one exception type for malformed
                    // input.
                    if ((Dumper_Globals.Dumper() != null) && (Dumper_Globals.Dumper().Level != TSBDumperDetailLevel.ddlNone))
                    {
                        Dumper_Globals.Dumper().WriteString(TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", "SBKMIPMessageJSONEncoding", "TElKMIPJSONEncoder", "GetInt64Value", "Invalide integer value: " + FinalValue);
                    }
                    throw new EElKMIPError("Invalid JSON Message");
                }
            }
            return Result;
        }

        /// <summary>
        /// Returns the tag bytes from the "tag" member, read as hex when it starts with "0x" and
        /// otherwise looked up by name with TagValueByName. This accepts output written with or
        /// without FTagsAsText.
        /// </summary>
        protected internal byte[] GetNodeTagName(TElJsonObject AJsonObject)
        {
            string TagStringValue; int i = 0; byte[] Result = default;

            TagStringValue = AJsonObject.GetStringValue("tag");
            if (StringUtils_Globals.StringIndexOf(TagStringValue, "0x") == 0)
            {
                TagStringValue = StringUtils_Globals.StringRemove(TagStringValue, 0, 2);
                i = 0;
                // Same two-pass hex conversion as in GetInt64Value; the hex form has no length
                // check here.
                BufferUtils_Globals.StringToBinary(TagStringValue, ref Result, ref i);
                Utils_Globals.SetLength(ref Result, i);
                BufferUtils_Globals.StringToBinary(TagStringValue, ref Result, ref i);
                Utils_Globals.SetLength(ref Result, i);
            }
            else
            {
                Result = KMIPEncodingCommon_Globals.TagValueByName(TagStringValue, true);
            }
            return Result;
        }

        /// <summary>
        /// Decodes an Attribute structure, whose value type comes from its Attribute Name sibling.
        /// Every child in the "value" array becomes a child node. The Attribute Value child gets
        /// only its type during the loop and is filled after the loop, so the name may appear
        /// before or after the value in the array.
        /// </summary>
        protected internal void DecodeAttribute(TElJsonObject AParentJsonObject, TElKMIPNode AParentNode)
        {
            int NameIndex = 0; int ValueIndex = -1; int AttributeValueIndex = -1; int AttributeValueJsonIndex = -1; byte[] AttributeNameValue = default;

            AttributeValueJsonIndex = -1;
            AttributeNameValue = Utils_Globals.EmptyArray();
            TElJsonArray Array = AParentJsonObject.GetArray("value");
            for (NameIndex = 0; NameIndex <= Array.Length - 1; NameIndex++)
            {
                // A child node is added for every array entry; tags other than name, index and
                // value get only their tag set.
                ValueIndex = AParentNode.AddChildNode(null);
                AParentNode[ValueIndex].TagName = GetNodeTagName(Array.GetObject(NameIndex));
                if (BufferUtils_Globals.CompareContent(AParentNode[ValueIndex].TagName, KMIPEncodingCommon_Globals.SB_KMIP_TAG_ATTRIBUTE_NAME))
                {
                    AParentNode[ValueIndex].TagType = KMIPCommon_Globals.SB_KMIP_TTS_TEXTSTRING;
                    AParentNode[ValueIndex].ValueAsString = Array.GetObject(NameIndex).GetStringValue("value");
                    try
                    {
                        // The name is looked up as a tag. An unknown name leaves
                        // AttributeNameValue empty instead of failing, so custom attribute names
                        // are still decoded.
                        AttributeNameValue = KMIPEncodingCommon_Globals.TagValueByName(AParentNode[ValueIndex].ValueAsString, false);
                    }
                    catch (System.Exception)
                    {
                    }
                }
                else if (BufferUtils_Globals.CompareContent(AParentNode[ValueIndex].TagName, KMIPEncodingCommon_Globals.SB_KMIP_TAG_ATTRIBUTE_INDEX))
                {
                    AParentNode[ValueIndex].TagType = KMIPCommon_Globals.SB_KMIP_TTS_INTEGER;
                    AParentNode[ValueIndex].ValueAsInteger = GetIntegerValue(Array.GetObject(NameIndex).GetStringValue("value"));
                }
                else if (BufferUtils_Globals.CompareContent(AParentNode[ValueIndex].TagName, KMIPEncodingCommon_Globals.SB_KMIP_TAG_ATTRIBUTE_VALUE))
                {
                    // Only the type is set here; the JSON index and node index are kept for the
                    // pass after the loop.
                    AParentNode[ValueIndex].TagType = KMIPEncodingCommon_Globals.TagTypeValue(Array.GetObject(NameIndex).GetStringValue("type", ""));
                    AttributeValueJsonIndex = NameIndex;
                    AttributeValueIndex = ValueIndex;
                }
            }
            // Enumeration and mask values can only be resolved against a known attribute name, so
            // an empty lookup result with such a value rejects the message.
            if ((((AttributeNameValue != null) ? ((System.Array)AttributeNameValue).LongLength : 0) == 0) && ((!AParentNode[AttributeValueIndex].IsMask && (AParentNode[AttributeValueIndex].TagType == KMIPCommon_Globals.SB_KMIP_TTS_ENUMERATION)) || (AParentNode[AttributeValueIndex].IsMask)))
            {
                throw new EElKMIPError("Invalid JSON Message");
            }
            if (AttributeValueJsonIndex >= 0)
            {
                // The attribute's name tag, not the Attribute Value tag, becomes the enum key, so
                // GetMaskValue and GetEnumValue resolve names from the attribute's own table.
                AParentNode[AttributeValueIndex].EnumTagName = AttributeNameValue;
                if (AParentNode[AttributeValueIndex].IsMask == true)
                {
                    AParentNode[AttributeValueIndex].ValueAsInteger = KMIPEncodingCommon_Globals.GetMaskValue(AttributeNameValue, Array.GetObject(AttributeValueJsonIndex).GetStringValue("value"), "|");
                }
                else if (AParentNode[AttributeValueIndex].TagType == KMIPCommon_Globals.SB_KMIP_TTS_ENUMERATION)
                {
                    AParentNode[AttributeValueIndex].ValueAsInteger = KMIPEncodingCommon_Globals.GetEnumValue(AttributeNameValue, Array.GetObject(AttributeValueJsonIndex).GetStringValue("value"), true, FEnumerationLiberalMode);
                }
                else
                {
                    // Any other type goes through the general decoder, which reads the tag and
                    // type again from the same JSON object.
                    InternalDecode(Array.GetObject(AttributeValueJsonIndex), AParentNode[AttributeValueIndex]);
                }
            }
        }

        /// <summary>
        /// Mirror of InternalEncode. It fills ANode from one JSON object, setting the tag and type
        /// first and then the value by type, and recurses into structure children. A missing "type"
        /// is passed on as an empty string.
        /// </summary>
        protected internal void InternalDecode(TElJsonObject AJsonObject, TElKMIPNode ANode)
        {
            int i = 0, j = 0; byte[] ValueBin = null; string StringValue;

            ANode.TagName = GetNodeTagName(AJsonObject);
            ANode.TagType = KMIPEncodingCommon_Globals.TagTypeValue(AJsonObject.GetStringValue("type", ""));

            switch (ANode.TagType)
            {
                case KMIPCommon_Globals.SB_KMIP_TTS_STRUCTURE:
                    // Attribute structures need the name-driven typing in DecodeAttribute instead
                    // of plain recursion.
                    if (BufferUtils_Globals.CompareContent(ANode.TagName, KMIPEncodingCommon_Globals.SB_KMIP_TAG_ATTRIBUTE))
                    {
                        DecodeAttribute(AJsonObject, ANode);
                    }
                    else
                    {
                        // A structure with no "value" member decodes to a node without children
                        // instead of failing.
                        TElJsonArray Array = AJsonObject.GetArrayIfExists("value");
                        if (Array != null)
                        {
                            for (i = 0; i <= Array.Length - 1; i++)
                            {
                                // The child is added first and then filled in place through its
                                // index.
                                InternalDecode(Array.GetObject(i), ANode[ANode.AddChildNode(null)]);
                            }
                        }
                    }
                    break;

                case KMIPCommon_Globals.SB_KMIP_TTS_INTEGER:
                
                    // EnumTagName is assigned before IsMask is checked, and it is the key passed
                    // to GetMaskValue.
                    ANode.EnumTagName = ANode.TagName;
                    if (ANode.IsMask == true)
                    {
                        ANode.ValueAsInteger = KMIPEncodingCommon_Globals.GetMaskValue(ANode.EnumTagName, AJsonObject.GetStringValue("value"), "|");
                    }
                    else
                    {
                        ANode.ValueAsInteger = GetIntegerValue(AJsonObject.GetStringValue("value"));
                    }

                    break;

                case KMIPCommon_Globals.SB_KMIP_TTS_LONG:
                    // Goes through GetInt64Value, so a hex long must be exactly eight bytes.
                    ANode.ValueAsInt64 = GetInt64Value(AJsonObject.GetStringValue("value"));
                    break;

                case KMIPCommon_Globals.SB_KMIP_TTS_BIGINT:
                    
                    StringValue = AJsonObject.GetStringValue("value");
                    // The "0x" prefix is optional for big integers; both "0x0102" and "0102" give
                    // the bytes 01 02.
                    if (StringUtils_Globals.StringIndexOf(StringValue, "0x") == 0)
                    {
                        StringValue = StringUtils_Globals.StringRemove(StringValue, 0, 2);
                    }
                    j = 0;
                    BufferUtils_Globals.StringToBinary(StringValue, ref ValueBin, ref j);
                    Utils_Globals.SetLength(ref ValueBin, j);
                    BufferUtils_Globals.StringToBinary(StringValue, ref ValueBin, ref j);
                    Utils_Globals.SetLength(ref ValueBin, j);
                    ANode.ValueAsByteArray = ValueBin;
                
                break;                 

                case KMIPCommon_Globals.SB_KMIP_TTS_ENUMERATION:
                    ANode.EnumTagName = ANode.TagName;
                    // Names or numbers are resolved against this node's own tag, using the
                    // liberal-mode setting.
                    ANode.ValueAsInteger = KMIPEncodingCommon_Globals.GetEnumValue(ANode.EnumTagName, AJsonObject.GetStringValue("value"), true, FEnumerationLiberalMode);
                    break;

                case KMIPCommon_Globals.SB_KMIP_TTS_BOOLEAN:
                    StringValue = AJsonObject.GetStringValue("value");
                    // Hex booleans must be eight bytes; only the value 1 counts as true.
                    if (StringUtils_Globals.StringIndexOf(StringValue, "0x") == 0)
                    {
                        if (GetInt64Value(StringValue) == 1)
                        {
                            ANode.ValueAsBoolean = true;
                        }
                        else
                        {
                            ANode.ValueAsBoolean = false;
                        }
                    }
                    else if (StringUtils_Globals.StringEquals(StringValue, "true"))
                    {
                        ANode.ValueAsBoolean = true;
                    }
                    else
                    {
                        ANode.ValueAsBoolean = false;
                    }
                    break;

                case KMIPCommon_Globals.SB_KMIP_TTS_TEXTSTRING:
                    ANode.ValueAsString = AJsonObject.GetStringValue("value");
                    break;

                case KMIPCommon_Globals.SB_KMIP_TTS_BYTESTRING:
                    // The text is read as hex directly, with no prefix handling, matching how the
                    // encoder writes byte strings.
                    j = 0;
                    BufferUtils_Globals.StringToBinary(AJsonObject.GetStringValue("value"), ref ValueBin, ref j);
                    Utils_Globals.SetLength(ref ValueBin, j);
                    BufferUtils_Globals.StringToBinary(AJsonObject.GetStringValue("value"), ref ValueBin, ref j);
                    Utils_Globals.SetLength(ref ValueBin, j);
                    ANode.ValueAsByteArray = ValueBin;
                    break;

                case KMIPCommon_Globals.SB_KMIP_TTS_DATETIME:
                    StringValue = AJsonObject.GetStringValue("value");
                    // A hex value is eight-byte Unix time; any other text is parsed as ISO 8601.
                    if (StringUtils_Globals.StringIndexOf(StringValue, "0x") == 0)
                    {
                        ANode.ValueAsDateTime = DateUtils_Globals.UnixTimeToDateTime(GetInt64Value(StringValue));
                    }
                    else
                    {
                        ANode.ValueAsDateTime = DateUtils_Globals.ISO8601TimeToDateTime(StringValue);
                    }
                    break;

                case KMIPCommon_Globals.SB_KMIP_TTS_INTERVAL:
                    // Hex and decimal interval text both go to GetIntegerValue.
                    ANode.ValueAsInteger = GetIntegerValue(AJsonObject.GetStringValue("value"));
                    break;
            }
        }

        /// <summary>
        /// Defaults give hex tags plus names, decimal numbers, numeric enums and masks, no
        /// structure types, and liberal enum parsing.
        /// </summary>
        public TElKMIPJSONEncoder()
        {
            FTagsAsText = false;
            FEnumsAsText = false;
            FMasksAsText = false;
            FValuesAsHex = false;
            FShowStructure = false;
            FEnumerationLiberalMode = true;
        }

        /// <summary>
        /// Encodes to a byte array and writes it to the stream. The temporary array is released in
        /// the finally block even if the write throws.
        /// </summary>
        public override void Encode(TElKMIPNode AMessageNode, Stream AMessage)
        {
            byte[] OutputBin = default;

            try
            {
                OutputBin = this.Encode(AMessageNode);
                StreamUtils_Globals.StreamWrite(AMessage, OutputBin);
            }
            finally { Utils_Globals.ReleaseArray(ref OutputBin); }
        }

        /// <summary>
        /// Dumps the input tree at debug level, builds the JSON tree, serializes it to text and
        /// then to bytes, and dumps the result at trace level. The JSON tree is freed in the
        /// finally block, so an exception in serialization does not leak it.
        /// </summary>
        public override byte[] Encode(TElKMIPNode AMessageNode)
        {
            TElJsonObject JsonObj = default;
            byte[] Result = default;

            if ((Dumper_Globals.Dumper() != null) && (Dumper_Globals.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                Dumper_Globals.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPCommon", "SBKMIPMessageJSONEncoding", "TElKMIPJSONEncoder", "Encode", "Input Node:");
                KMIPEncodingCommon_Globals.DumperKMIPNode(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPCommon", "SBKMIPMessageJSONEncoding", "TElKMIPJSONEncoder", "Encode", AMessageNode);
            }
            JsonObj = InternalEncode(AMessageNode);
            try
            {
                Result = Utils_Globals.BytesOfString(JsonObj.Write());
            }
            finally { object _temp_object = JsonObj; SecureBlackbox.Base.Utils_Globals.FreeAndNil(ref _temp_object); JsonObj = (TElJsonObject)_temp_object; }
            if ((Dumper_Globals.Dumper() != null) && (Dumper_Globals.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                Dumper_Globals.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPCommon", "SBKMIPMessageJSONEncoding", "TElKMIPJSONEncoder", "Encode", "Result:");
                Dumper_Globals.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPCommon", "SBKMIPMessageJSONEncoding", "TElKMIPJSONEncoder", "Encode", Result, 0, ((Result != null) ? ((System.Array)Result).Length : 0));
            }

            return Result;
        }

        /// <summary>
        /// Reads the entire stream, parses it as JSON text and rebuilds the tree into AMessageNode.
        /// The input is dumped only when the stream is not null, and the result is dumped only if
        /// decoding completed.
        /// </summary>
        public override void Decode(Stream AMessage, TElKMIPNode AMessageNode)
        {
            TElJsonObject JsonObj = default;

            if ((Dumper_Globals.Dumper() != null) && (Dumper_Globals.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (AMessage is object))
            {
                Dumper_Globals.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPCommon", "SBKMIPMessageJSONEncoding", "TElKMIPJSONEncoder", "Decode", "Input message:");
                Dumper_Globals.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPCommon", "SBKMIPMessageJSONEncoding", "TElKMIPJSONEncoder", "Decode", AMessage);
            }


            JsonObj = new TElJsonObject();
            try
            {
                // Assigning Text parses the JSON; the root object is decoded straight into the
                // caller's node.
                JsonObj.Text = Utils_Globals.StringOfBytes(StreamUtils_Globals.StreamReadAll(AMessage));
                InternalDecode(JsonObj, AMessageNode);
            }
            finally { object _temp_object = JsonObj; SecureBlackbox.Base.Utils_Globals.FreeAndNil(ref _temp_object); JsonObj = (TElJsonObject)_temp_object; }

            if ((Dumper_Globals.Dumper() != null) && (Dumper_Globals.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                Dumper_Globals.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPCommon", "SBKMIPMessageJSONEncoding", "TElKMIPJSONEncoder", "Decode", "Result:");
                KMIPEncodingCommon_Globals.DumperKMIPNode(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPCommon", "SBKMIPMessageJSONEncoding", "TElKMIPJSONEncoder", "Decode", AMessageNode);
            }
        }

        /// <summary>
        /// Same as the stream overload but reads the JSON text from a byte array; the JSON object
        /// is freed even when parsing or decoding throws.
        /// </summary>
        public override void Decode(byte[] AMessage, TElKMIPNode AMessageNode)
        {
            TElJsonObject JsonObj = default;

            if ((Dumper_Globals.Dumper() != null) && (Dumper_Globals.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                Dumper_Globals.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPCommon", "SBKMIPMessageJSONEncoding", "TElKMIPJSONEncoder", "Decode", "Input message:");
                Dumper_Globals.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPCommon", "SBKMIPMessageJSONEncoding", "TElKMIPJSONEncoder", "Decode", AMessage, 0, ((AMessage != null) ? ((System.Array)AMessage).Length : 0));
            }

            JsonObj = new TElJsonObject();
            try
            {
                JsonObj.Text = Utils_Globals.StringOfBytes(AMessage);
                InternalDecode(JsonObj, AMessageNode);
            }
            finally { object _temp_object = JsonObj; SecureBlackbox.Base.Utils_Globals.FreeAndNil(ref _temp_object); JsonObj = (TElJsonObject)_temp_object; }

            if ((Dumper_Globals.Dumper() != null) && (Dumper_Globals.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                Dumper_Globals.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPCommon", "SBKMIPMessageJSONEncoding", "TElKMIPJSONEncoder", "Decode", "Result:");
                KMIPEncodingCommon_Globals.DumperKMIPNode(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPCommon", "SBKMIPMessageJSONEncoding", "TElKMIPJSONEncoder", "Decode", AMessageNode);
            }
        }

        /// <summary>
        /// Media type for messages produced by this encoder.
        /// </summary>
        public static string GetContentType()
        {
            string Result = "application/json";
            return Result;
        }    

        /// <summary>
        /// Selects named versus hex tags in encoded output; decoding accepts either form.
        /// </summary>
        public bool TagsAsText
        {
            get { return FTagsAsText; }
            set { FTagsAsText = value; }
        }        

        /// <summary>
        /// When set, enumerations are written as names via GetEnumAsText; this takes precedence
        /// over ValuesAsHex for enumerations.
        /// </summary>
        public bool EnumsAsText
        {
            get { return FEnumsAsText; }
            set { FEnumsAsText = value; }
        }

        /// <summary>
        /// When set, masks are written as '|'-joined names; otherwise masks are hex whatever
        /// ValuesAsHex says.
        /// </summary>
        public bool MasksAsText
        {
            get { return FMasksAsText; }
            set { FMasksAsText = value; }
        }        

        /// <summary>
        /// Switches integer, long, enumeration, boolean, date-time and interval values to
        /// fixed-width big-endian hex.
        /// </summary>
        public bool ValuesAsHex
        {
            get { return FValuesAsHex; }
            set { FValuesAsHex = value; }
        }        

        /// <summary>
        /// When set, structures also carry a "type" member in encoded output.
        /// </summary>
        public bool ShowStructure
        {
            get { return FShowStructure; }
            set { FShowStructure = value; }
        }         

        /// <summary>
        /// Passed to GetEnumValue for every enumeration decoded, including attribute values.
        /// </summary>
        public bool EnumerationLiberalMode
        {
            get { return FEnumerationLiberalMode; }
            set { FEnumerationLiberalMode = value; }
        }         
    }
}
