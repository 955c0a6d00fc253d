using Asn1Support;

namespace CertificateTools
{
    // The ASN.1 record members that read from an AsnParser.
    internal partial class Asn1StringElement
    {
        public void Parse(AsnParser parser) { Decode(parser.ReadRawElement()); }
        public void Read(AsnParser parser) { Parse(parser); }
    }

    internal partial class SafeBagCollection
    {
        public void Parse(AsnParser parser) { Read(parser.ReadRawElement()); }
    }

    internal partial class OcspResponse
    {
        public void Decode(AsnParser parser) { Read(parser.ReadRawElement()); }
    }
}
