using System;
using SBKMIPEncodingCommon;
using SBKMIPMessageEncoding;
using Xunit;
using G = SBKMIPEncodingCommon.__Global;

namespace Tests003
{
    /// <summary>KMIP: the message tree (TElKMIPNode) and its TTLV encoding.</summary>
    public class KMIPTests
    {
        static TElKMIPNode CreateRequest()
        {
            var msg = new TElKMIPNode(G.SB_KMIP_TAG_REQUEST_MESSAGE);
            var hdr = msg[msg.AddChildNode(new TElKMIPNode(G.SB_KMIP_TAG_REQUEST_HEADER))];
            var ver = hdr[hdr.AddChildNode(new TElKMIPNode(G.SB_KMIP_TAG_PROTOCOL_VERSION))];
            ver.AddChildNode(new TElKMIPNode(new byte[] { 0x42, 0x00, 0x6A }, G.SB_KMIP_TYPE_INTEGER, 1));
            hdr.AddChildNode(new TElKMIPNode(G.SB_KMIP_TAG_TIME_STAMP, new DateTime(2020, 5, 1, 12, 0, 0)));
            hdr.AddChildNode(new TElKMIPNode(G.SB_KMIP_TAG_ASYNCHRONOUS_INDICATOR, true));
            var item = msg[msg.AddChildNode(new TElKMIPNode(G.SB_KMIP_TAG_BATCH_ITEM))];
            item.AddChildNode(new TElKMIPNode(G.SB_KMIP_TAG_OPERATION, G.SB_KMIP_TYPE_ENUMERATION, 1));
            item.AddChildNode(new TElKMIPNode(G.SB_KMIP_TAG_UNIQUE_BATCH_ITEM_ID, G.SB_KMIP_TYPE_BYTE_STRING, new byte[] { 1, 2, 3 }));
            var pl = item[item.AddChildNode(new TElKMIPNode(G.SB_KMIP_TAG_REQUEST_PAYLOAD))];
            pl.AddChildNode(new TElKMIPNode(G.SB_KMIP_TAG_UNIQUE_IDENTIFIER, G.SB_KMIP_TYPE_TEXT_STRING, "key-00001"));
            var attr = pl[pl.AddChildNode(new TElKMIPNode(G.SB_KMIP_TAG_ATTRIBUTE))];
            attr.AddChildNode(new TElKMIPNode(G.SB_KMIP_TAG_ATTRIBUTE_NAME, G.SB_KMIP_TYPE_TEXT_STRING, "Cryptographic Algorithm"));
            attr.AddChildNode(new TElKMIPNode(G.SB_KMIP_TAG_ATTRIBUTE_VALUE, G.SB_KMIP_TYPE_ENUMERATION, 3, G.SB_KMIP_TAG_CRYPTOGRAPHIC_ALGORITHM));
            return msg;
        }

        [Fact]
        public void RequestTreeRoundTripsThroughTTLV()
        {
            var enc = new TElKMIPTTLVEncoder();
            byte[] wire = enc.Encode(CreateRequest());

            // Protocol Version Major 1: tag 42006A, type 02, length 4, value and 4 bytes of padding.
            string hex = BitConverter.ToString(wire).Replace("-", "");
            Assert.Contains("42006A02000000040000000100000000", hex);
            Assert.StartsWith("42007801", hex);
            Assert.Equal(wire.Length, enc.GetMessageSize(wire));
            Assert.Equal(0, wire.Length % 8);

            var back = new TElKMIPNode();
            enc.Decode(wire, back);
            Assert.Equal(G.SB_KMIP_TAG_REQUEST_MESSAGE, back.TagName);
            Assert.Equal(2, back.ChildNodesCount);
            TElKMIPNode hdr = back[0], item = back[1];
            Assert.Equal(1, hdr[0][0].ValueAsInteger);
            Assert.Equal(new DateTime(2020, 5, 1, 12, 0, 0), hdr[1].ValueAsDateTime);
            Assert.True(hdr[2].ValueAsBoolean);
            Assert.Equal(G.SB_KMIP_TYPE_ENUMERATION, item[0].TagType);
            Assert.Equal(1, item[0].ValueAsInteger);
            Assert.Equal(new byte[] { 1, 2, 3 }, item[1].ValueAsByteArray);
            Assert.Equal("key-00001", item[2][0].ValueAsString);
            TElKMIPNode attr = item[2][1];
            Assert.Equal("Cryptographic Algorithm", attr[0].ValueAsString);
            // The attribute's value is read against the tag its name gives.
            Assert.Equal(new byte[] { 0x42, 0x00, 0x28 }, attr[1].EnumTagName);
            Assert.Equal(3, attr[1].ValueAsInteger);
            Assert.Equal(wire, enc.Encode(back));
        }

        [Fact]
        public void TruncatedOrMislabelledMessagesAreRejected()
        {
            var enc = new TElKMIPTTLVEncoder();
            byte[] wire = enc.Encode(CreateRequest());
            byte[] cut = new byte[wire.Length - 8];
            Array.Copy(wire, cut, cut.Length);
            Assert.Throws<SBKMIPConstants.EElKMIPError>(() => enc.Decode(cut, new TElKMIPNode()));

            // An unknown item type inside the message.
            byte[] bad = (byte[])wire.Clone();
            bad[8 + 3] = 0x0B;
            Assert.Throws<SBKMIPConstants.EElKMIPError>(() => enc.Decode(bad, new TElKMIPNode()));
            Assert.Throws<SBKMIPConstants.EElKMIPError>(() => G.TagValueByName("No Such Attribute", false));
        }

