using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using Asn1Support;

namespace CertificateTools
{
    /// <summary>BOOLEAN (Value; Data holds the one content octet).</summary>
    internal class Asn1Boolean : Asn1StringElement
    {
        public Asn1Boolean() : base(1) { }
        public bool Value { get { return HasData() && Data[0] != 0; } set { Data = new byte[] { (byte)(value ? 0xFF : 0) }; } }
    }

    /// <summary>AlgorithmIdentifier: OID and optional parameters (NULL until set or dropped).</summary>
    internal partial class AlgorithmIdentifier : Asn1Record
    {
        public EcAlgorithmId Algorithm = new EcAlgorithmId();
        public Asn1StringElement Parameters = new Asn1StringElement();
        /// <summary>The algorithm OID element (Oid.Value in the other dialect).</summary>
        public EcAlgorithmId Oid { get { return Algorithm; } }
        protected override Asn1StringElement[] Members() { return new Asn1StringElement[] { Algorithm, Parameters }; }
        protected override bool IsOptional(Asn1StringElement member) { return member == Parameters; }
        protected override void OnDecoded()
        {
            // A named curve travels as an OID in the parameters.
            if (Parameters.IsPresent && Parameters.Tag == 6 && !(Parameters is EcAlgorithmId))
            {
                EcAlgorithmId oid = new EcAlgorithmId();
                oid.Decode(Parameters.Encode());
                Parameters = oid;
            }
        }
    }

    /// <summary>An X.500 Name kept as its DER encoding (NameValue/Name/Content/RawBytes).</summary>
    internal class DistinguishedNameElement : Asn1StringElement
    {
        public DistinguishedNameElement() : base(48) { Data = new byte[0]; }
        public byte[] NameValue { get { return Encode(); } set { Decode(value); } }
        public byte[] Name { get { return NameValue; } set { NameValue = value; } }
        public byte[] RawBytes { get { return NameValue; } }
        public byte[] _ZBb { get { return NameValue; } }
        public object Content
        {
            get { return NameValue; }
            set { if (value is Asn1StringElement) Decode(((Asn1StringElement)value).Encode()); else Decode((byte[])value); }
        }
        public override string ToString()
        {
            return Org.BouncyCastle.Asn1.X509.X509Name.GetInstance(Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(Encode())).ToString();
        }
    }

    /// <summary>Validity: notBefore, notAfter.</summary>
    internal partial class CertificateValidity : Asn1Record
    {
        public HexEncoder NotBefore = new HexEncoder();
        public HexEncoder NotAfter = new HexEncoder();
        protected override Asn1StringElement[] Members() { return new Asn1StringElement[] { NotBefore, NotAfter }; }
    }

    /// <summary>RSAPublicKey inside the subject key BIT STRING.</summary>
    internal partial class RsaPublicKeyElement : Asn1Record
    {
        public Asn1StringElement Modulus = new Asn1StringElement(2);
        public Asn1StringElement Exponent = new Asn1StringElement(2);
        protected override Asn1StringElement[] Members() { return new Asn1StringElement[] { Modulus, Exponent }; }
    }

    /// <summary>The DSA public value y (an INTEGER inside the subject key BIT STRING).</summary>
    internal partial class DsaPublicKeyElement : Asn1StringElement
    {
        public DsaPublicKeyElement() : base(2) { }
    }

    /// <summary>Dss-Parms: p, q, g.</summary>
    internal partial class DsaAlgorithmParams : Asn1Record
    {
        public Asn1StringElement P = new Asn1StringElement(2);
        public Asn1StringElement Q = new Asn1StringElement(2);
        public Asn1StringElement G = new Asn1StringElement(2);
        protected override Asn1StringElement[] Members() { return new Asn1StringElement[] { P, Q, G }; }
    }

    /// <summary>
    /// SubjectPublicKeyInfo. PublicKeyBits is the raw BIT STRING (content with its unused-bits octet);
    /// PublicKeyElement reads it by algorithm: RSAPublicKey, DSA y, or the plain key bits (EC point, Ed/X key).
    /// </summary>
    internal partial class SubjectPublicKey : Asn1Record
    {
        public AlgorithmIdentifier AlgorithmInfo = new AlgorithmIdentifier();
        public Asn1StringElement PublicKeyBits = new Asn1StringElement(3);
        public AlgorithmIdentifier Algorithm { get { return AlgorithmInfo; } set { AlgorithmInfo = value; } }
        public Asn1StringElement PublicKey { get { return PublicKeyBits; } }
        /// <summary>The key bits without the unused-bits octet.</summary>
        public byte[] PublicKeyBytes { get { KeyUsageExtension bits = new KeyUsageExtension(); bits.Decode(PublicKeyBits.Encode()); return bits.Data; } }
        public SubjectPublicKey Node { get { return this; } }
        protected override Asn1StringElement[] Members() { return new Asn1StringElement[] { AlgorithmInfo, PublicKeyBits }; }

