using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;

namespace CertificateTools
{
    /// <summary>Readable aliases the certificate getters use: Content (the Certificate) and Body (its TBSCertificate).</summary>
    internal partial class RawCertificate
    {
        public CertificateStructure Content { get { return Certificate; } }
    }

    internal partial class CertificateStructure
    {
        public CertificateInfo2 Body { get { return TbsCertificate; } }
    }

    internal partial class CertificateInfo2
    {
        /// <summary>The subject and issuer names read by attribute (Subject.Name.Organization, Issuer.Organization).</summary>
        public CertificateNames Names { get { return new CertificateNames(Subject, Issuer); } }
    }

    internal class CertificateNames
    {
        public readonly SubjectNameView Subject;
        public readonly NameView Issuer;
        public CertificateNames(DistinguishedNameElement subject, DistinguishedNameElement issuer)
        {
            Subject = new SubjectNameView(new NameView(subject));
            Issuer = new NameView(issuer);
        }
    }

    internal class SubjectNameView
    {
        public readonly NameView Name;
        public SubjectNameView(NameView name) { Name = name; }
    }

    /// <summary>An X.500 name read by attribute; an attribute the name lacks reads as "".</summary>
    internal class NameView
    {
        private readonly DistinguishedNameElement name;
        public NameView(DistinguishedNameElement name) { this.name = name; }
        public NameAttributeValue Organization { get { return Get(X509Name.O); } }

        private NameAttributeValue Get(DerObjectIdentifier oid)
        {
            byte[] der = name == null ? null : name.Encode();
            if (der == null || der.Length == 0) return new NameAttributeValue("");
            System.Collections.Generic.IList<string> values = X509Name.GetInstance(Asn1Object.FromByteArray(der)).GetValueList(oid);
            return new NameAttributeValue(values.Count > 0 ? values[0] : "");
        }
    }

    internal class NameAttributeValue
    {
        public readonly string Value;
        public NameAttributeValue(string value) { Value = value; }
    }
}
