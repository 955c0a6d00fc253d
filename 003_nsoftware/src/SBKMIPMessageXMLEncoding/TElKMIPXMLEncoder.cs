/*
 * Converts a KMIP node tree to XML text and back. Encoding walks the tree recursively in
 * InternalEncode and emits one element per node, with its value in a "value" attribute and usually
 * a "type" attribute; the five flags choose the element naming and how enumerations, masks and
 * structure types appear. Decoding loads the XML into a DOM, then InternalDecode rebuilds each
 * node, resolving its tag through GetNodeTagName and its type from the "type" attribute. Attribute
 * structures go through DecodeAttribute, which reads every part before interpreting the value,
 * because the attribute name decides how an enumeration or mask is read. The byte-array overloads
 * wrap the stream overloads in a memory stream, and every DOM document and memory stream created
 * here is freed in a finally block.
 */
using System;
using SBUtils;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
using SBBufferUtils;
using System.IO;
using SBKMIPMessageEncoding;
using SBStrUtils;
using SBASN1Tree;
using SBStreams;
using SBASN1;
using SBDumper;
using SBXMLCore;
using SBXMLDefs;
using SBX509;
using SBXMLUtils;

namespace SBKMIPMessageXMLEncoding
{
    /// <summary>
    /// An XML implementation of the KMIP encoder, with the same Encode and Decode entry points as
    /// the base encoder.
    /// </summary>
    public class TElKMIPXMLEncoder : TElKMIPEncoder
    {
        /// <summary>
        /// Passed to GetEnumValue whenever an enumeration value is decoded; the constructor turns
        /// it on.
        /// </summary>
        protected internal bool FEnumerationLiberalMode;
        /// <summary>
        /// When set, every element is named "TTLV" and carries the tag as hex and the tag name as
        /// attributes, instead of being named after the tag.
        /// </summary>
        protected internal bool FUseTTLVTag;
        /// <summary>
        /// When set, enumeration values are written through GetEnumAsText; otherwise they are
        /// written as hex after "0x".
        /// </summary>
        protected internal bool FEnumsAsText;
        /// <summary>
        /// Same choice as the enumeration flag, but for integer nodes whose IsMask is true; text
        /// masks are joined with spaces.
        /// </summary>
        protected internal bool FMasksAsText;
        /// <summary>
        /// When set, the "type" attribute is also written for type 1 nodes, which otherwise carry
        /// none.
        /// </summary>
        protected internal bool FShowStructure;
        /// <summary>
        /// Builds, without attaching it, the element for one node and its whole subtree; the caller
        /// appends the returned element where it belongs.
        /// </summary>
        protected internal TElXMLDOMElement InternalEncode(TElKMIPNode AMessageNode, TElXMLDOMDocument ADocument)
        {
            int i;
            TElXMLDOMElement result, tmpNode;
            // In TTLV form the element name no longer identifies the tag, so both the raw tag
            // bytes and the camel-cased name are written as attributes; GetNodeTagName prefers
            // "tag" when it reads them back.
            if (FUseTTLVTag)
            {
                result = ADocument.CreateElement("TTLV");
                result["tag"] = "0x" + SBBufferUtils.__Global.BinaryToString(AMessageNode.TagName);
                result["name"] = SBKMIPEncodingCommon.__Global.CamelCase(
                    SBKMIPEncodingCommon.__Global.TagNameByValue(AMessageNode.TagName));
            }
            else
            {
                result = ADocument.CreateElement(
                    SBKMIPEncodingCommon.__Global.CamelCase(
                    SBKMIPEncodingCommon.__Global.TagNameByValue(AMessageNode.TagName)));
            }

            // Type 1 nodes carry only child elements and no value, so their type is written only
            // on request.
            if ((AMessageNode.TagType != 1) || (FShowStructure))
            {
                result["type"] = SBKMIPEncodingCommon.__Global.TagTypeName(AMessageNode.TagType);
            }

            switch (AMessageNode.TagType)
            {
                case 1:
                    {
                        // Children are encoded in index order, so the XML keeps the order of the
                        // node's child list.
                        for (i = 0; i <= AMessageNode.ChildNodesCount - 1; i++)
                        {
                            tmpNode = InternalEncode(AMessageNode[i], ADocument);
                            result.AppendChild(tmpNode);
                        }
                        break;
                    }
                case 2:
                    {
                        // An integer flagged as a mask is written as text or hex; any other
                        // integer goes out as its plain string form.
                        if (AMessageNode.IsMask)
                        {
                            if (FMasksAsText)
                            {
                                result["value"] = SBKMIPEncodingCommon.__Global.GetMaskAsText(
                                    AMessageNode.EnumTagName, AMessageNode.ValueAsInteger, " ");
                            }
                            else
                            {
                                // The value is cast to uint and split into four big-endian bytes,
                                // so 12 becomes bytes 00 00 00 0C and is written in hex after
                                // "0x".
                                result["value"] = "0x" + SBBufferUtils.__Global.BinaryToString(
                                    SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)AMessageNode.ValueAsInteger));
                            }
                        }
                        else
                        {
                            result["value"] = AMessageNode.ValueAsString;
                        }
                        break;
                    }
                case 3:
                case 7:
                case 10:
                    {
                        result["value"] = AMessageNode.ValueAsString;
                        break;
                    }
                case 4:
                case 8:
                    {
                        // Byte-array values are written as hex with no "0x" prefix, unlike tags,
                        // masks and enumerations.
                        result["value"] = SBBufferUtils.__Global.BinaryToString(AMessageNode.ValueAsByteArray);
                        break;
                    }
                case 5:
                    {
                        // The enumeration is looked up by EnumTagName, not by the node's own tag;
                        // the numeric form uses the same four-byte big-endian layout as masks.
                        if (FEnumsAsText)
                        {
                            result["value"] = SBKMIPEncodingCommon.__Global.GetEnumAsText(AMessageNode.EnumTagName,AMessageNode.ValueAsInteger);
                        }
                        else
                        {
                            result["value"] = "0x" + SBBufferUtils.__Global.BinaryToString(SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)AMessageNode.ValueAsInteger));
                        }