        public Asn1StringElement PublicKeyElement
        {
            get
            {
                KeyUsageExtension bits = new KeyUsageExtension();
                bits.Decode(PublicKeyBits.Encode());
                string oid = AlgorithmInfo.Algorithm.Oid ?? "";
                if (oid.Equals("1.2.840.113549.1.1.1") || oid.Equals("1.2.840.113549.1.1.10"))
                {
                    RsaPublicKeyElement rsa = new RsaPublicKeyElement();
                    rsa.Decode(bits.Data);
                    return rsa;
                }
                if (oid.Equals("1.2.840.10040.4.1"))
                {
                    DsaPublicKeyElement dsa = new DsaPublicKeyElement();
                    dsa.Decode(bits.Data);
                    return dsa;
                }
                return bits;
            }
        }
    }

    /// <summary>TBSCertificate (v3, issuer/subject unique ids kept as read).</summary>
    internal partial class CertificateInfo2 : Asn1Record
    {
        public Asn1Wrapper Version = new Asn1Wrapper(160) { IsPresent = false };
        public Asn1StringElement SerialNumber = new Asn1StringElement(2);
        public AlgorithmIdentifier Signature = new AlgorithmIdentifier();
        public DistinguishedNameElement Issuer = new DistinguishedNameElement();
        public CertificateValidity Validity = new CertificateValidity();
        public DistinguishedNameElement Subject = new DistinguishedNameElement();
        public SubjectPublicKey SubjectPublicKeyInfo = new SubjectPublicKey();
        private readonly Asn1StringElement issuerUniqueId = new Asn1StringElement(129) { IsPresent = false };
        private readonly Asn1StringElement subjectUniqueId = new Asn1StringElement(130) { IsPresent = false };
        public Asn1StringElement Extensions = new Asn1StringElement(163) { IsPresent = false };
        public DistinguishedNameElement _cuH { get { return Subject; } }
        public CertificateInfo2 Info { get { return this; } }
        protected override Asn1StringElement[] Members()
        {
            return new Asn1StringElement[] { Version, SerialNumber, Signature, Issuer, Validity, Subject, SubjectPublicKeyInfo, issuerUniqueId, subjectUniqueId, Extensions };
        }
        protected override bool IsOptional(Asn1StringElement member)
        {
            return member == Version || member == issuerUniqueId || member == subjectUniqueId || member == Extensions;
        }
    }

    /// <summary>Certificate: tbsCertificate, signatureAlgorithm, signatureValue (raw BIT STRING content).</summary>
    internal partial class CertificateStructure : Asn1Record
    {
        public CertificateInfo2 TbsCertificate = new CertificateInfo2();
        public AlgorithmIdentifier SignatureAlgorithm = new AlgorithmIdentifier();
        public Asn1StringElement SignatureValue = new Asn1StringElement(3);
        public CertificateInfo2 _JWC { get { return TbsCertificate; } }
        protected override Asn1StringElement[] Members() { return new Asn1StringElement[] { TbsCertificate, SignatureAlgorithm, SignatureValue }; }
        public byte[] _Jkd() { return Encode(); }
        public void _ysi(byte[] data) { Decode(data); }
    }

    /// <summary>A certificate read whole (OCSP responder certificates).</summary>
    internal partial class CertificateInfo : CertificateStructure { }

    /// <summary>A certificate kept with its DER bytes (GetData/_oy), read on construction.</summary>
    internal partial class CertificateEntry
    {
        private readonly byte[] data;
        public readonly CertificateStructure Certificate = new CertificateStructure();
        public CertificateEntry(byte[] data) { this.data = data; Certificate.Decode(data); }
        public byte[] GetData() { return data; }
        public byte[] _oy() { return data; }
        public SubjectPublicKey PublicKeyInfo { get { return Certificate.TbsCertificate.SubjectPublicKeyInfo; } }
    }

