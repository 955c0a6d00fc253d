using Asn1Support;

namespace CertificateTools
{
    // The ASN.1 record members that take Envelope extension items or KeyCodec key sizes (waiting for those core classes).
    internal partial class SubjectPublicKey
    {
        public int GetKeySize() { return KeyCodec.GetKeySizeInBits(this); }
    }

    /// <summary>
    /// ExtensionList sets the attributes from a list: AttributeEntry items are taken as they are, Envelope items
    /// (name/data/critical) go into one extensionRequest attribute.
    /// </summary>
    internal partial class ExtensionSet
    {
        public ObjectList ExtensionList
        {
            set
            {
                items.Clear();
                ExtensionBuilder extensions = new ExtensionBuilder();
                foreach (object o in value)
                {
                    if (o is AttributeEntry) { Append((AttributeEntry)o); continue; }
                    Envelope envelope = (Envelope)o;
                    ExtensionEntry entry = new ExtensionEntry();
                    entry.ExtensionId.Oid = envelope.GetName();
                    entry.ExtensionValue.Data = envelope.GetData();
                    if (envelope.GetEncoded()) entry.Critical.Value = true;
                    extensions.Append(entry);
                }
                if (extensions.GetCount() > 0)
                {
                    AttributeEntry attribute = new AttributeEntry();
                    attribute.AttributeType.Oid = "1.2.840.113549.1.9.14";
                    attribute.AttributeValues.Append(extensions);
                    Append(attribute);
                }
            }
        }
    }
}