                        break;
                    }
                case 6:
                    {
                        // Booleans are written as the lowercase words that InternalDecode compares
                        // against.
                        if (AMessageNode.ValueAsBoolean)
                        {
                            result["value"] = "true";
                        }
                        else
                        {
                            result["value"] = "false";
                        }
                        break;
                    }
                case 9:
                    {
                        // Date-time values use the XML date-time format with seconds and are read
                        // back with XMLStringToDateTime.
                        result["value"] = SBXMLUtils.__Global.DateTimeToXMLString(AMessageNode.ValueAsDateTime,
                            TSBXMLDateTimeFormat.xdfDateTimeWithSeconds);
                        break;
                    }
            }


            return result;
        }
        /// <summary>
        /// Returns the tag bytes for an element, taken from a TTLV element's attributes or, for any
        /// other element, from the element name itself.
        /// </summary>
        protected internal byte[] GetNodeTagName(TElXMLDOMElement AXMLNode)
        {
            int i;
            string s;
            byte[] result = default;
            if (AXMLNode.NodeName == "TTLV")
            {
                // A non-empty "tag" attribute wins over "name"; a TTLV element with neither is
                // rejected.
                if (AXMLNode["tag"] != "")
                {
                    s = AXMLNode["tag"];
                    // The hex tag must begin with "0x" at position 0; "0x0A0B0C" leaves "0A0B0C",
                    // which becomes the bytes 0A 0B 0C, while a tag without the prefix throws.
                    if (SBStrUtils.__Global.StringIndexOf(s,"0x") == 0)
                    {
                        s = SBStrUtils.__Global.StringRemove(s,0, 2);
                    }
                    else
                    {
                        throw new EElKMIPError("Invalid XML Message");
                    }
                    // StringToBinary is called twice with SetLength after each call: the length it
                    // reports in i sizes the buffer, and the next call fills it.
                    i = 0;
                    SBUtils.__Global.StringToBinary(s, ref result, ref i);
                    SBUtils.__Global.SetLength(ref result, i);
                    SBUtils.__Global.StringToBinary(s, ref result, ref i);
                    SBUtils.__Global.SetLength(ref result, i);
                }
                else if (AXMLNode["name"] != "")
                {
                    // Resolves the camel-cased name written by InternalEncode back to its tag
                    // bytes.
                    result = SBKMIPEncodingCommon.__Global.TagValueByName(AXMLNode["name"], true);
                }
                else
                {
                    throw new EElKMIPError("Invalid XML Message");
                }
            }
            else
            {
                result = SBKMIPEncodingCommon.__Global.TagValueByName(AXMLNode.NodeName, true);
            }

            return result;
        }
        /// <summary>
        /// Decodes the parts of an attribute structure into children of AParentNode, in document
        /// order, then fills in the attribute value once the attribute name is known.
        /// </summary>
        protected internal void DecodeAttribute(TElXMLDOMElement AParentXMLNode, TElKMIPNode AParentNode)
        {
            int i;
            int nameNodeIndex = -1;
            int valueNodeIndex;
            int eValueNode = -1;
            valueNodeIndex = -1;

            // Holds the tag bytes named by the attribute-name part; it stays empty if there is no
            // such part or the name does not resolve.
            byte[] eName = SBUtils.__Global.EmptyArray();
            for (i = 0; i <= AParentXMLNode.ChildNodes.Length - 1; i++)
            {
                // ChildNodes is a list of attribute parts in any order.
                if (AParentXMLNode.ChildNodes[i] is TElXMLDOMElement)
                {
                    // A child node is added for every element part, whatever its tag; only the
                    // three recognised tags get a type and value here.
                    nameNodeIndex = AParentNode.AddChildNode(null);
                    AParentNode[nameNodeIndex].TagName = GetNodeTagName(AParentXMLNode.ChildNodes[i] as TElXMLDOMElement);
                    if (SBBufferUtils.__Global.CompareContent(AParentNode[nameNodeIndex].TagName,
                        SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_NAME))
                    {
                        AParentNode[nameNodeIndex].TagType = 7;
                        AParentNode[nameNodeIndex].ValueAsString = (AParentXMLNode.ChildNodes[i] as TElXMLDOMElement)["value"];

                        // An attribute name that does not resolve to a tag leaves eName empty
                        // instead of failing, so ordinary values can still decode; the check after
                        // the loop decides whether that matters.
                        try
                        {
                            eName = SBKMIPEncodingCommon.__Global.TagValueByName(AParentNode[nameNodeIndex].ValueAsString,false);
                        }
                        catch (Exception)
                        {
                        }

                    }
                    else if (SBBufferUtils.__Global.CompareContent(AParentNode[nameNodeIndex].TagName,
           SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_INDEX))
                    {
                        // The attribute index is parsed as a decimal integer, and unparsable text
                        // gives 0.
                        AParentNode[nameNodeIndex].TagType = 2;
                        AParentNode[nameNodeIndex].ValueAsInteger = SBStrUtils.__Global.StrToIntDef(
                            (AParentXMLNode.ChildNodes[i] as TElXMLDOMElement)["value"], 0);
                    }
                    else if (SBBufferUtils.__Global.CompareContent(AParentNode[nameNodeIndex].TagName,
                        SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_VALUE))
                    {
                        // Only the value part's type is read now; its content waits until the loop
                        // ends, because a name part that follows it may still set eName.
                        AParentNode[nameNodeIndex].TagType = SBKMIPEncodingCommon.__Global.TagTypeValue(
                            (AParentXMLNode.ChildNodes[i] as TElXMLDOMElement)["type"]);
                        eValueNode = i;
                        valueNodeIndex = nameNodeIndex;
                    }
                }
            }

            byte[] tmp = eName;
			int tmp2;
			if (eName != null)
			{
				tmp2 = tmp.Length;
			} else
			{
				tmp2 = 0;
			}
			// A mask or enumeration value can only be read against the enumeration named by the
			// attribute name, so an empty eName rejects the message.
			if ((tmp2 == 0) && ((AParentNode[valueNodeIndex].IsMask) || (AParentNode[valueNodeIndex].TagType == 5)))
            {
                throw new EElKMIPError("Invalid XML Message");
            }
            if (eValueNode >= 0)
            {
                // The value node records which enumeration it belongs to, so a later
                // InternalEncode can write it as text through EnumTagName.
                AParentNode[valueNodeIndex].EnumTagName = eName;
                if (AParentNode[valueNodeIndex].IsMask)
                {
                    // Masks use the same space separator as the text form written by
                    // InternalEncode.
                    AParentNode[valueNodeIndex].ValueAsInteger = SBKMIPEncodingCommon.__Global.GetMaskValue(eName,
                        (AParentXMLNode.ChildNodes[eValueNode] as TElXMLDOMElement)["value"], " ");
                }
                else if (AParentNode[valueNodeIndex].TagType == 5)
                {
                    AParentNode[valueNodeIndex].ValueAsInteger = SBKMIPEncodingCommon.__Global.GetEnumValue(eName,
                        (AParentXMLNode.ChildNodes[eValueNode] as TElXMLDOMElement)["value"],
                        FEnumerationLiberalMode, true);
                }
                else
                {
                    // Any other value type, including a nested structure, is decoded like a normal
                    // element; InternalDecode re-reads its tag and type from the element.
                    InternalDecode(
                        AParentXMLNode.ChildNodes[eValueNode] as TElXMLDOMElement, AParentNode[valueNodeIndex]);
                }
            }

        }
        /// <summary>
        /// Fills ANode from one element and recurses into child elements; text and other
        /// non-element children are skipped.
        /// </summary>
        protected internal void InternalDecode(TElXMLDOMElement AXMLNode, TElKMIPNode ANode)
        {
            int i, l;
            byte[] tmp = null;
            // Tag and type are read first because every branch below depends on the type.
            ANode.TagName = GetNodeTagName(AXMLNode);
            ANode.TagType = SBKMIPEncodingCommon.__Global.TagTypeValue(AXMLNode["type"]);
            switch (ANode.TagType)
            {
                case 1:
                    {
                        // Attribute structures need DecodeAttribute because their value part is
                        // typed by the attribute name; every other structure maps its child
                        // elements one to one onto new child nodes.
                        if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE))
                        {
                            DecodeAttribute(AXMLNode, ANode);
                        }
                        else
                        {
                            for (i = 0; i <= AXMLNode.ChildNodes.Length - 1; i++)
                            {
                                if (AXMLNode.ChildNodes[i] is TElXMLDOMElement)
                                {
                                    InternalDecode(AXMLNode.ChildNodes[i] as TElXMLDOMElement,
                                        ANode[ANode.AddChildNode(null)]);
                                }
                            }
                        }
                        break;
                    }
                case 2:
                    {
                        // Outside an attribute, an integer's own tag names the mask enumeration it
                        // belongs to.
                        ANode.EnumTagName = ANode.TagName;
                        if (ANode.IsMask)
                        {
                            ANode.ValueAsInteger = SBKMIPEncodingCommon.__Global.GetMaskValue(ANode.EnumTagName, AXMLNode["value"], " ");
                        }
                        else
                        {
                            // A plain integer that fails to parse becomes 0 and does not raise an
                            // error.
                            ANode.ValueAsInteger = SBStrUtils.__Global.StrToIntDef(AXMLNode["value"], 0);
                        }
                        break;
                    }
                case 3:
                case 7:
                case 10:
                    {
                        ANode.ValueAsString = AXMLNode["value"];
                        break;
                    }
                case 4:
                case 8:
                    {
                        // Same two-pass sizing as in GetNodeTagName; the hex here carries no "0x"
                        // prefix, matching what InternalEncode writes.
                        l = 0;
                        SBUtils.__Global.StringToBinary(AXMLNode["value"], ref tmp,ref l);
                        SBUtils.__Global.SetLength(ref tmp, l);
                        SBUtils.__Global.StringToBinary(AXMLNode["value"], ref tmp, ref l);
                        SBUtils.__Global.SetLength(ref tmp , l);
                        ANode.ValueAsByteArray = tmp;
                        break;
                    }
                case 5:
                    {
                        // The node's own tag names the enumeration, so GetEnumValue parses the
                        // text against that tag's values.
                        ANode.EnumTagName = ANode.TagName;
                        ANode.ValueAsInteger = SBKMIPEncodingCommon.__Global.GetEnumValue(ANode.EnumTagName,AXMLNode["value"], FEnumerationLiberalMode, true);
                        break;
                    }
                case 6:
                    {
                        // Only a value equal to "true" gives true; "false", any other text or a
                        // missing value gives false.
                        if (SBStrUtils.__Global.StringEquals(AXMLNode["value"],"true"))
                        {
                            ANode.ValueAsBoolean = true;
                        }
                        else
                        {
                            ANode.ValueAsBoolean = false;
                        }
                        break;
                    }
                case 9:
                    {
                        ANode.ValueAsDateTime = SBXMLUtils.__Global.XMLStringToDateTime(AXMLNode["value"]);
                        break;
                    }
            }
        }
        /// <summary>
        /// By default elements are named after their tags, enumerations and masks are written as
        /// hex, type 1 nodes carry no type, and enumeration parsing is liberal.
        /// </summary>
        public TElKMIPXMLEncoder() : base()
        {
            FUseTTLVTag = false;
            FEnumsAsText = false;
            FMasksAsText = false;
            FShowStructure = false;
            FEnumerationLiberalMode = true;
        }
        /// <summary>
        /// Writes the XML for the whole tree to AMessage, logging the input tree and then the
        /// written stream when a dumper is active.
        /// </summary>
        public override void Encode(TElKMIPNode AMessageNode, Stream AMessage)
        {
            if ((SBDumper.__Global.Dumper() != null) && (!(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone)))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPCommon", "SBKMIPMessageXMLEncoding", "TElKMIPXMLEncoder", "Encode", "Input Node:");
                SBKMIPEncodingCommon.__Global.DumperKMIPNode(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPCommon", "SBKMIPMessageXMLEncoding", "TElKMIPXMLEncoder", "Encode", AMessageNode);
            }

            // The element is appended as the document's root before saving; the document is freed
            // even if encoding or saving throws.
            TElXMLDOMDocument xDoc = new TElXMLDOMDocument();
            try
            {
                TElXMLDOMElement result;
                result = InternalEncode(AMessageNode, xDoc);
                xDoc.AppendChild((TElXMLDOMNode)result);
                xDoc.SaveToStream(AMessage);
            }
            finally
            {
                object tempObj = xDoc;
                SBUtils.__Global.FreeAndNil(ref tempObj);
                xDoc = (TElXMLDOMDocument)tempObj;
            }

            if ((SBDumper.__Global.Dumper() != null) && (!(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone)))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPCommon", "SBKMIPMessageXMLEncoding", "TElKMIPXMLEncoder", "Encode", "Result:");
                SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPCommon", "SBKMIPMessageXMLEncoding", "TElKMIPXMLEncoder", "Encode", AMessage);
            }
        }
        /// <summary>
        /// Encodes into a temporary memory stream and returns its contents; the stream is freed in
        /// every case.
        /// </summary>
        public override byte[] Encode(TElKMIPNode AMessageNode)
        {
            MemoryStream xMem = new MemoryStream();
            try
            {
                Encode(AMessageNode, xMem);
                return SBStreams.__Global.StreamReadAll(xMem);
            }
            finally
            {
                object tempObj = xMem;
                SBUtils.__Global.FreeAndNil(ref tempObj);
                xMem = (MemoryStream)tempObj;
            }
        }
        /// <summary>
        /// Reads the whole stream as XML and fills AMessageNode from the root element.
        /// </summary>
        public override void Decode(Stream AMessage, TElKMIPNode AMessageNode)
        {
            if ((SBDumper.__Global.Dumper() != null) && (!(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone)) && (AMessage != null))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPCommon", "SBKMIPMessageXMLEncoding", "TElKMIPXMLEncoder", "Decode", "Input message:");
                SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPCommon", "SBKMIPMessageXMLEncoding", "TElKMIPXMLEncoder", "Decode", AMessage);
            }
            TElXMLDOMDocument xDoc = new TElXMLDOMDocument();
            try
            {
                // Decoding always restarts at the beginning of the stream, whatever its current
                // position, so the stream must be seekable.
                AMessage.Position = 0;
                xDoc.LoadFromStream(AMessage);
                // The root element becomes AMessageNode itself, so its tag and type overwrite
                // whatever the node held before.
                InternalDecode(xDoc.DocumentElement, AMessageNode);
            }
            finally
            {
                object tempObj = xDoc;
                SBUtils.__Global.FreeAndNil(ref tempObj);
                xDoc = (TElXMLDOMDocument)tempObj;
            }

            if ((SBDumper.__Global.Dumper() != null) && (!(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone)))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPCommon", "SBKMIPMessageXMLEncoding", "TElKMIPXMLEncoder", "Decode", "Result Node:");
                SBKMIPEncodingCommon.__Global.DumperKMIPNode(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPCommon", "SBKMIPMessageXMLEncoding", "TElKMIPXMLEncoder", "Decode", AMessageNode);
            }
        }
        /// <summary>
        /// Copies the bytes into a memory stream and decodes from it; a null array writes zero
        /// bytes.
        /// </summary>
        public override void Decode(byte[] AMessage, TElKMIPNode AMessageNode)
        {
            MemoryStream xMem = new MemoryStream();
            try
            {
                xMem.Write(AMessage, 0, AMessage == null ? 0 : AMessage.Length);
                xMem.Position = 0;
                Decode(xMem, AMessageNode);
            }
            finally
            {
                object tempObj = xMem;
                SBUtils.__Global.FreeAndNil(ref tempObj);
                xMem = (MemoryStream)tempObj;
            }
        }
        /// <summary>
        /// The MIME type for messages produced by this encoder.
        /// </summary>
        public static string GetContentType()
        {
            string result = "application/xml";
            return result;
        }
        /// <summary>
        /// Selects the generic TTLV element form for encoding; decoding accepts both forms either
        /// way.
        /// </summary>
        public bool UseTTLVTag
        {
            get
            {
                return FUseTTLVTag;
            }
            set
            {
                FUseTTLVTag = value;
            }
        }
        /// <summary>
        /// Controls only encoding; decoding always parses enumeration values through GetEnumValue.
        /// </summary>
        public bool EnumsAsText
        {
            get
            {
                return FEnumsAsText;
            }
            set
            {
                FEnumsAsText = value;
            }
        }
        /// <summary>
        /// Controls only encoding; decoding always parses masks through GetMaskValue.
        /// </summary>
        public bool MasksAsText
        {
            get
            {
                return FMasksAsText;
            }
            set
            {
                FMasksAsText = value;
            }
        }
        /// <summary>
        /// When true, type 1 elements also carry a type attribute on output.
        /// </summary>
        public bool ShowStructure
        {
            get
            {
                return FShowStructure;
            }
            set
            {
                FShowStructure = value;
            }
        }
        /// <summary>
        /// Passed to GetEnumValue for every enumeration decoded, including attribute values.
        /// </summary>
        public bool EnumerationLiberalMode
        {
            get
            {
                return FEnumerationLiberalMode;
            }
            set
            {
                FEnumerationLiberalMode = value;
            }
        }
    }
}