    /// <summary>A certificate read from DER (Certificate, and _JoI in the other dialect).</summary>
    internal partial class RawCertificate : Asn1StringElement
    {
        public CertificateStructure Certificate = new CertificateStructure();
        public RawCertificate() : base(48) { }
        public CertificateStructure _JoI { get { return Certificate; } }
        protected override byte[] GetContent() { return Certificate.Data; }
        protected override void SetContent(byte[] value) { Certificate.Data = value; }
    }

    /// <summary>SEQUENCE OF Certificate (_tKj is the list, _ysi/_Jkd decode/encode).</summary>
    internal partial class CertificateList : Asn1StringElement
    {
        public ObjectList _tKj = new ObjectList();
        public CertificateList() : base(48) { }
        protected override byte[] GetContent()
        {
            List<byte[]> parts = new List<byte[]>();
            foreach (object o in _tKj) parts.Add(((CertificateStructure)o).Encode());
            return Asn1Der.Concat(parts);
        }
        protected override void SetContent(byte[] value)
        {
            _tKj.Clear();
            foreach (KeyValuePair<int, byte[][]> child in Asn1Der.Children(value))
            {
                CertificateStructure c = new CertificateStructure();
                c.Decode(child.Value[1]);
                _tKj.Add(c);
            }
        }
        public void _ysi(byte[] data) { Decode(data); }
        public byte[] _Jkd() { return Encode(); }
    }

    /// <summary>Extension: extnID, critical (absent = FALSE), extnValue.</summary>
    internal partial class ExtensionEntry : Asn1Record
    {
        public EcAlgorithmId ExtensionId = new EcAlgorithmId();
        public Asn1Boolean Critical = new Asn1Boolean() { IsPresent = false };
        public Asn1StringElement ExtensionValue = new Asn1StringElement(4);
        protected override Asn1StringElement[] Members() { return new Asn1StringElement[] { ExtensionId, Critical, ExtensionValue }; }
        protected override bool IsOptional(Asn1StringElement member) { return member == Critical; }
    }

    /// <summary>Extensions: SEQUENCE OF Extension.</summary>
    internal partial class ExtensionBuilder : Asn1ElementList
    {
        public ExtensionBuilder() : base(48, () => new ExtensionEntry()) { }
    }

    /// <summary>Attribute: type and SET OF values (AttributeType/AttrType/Type, AttributeValues/Values).</summary>
    internal partial class AttributeEntry : Asn1Record
    {
        public EcAlgorithmId AttributeType = new EcAlgorithmId();
        public Asn1ElementList AttributeValues = new Asn1ElementList(49, () => new Asn1StringElement());
        public EcAlgorithmId AttrType { get { return AttributeType; } }
        public EcAlgorithmId Type { get { return AttributeType; } }
        public Asn1ElementList Values { get { return AttributeValues; } }
        protected override Asn1StringElement[] Members() { return new Asn1StringElement[] { AttributeType, AttributeValues }; }
    }

    /// <summary>The [0] IMPLICIT SET OF Attribute of a certification request.</summary>
    internal partial class ExtensionSet : Asn1ElementList
    {
        public ExtensionSet() : base(160, () => new AttributeEntry()) { }
    }

    /// <summary>CertificationRequestInfo: version, subject, subjectPKInfo, attributes [0].</summary>
    internal partial class CertificationRequestInfo : Asn1Record
    {
        public Asn1Integer Version = new Asn1Integer();
        public DistinguishedNameElement Subject = new DistinguishedNameElement();
        public SubjectPublicKey SubjectPublicKeyInfo = new SubjectPublicKey();
        public ExtensionSet Attributes = new ExtensionSet();
        public SubjectPublicKey SubjectPublicKey { get { return SubjectPublicKeyInfo; } set { SubjectPublicKeyInfo = value; } }
        protected override Asn1StringElement[] Members() { return new Asn1StringElement[] { Version, Subject, SubjectPublicKeyInfo, Attributes }; }
        protected override bool IsOptional(Asn1StringElement member) { return member == Attributes; }
    }

    /// <summary>PKCS#10 CertificationRequest (RequestInfo/Info, SignatureAlgorithm, Signature as raw BIT STRING content).</summary>
    internal partial class CertificateRequest2 : Asn1Record
    {
        public CertificationRequestInfo RequestInfo = new CertificationRequestInfo();
        public AlgorithmIdentifier SignatureAlgorithm = new AlgorithmIdentifier();
        public Asn1StringElement Signature = new Asn1StringElement(3);
        public CertificationRequestInfo Info { get { return RequestInfo; } }
        protected override Asn1StringElement[] Members() { return new Asn1StringElement[] { RequestInfo, SignatureAlgorithm, Signature }; }
    }