        [Fact]
        public void RequestTreeRoundTripsThroughXML()
        {
            var msg = CreateRequest();
            var ks = msg[1][2];
            ks.AddChildNode(new TElKMIPNode(G.SB_KMIP_TAG_CRYPTOGRAPHIC_USAGE_MASK, G.SB_KMIP_TYPE_INTEGER, 12));
            var enc = new SBKMIPMessageXMLEncoding.TElKMIPXMLEncoder { EnumsAsText = true, MasksAsText = true };
            string xml = System.Text.Encoding.UTF8.GetString(enc.Encode(msg));
            Assert.StartsWith("<RequestMessage>", xml);
            Assert.Contains("<ProtocolVersionMajor type=\"Integer\" value=\"1\"", xml);
            Assert.Contains("<Operation type=\"Enumeration\" value=\"Create\"", xml);
            Assert.Contains("value=\"AES\"", xml);
            Assert.Contains("value=\"Encrypt Decrypt\"", xml);

            var back = new TElKMIPNode();
            enc.Decode(System.Text.Encoding.UTF8.GetBytes(xml), back);
            Assert.Equal(xml, System.Text.Encoding.UTF8.GetString(enc.Encode(back)));
            Assert.Equal("key-00001", back[1][2][0].ValueAsString);
            Assert.Equal(new byte[] { 0x42, 0x00, 0x28 }, back[1][2][1][1].EnumTagName);
            Assert.Equal(3, back[1][2][1][1].ValueAsInteger);
            Assert.Equal(12, back[1][2][2].ValueAsInteger);
            Assert.Equal(new DateTime(2020, 5, 1, 12, 0, 0), back[0][1].ValueAsDateTime);

            // An element naming no KMIP tag, and an enumeration name the tag does not have.
            Assert.Throws<SBKMIPConstants.EElKMIPError>(() => enc.Decode(System.Text.Encoding.UTF8.GetBytes("<RequestMessage><NoSuchTag type=\"Integer\" value=\"1\"/></RequestMessage>"), new TElKMIPNode()));
            Assert.Throws<SBKMIPConstants.EElKMIPError>(() => enc.Decode(System.Text.Encoding.UTF8.GetBytes("<RequestMessage><Operation type=\"Enumeration\" value=\"Fly\"/></RequestMessage>"), new TElKMIPNode()));
        }

        [Fact]
        public void KeyObjectWithAttributesRoundTripsThroughTTLV()
        {
            var key = new SBKMIPCommon.TElKMIPSymmetricKeyObject(1);
            key.KeyBlock.CryptographicAlgorithm = 3;
            key.KeyBlock.CryptographicLength = 128;
            var kv = new SBKMIPCommon.TElKMIPPlaintextKeyValue(new byte[16] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 });
            kv.Attributes.AddName("key-1", 1);
            kv.Attributes.AddCryptographicUsageMask(12);
            kv.Attributes.AddUsageLimits(1000, 10, 2);
            kv.Attributes.AddAlternativeName("backup", 1, 1);
            key.KeyBlock.KeyValue = kv;

            var node = new TElKMIPNode();
            key.SaveToNode(node);
            var enc = new TElKMIPTTLVEncoder();
            byte[] wire = enc.Encode(node);
            var back = new TElKMIPNode();
            enc.Decode(wire, back);

            var factory = new SBKMIPCommon.TElKMIPObjectFactory();
            var loaded = (SBKMIPCommon.TElKMIPSymmetricKeyObject)factory.CreateInstance(back.TagName);
            loaded.LoadFromNode(back);
            Assert.Equal(3, loaded.KeyBlock.CryptographicAlgorithm);
            Assert.Equal(128, loaded.KeyBlock.CryptographicLength);
            var lkv = (SBKMIPCommon.TElKMIPPlaintextKeyValue)loaded.KeyBlock.KeyValue;
            Assert.Equal(kv.KeyMaterial, lkv.KeyMaterial);
            Assert.Equal(4, lkv.Attributes.Count);
            var ul = (SBKMIPAttributes.TElKMIPUsageLimitsAttribute)lkv.Attributes.GetItemByName("Usage Limits");
            Assert.Equal(1000L, ul.ULTotal);
            Assert.Equal(10L, ul.ULCount);
            Assert.Equal(2, ul.ULUnit);
            var alt = (SBKMIPAttributes.TElKMIPAlternativeNameAttribute)lkv.Attributes.GetItemByName("Alternative Name");
            Assert.Equal("backup", alt.NameValue);
            Assert.Equal(1, alt.Index);
            Assert.Equal(wire, enc.Encode(NodeOf(loaded)));

            // An attribute name the specification does not have.
            Assert.Throws<SBKMIPConstants.EElKMIPError>(() => new SBKMIPAttributes.TElKMIPAttributeFactory().CreateInstance("Colour"));
        }

        static TElKMIPNode NodeOf(SBKMIPCommon.TElKMIPObject o)
        {
            var n = new TElKMIPNode();
            o.SaveToNode(n);
            return n;
        }
    }
}