    /// <summary>ExtendedKeyUsage-style SEQUENCE OF OBJECT IDENTIFIER.</summary>
    internal partial class OidCollection : Asn1ElementList
    {
        public OidCollection() : base(48, () => new EcAlgorithmId()) { }
    }

    /// <summary>
    /// GeneralName: [tag] value. Value/NameValue as text (rfc822/dns/uri as IA5, ip as address, rid as OID,
    /// directoryName as a DN string, other choices as hex); NameType is the choice number.
    /// </summary>
    internal partial class GeneralName : Asn1StringElement
    {
        public GeneralName() : base(130) { }
        public int NameType { get { return Tag & 0x1F; } }
        internal override bool Accepts(int t) { return (t & 0x80) != 0; }
        public string NameValue { get { return Value; } }
        public string Value
        {
            get
            {
                byte[] d = Data;
                if (d == null) return null;
                switch (NameType)
                {
                    case 1: case 2: case 6: return Encoding.ASCII.GetString(d);
                    case 7: return new IPAddress(d).ToString();
                    case 8: return Asn1Der.OidString(d);
                    case 4: return Org.BouncyCastle.Asn1.X509.X509Name.GetInstance(Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(d)).ToString();
                    default: return StringUtil.ToHex(d);
                }
            }
            set { text = value; }
        }
        private string text;
        protected override byte[] GetContent()
        {
            if (text == null) return base.GetContent();
            switch (NameType)
            {
                case 7: return IPAddress.Parse(text).GetAddressBytes();
                case 8: return Asn1Der.OidBytes(text);
                default: return Encoding.ASCII.GetBytes(text);
            }
        }
        protected override void SetContent(byte[] value) { text = null; base.SetContent(value); }
    }

    /// <summary>GeneralNames: SEQUENCE OF GeneralName.</summary>
    internal partial class GeneralNames : Asn1ElementList
    {
        public GeneralNames() : base(48, () => new GeneralName()) { }
    }

    /// <summary>AccessDescription: accessMethod, accessLocation (the location's text).</summary>
    internal partial class AccessDescription : Asn1Record
    {
        public EcAlgorithmId AccessMethod = new EcAlgorithmId();
        private GeneralName location = new GeneralName();
        public string Location { get { return location.Value; } }
        public string AccessLocation { get { return location.Value; } }
        protected override Asn1StringElement[] Members() { return new Asn1StringElement[] { AccessMethod, location }; }
    }
}

namespace CertificateTools
{
    /// <summary>The version INTEGER of a certificate being issued (Value).</summary>
    internal partial class RequestAttributes : Asn1Integer { }

    /// <summary>The Edwards/Montgomery curve of an EdDSA/XDH key (CurveParameters ids 3–6).</summary>
    internal partial class EdAlgorithmInfo
    {
        private readonly int curveId;
        public EdAlgorithmInfo(int curveId) { this.curveId = curveId; }
        public int GetId() { return curveId; }
    }

    /// <summary>An Ed25519/Ed448 (or X25519/X448) public key: the raw key bytes and its curve.</summary>
    internal partial class EdPublicKey : AsymmetricKey
    {
        private readonly byte[] key;
        private readonly EdAlgorithmInfo curve;
        public EdPublicKey(byte[] key, EdAlgorithmInfo curve) { this.key = key; this.curve = curve; }
        public EdAlgorithmInfo GetCurve() { return curve; }
        public byte[] GetKeyBytes() { return key; }
    }
}

namespace CertificateTools
{
    /// <summary>BasicConstraints: cA (DEFAULT FALSE; _1Ag), pathLenConstraint.</summary>
    internal partial class BasicConstraints : Asn1Record
    {
        public Asn1Boolean CA = new Asn1Boolean() { IsPresent = false };
        public Asn1Integer PathLength = new Asn1Integer() { IsPresent = false };
        public bool _1Ag { get { return CA.IsPresent && CA.Value; } }
        protected override Asn1StringElement[] Members() { return new Asn1StringElement[] { CA, PathLength }; }
        protected override bool IsOptional(Asn1StringElement member) { return true; }
    }
}
