using System;
using System.Collections.Generic;
using Asn1Support;

namespace CertificateTools
{
    /// <summary>RSAPrivateKey (PKCS#1): version and the eight integers.</summary>
    internal partial class Pkcs8Builder : Asn1Record
    {
        public Asn1Integer Version = new Asn1Integer();
        public Asn1StringElement Modulus = new Asn1StringElement(2);
        public Asn1StringElement PublicExponent = new Asn1StringElement(2);
        public Asn1StringElement PrivateExponent = new Asn1StringElement(2);
        public Asn1StringElement Prime1 = new Asn1StringElement(2);
        public Asn1StringElement Prime2 = new Asn1StringElement(2);
        public Asn1StringElement Exponent1 = new Asn1StringElement(2);
        public Asn1StringElement Exponent2 = new Asn1StringElement(2);
        public Asn1StringElement Coefficient = new Asn1StringElement(2);
        protected override Asn1StringElement[] Members()
        {
            return new Asn1StringElement[] { Version, Modulus, PublicExponent, PrivateExponent, Prime1, Prime2, Exponent1, Exponent2, Coefficient };
        }
    }

    /// <summary>The DSA private value x (INTEGER).</summary>
    internal partial class DsaPrivateInteger : Asn1StringElement
    {
        public DsaPrivateInteger() : base(2) { }
    }

    /// <summary>
    /// PrivateKeyInfo / OneAsymmetricKey: version, algorithm, privateKey, [0] attributes, [1] publicKey.
    /// PublicKey is the whole encoded [1] element (null when absent).
    /// </summary>
    internal partial class PrivateKeyInfoAsn : Asn1Record
    {
        public Asn1Integer Version = new Asn1Integer();
        public AlgorithmIdentifier PrivateKeyAlgorithm = new AlgorithmIdentifier();
        public Asn1StringElement PrivateKey = new Asn1StringElement(4);
        private readonly Asn1StringElement attributes = new Asn1StringElement(160) { IsPresent = false };
        private readonly Asn1StringElement publicKey = new Asn1StringElement(129) { IsPresent = false };
        public byte[] PublicKey
        {
            get { return publicKey.IsPresent ? publicKey.Encode() : null; }
            set
            {
                if (value == null || value.Length == 0) publicKey.IsPresent = false;
                else publicKey.Decode(value);
            }
        }
        protected override Asn1StringElement[] Members() { return new Asn1StringElement[] { Version, PrivateKeyAlgorithm, PrivateKey, attributes, publicKey }; }
        protected override bool IsOptional(Asn1StringElement member) { return member == attributes || member == publicKey; }
    }

    /// <summary>A plain PKCS#12 keyBag (a PrivateKeyInfo).</summary>
    internal partial class PrivateKeyBagInfo : PrivateKeyInfoAsn { }

    /// <summary>pkcs-12PbeParams: salt, iterations (element form).</summary>
    internal partial class Pkcs12PbeParameters : Asn1Record
    {
        public Asn1StringElement Salt = new Asn1StringElement(4);
        public Asn1Integer IterationCount = new Asn1Integer();
        protected override Asn1StringElement[] Members() { return new Asn1StringElement[] { Salt, IterationCount }; }
    }

    /// <summary>EncryptedPrivateKeyInfo: encryptionAlgorithm, encryptedData.</summary>
    internal partial class EncryptedPrivateKeyInfo : Asn1Record
    {
        public AlgorithmIdentifier EncryptionAlgorithm = new AlgorithmIdentifier();
        public Asn1StringElement EncryptedKey = new Asn1StringElement(4);
        protected override Asn1StringElement[] Members() { return new Asn1StringElement[] { EncryptionAlgorithm, EncryptedKey }; }
    }

    /// <summary>
    /// AlgorithmIdentifier in the builder/parser form: AlgorithmId (also AlgorithmOid/Oid) and the encoded
    /// parameters (ParameterBytes; empty = none). Parameters gives them typed by the OID: PBES2, PKCS#12 PBE
    /// or RSASSA-PSS; setting it takes a record encoded when this identifier is.
    /// </summary>
    internal partial class AlgorithmIdentifier2 : Asn1StringElement
    {
        private object parameters;
        private byte[] parameterBytes = new byte[0];
        public AlgorithmIdentifier2() : base(48) { }
        public string AlgorithmId { get; set; }
        public string AlgorithmOid { get { return AlgorithmId; } set { AlgorithmId = value; } }
        public string Oid { get { return AlgorithmId; } set { AlgorithmId = value; } }
        public byte[] ParameterBytes
        {
            get { return parameters is Asn1StringElement ? ((Asn1StringElement)parameters).Encode() : parameterBytes; }
            set { parameterBytes = value ?? new byte[0]; parameters = null; }
        }
        public object Parameters
        {
            get
            {
                if (parameters == null && parameterBytes.Length > 0 && AlgorithmId != null)
                {
                    Asn1StringElement typed = null;
                    if (AlgorithmId.Equals("1.2.840.113549.1.5.13")) typed = new Pbes2Parameters();
                    else if (AlgorithmId.StartsWith("1.2.840.113549.1.12.1.", StringComparison.Ordinal)) typed = new Pbes1Parameters();
                    else if (AlgorithmId.Equals("1.2.840.113549.1.1.10")) typed = new RsaPssParameters();
                    if (typed == null) return null;
                    typed.Decode(parameterBytes);
                    parameters = typed;
                }
                return parameters;
            }
            set { parameters = value; }
        }
        public object ParametersObject { get { return Parameters; } }
        protected override byte[] GetContent()
        {
            return Asn1Der.Concat(new byte[][] { Asn1Der.Tlv(6, Asn1Der.OidBytes(AlgorithmId)), ParameterBytes });
        }
        protected override void SetContent(byte[] value)
        {
            List<KeyValuePair<int, byte[][]>> children = Asn1Der.Children(value);
            if (children.Count == 0 || children[0].Key != 6) throw new NativeException(271, "Invalid ASN.1 data: algorithm identifier without OID.");
            AlgorithmId = Asn1Der.OidString(children[0].Value[0]);
            parameters = null;
            parameterBytes = children.Count > 1 ? children[1].Value[1] : new byte[0];
        }
    }

    /// <summary>PBKDF2-params: salt, iterationCount, [keyLength], prf (HMAC-SHA1 when absent).</summary>
    internal partial class Pbkdf2Parameters : Asn1StringElement
    {
        public Pbkdf2Parameters() : base(48) { }
        public byte[] Salt;
        public int IterationCount;
        public AlgorithmIdentifier2 Prf = new AlgorithmIdentifier2 { AlgorithmId = "1.2.840.113549.2.7" };
        protected override byte[] GetContent()
        {
            return Asn1Der.Concat(new byte[][] { Asn1Der.Tlv(4, Salt), Asn1Der.Tlv(2, Asn1Der.IntegerBytes(IterationCount)), Prf.Encode() });
        }
        protected override void SetContent(byte[] value)
        {
            List<KeyValuePair<int, byte[][]>> children = Asn1Der.Children(value);
            if (children.Count < 2 || children[0].Key != 4 || children[1].Key != 2) throw new NativeException(271, "Invalid ASN.1 data: PBKDF2 parameters.");
            Salt = children[0].Value[0];
            IterationCount = (int)Asn1Der.IntegerValue(children[1].Value[0]);
            Prf = new AlgorithmIdentifier2 { AlgorithmId = "1.2.840.113549.2.7" };
            for (int i = 2; i < children.Count; i++)
                if (children[i].Key == 48) Prf.Decode(children[i].Value[1]);
        }
    }

    /// <summary>PBES2-params: keyDerivationFunc (PBKDF2 with KdfParameters), encryptionScheme.</summary>
    internal partial class Pbes2Parameters : Asn1StringElement
    {
        public Pbes2Parameters() : base(48) { }
        public AlgorithmIdentifier2 KeyDerivationFunc = new AlgorithmIdentifier2();
        public Pbkdf2Parameters KdfParameters = new Pbkdf2Parameters();
        public AlgorithmIdentifier2 EncryptionScheme = new AlgorithmIdentifier2();
        public Pbkdf2Parameters KeyDerivation { get { return KdfParameters; } }
        protected override byte[] GetContent()
        {
            KeyDerivationFunc.Parameters = KdfParameters;
            return Asn1Der.Concat(new byte[][] { KeyDerivationFunc.Encode(), EncryptionScheme.Encode() });
        }
        protected override void SetContent(byte[] value)
        {
            List<KeyValuePair<int, byte[][]>> children = Asn1Der.Children(value);
            if (children.Count != 2) throw new NativeException(271, "Invalid ASN.1 data: PBES2 parameters.");
            KeyDerivationFunc = new AlgorithmIdentifier2();
            KeyDerivationFunc.Decode(children[0].Value[1]);
            if (!"1.2.840.113549.1.5.12".Equals(KeyDerivationFunc.AlgorithmId))
                throw new NativeException(271, "Cannot open certificate store: The key derivation function " + KeyDerivationFunc.AlgorithmId + " is not supported.");
            KdfParameters = new Pbkdf2Parameters();
            KdfParameters.Decode(KeyDerivationFunc.ParameterBytes);
            EncryptionScheme = new AlgorithmIdentifier2();
            EncryptionScheme.Decode(children[1].Value[1]);
        }
    }

    /// <summary>pkcs-12PbeParams in value form: Salt, IterationCount.</summary>
    internal partial class Pbes1Parameters : Asn1StringElement
    {
        public Pbes1Parameters() : base(48) { }
        public byte[] Salt;
        public int IterationCount;
        protected override byte[] GetContent()
        {
            return Asn1Der.Concat(new byte[][] { Asn1Der.Tlv(4, Salt), Asn1Der.Tlv(2, Asn1Der.IntegerBytes(IterationCount)) });
        }
        protected override void SetContent(byte[] value)
        {
            List<KeyValuePair<int, byte[][]>> children = Asn1Der.Children(value);
            if (children.Count < 2 || children[0].Key != 4 || children[1].Key != 2) throw new NativeException(271, "Invalid ASN.1 data: PBE parameters.");
            Salt = children[0].Value[0];
            IterationCount = (int)Asn1Der.IntegerValue(children[1].Value[0]);
        }
    }

    /// <summary>RSASSA-PSS-params: [0] hashAlgorithm (SHA-1 default), [1] maskGen, [2] saltLength (20), [3] trailer.</summary>
    internal partial class RsaPssParameters : Asn1StringElement
    {
        public RsaPssParameters() : base(48) { }
        public AlgorithmIdentifier2 HashAlgorithm = new AlgorithmIdentifier2 { AlgorithmId = "1.3.14.3.2.26" };
        public int SaltLength = 20;
        protected override void SetContent(byte[] value)
        {
            base.SetContent(value);
            foreach (KeyValuePair<int, byte[][]> child in Asn1Der.Children(value))
            {
                if (child.Key == 160) HashAlgorithm.Decode(child.Value[0]);
                else if (child.Key == 162)
                {
                    int t, start, length;
                    Asn1Der.ReadHeader(child.Value[0], 0, out t, out start, out length);
                    SaltLength = (int)Asn1Der.IntegerValue(Asn1Der.Slice(child.Value[0], start, length));
                }
            }
        }
    }

    /// <summary>EncryptedPrivateKeyInfo in the builder/parser form: Algorithm, EncryptedData.</summary>
    internal partial class EncryptedContentInfo : Asn1StringElement
    {
        public EncryptedContentInfo() : base(48) { }
        public AlgorithmIdentifier2 Algorithm = new AlgorithmIdentifier2();
        public byte[] EncryptedData;
        protected override byte[] GetContent() { return Asn1Der.Concat(new byte[][] { Algorithm.Encode(), Asn1Der.Tlv(4, EncryptedData) }); }
        protected override void SetContent(byte[] value)
        {
            List<KeyValuePair<int, byte[][]>> children = Asn1Der.Children(value);
            if (children.Count != 2 || children[1].Key != 4) throw new NativeException(271, "Invalid ASN.1 data: encrypted key.");
            Algorithm = new AlgorithmIdentifier2();
            Algorithm.Decode(children[0].Value[1]);
            EncryptedData = children[1].Value[0];
        }
    }

    /// <summary>[0] IMPLICIT encrypted content octets.</summary>
    internal class EncryptedContentElement : Asn1StringElement
    {
        public EncryptedContentElement() : base(128) { }
        public byte[] GetBytes() { return Data; }
        internal override bool Accepts(int t) { return t == 128 || t == 160; }
        internal override void Load(int t, byte[] value)
        {
            // A constructed [0] holds the octets in OCTET STRING pieces.
            if (t == 160)
            {
                List<byte[]> parts = new List<byte[]>();
                foreach (KeyValuePair<int, byte[][]> child in Asn1Der.Children(value)) parts.Add(child.Value[0]);
                value = Asn1Der.Concat(parts);
            }
            base.Load(128, value);
        }
    }

    /// <summary>PKCS#7 EncryptedContentInfo: contentType, contentEncryptionAlgorithm, [0] encryptedContent.</summary>
    internal class Pkcs7EncryptedContent : Asn1Record
    {
        public EcAlgorithmId ContentType = new EcAlgorithmId();
        public AlgorithmIdentifier ContentEncryptionAlgorithm = new AlgorithmIdentifier();
        public EncryptedContentElement EncryptedContent = new EncryptedContentElement();
        /// <summary>The encryption algorithm in the builder/parser form.</summary>
        public AlgorithmIdentifier2 Algorithm
        {
            get { AlgorithmIdentifier2 a = new AlgorithmIdentifier2(); a.Decode(ContentEncryptionAlgorithm.Encode()); return a; }
        }
        protected override Asn1StringElement[] Members() { return new Asn1StringElement[] { ContentType, ContentEncryptionAlgorithm, EncryptedContent }; }
        protected override bool IsOptional(Asn1StringElement member) { return member == EncryptedContent; }
    }

    /// <summary>PKCS#7 EncryptedData: version, encryptedContentInfo.</summary>
    internal partial class EncryptedDataInfo : Asn1Record
    {
        public Asn1Integer Version = new Asn1Integer();
        public Pkcs7EncryptedContent EncryptedContentInfo = new Pkcs7EncryptedContent();
        public Pkcs7EncryptedContent ContentInfo { get { return EncryptedContentInfo; } }
        protected override Asn1StringElement[] Members() { return new Asn1StringElement[] { Version, EncryptedContentInfo }; }
    }

    /// <summary>An encryptedData safe as read (ContentInfo is its encrypted content info).</summary>
    internal partial class EncryptedDataBag : EncryptedDataInfo { }

    /// <summary>
    /// PKCS#7 ContentInfo: contentType, [0] EXPLICIT content (Contents/Content). Read back, data content is an
    /// OctetStringContent and encryptedData an EncryptedDataInfo.
    /// </summary>
    internal partial class DerWriter2 : Asn1Record
    {
        public EcAlgorithmId ContentType = new EcAlgorithmId();
        public Asn1Wrapper Contents = new Asn1Wrapper(160);
        public Asn1Wrapper Content { get { return Contents; } }
        protected override Asn1StringElement[] Members() { return new Asn1StringElement[] { ContentType, Contents }; }
        protected override bool IsOptional(Asn1StringElement member) { return member == Contents; }
        protected override void OnDecoded()
        {
            if ("1.2.840.113549.1.7.1".Equals(ContentType.Oid)) Contents.Retype(new OctetStringContent());
            else if ("1.2.840.113549.1.7.6".Equals(ContentType.Oid)) Contents.Retype(new EncryptedDataBag());
        }
        public byte[] _Jkd() { return Encode(); }
    }

    /// <summary>AuthenticatedSafe: SEQUENCE OF ContentInfo.</summary>
    internal partial class AuthenticatedSafe : Asn1ElementList
    {
        public AuthenticatedSafe() : base(48, () => new DerWriter2()) { }
    }

    /// <summary>One ContentInfo of an authenticated safe: PlainData (the SafeContents octets) or EncryptedData.</summary>
    internal partial class SafeBagEntry
    {
        public byte[] PlainData;
        public EncryptedDataBag EncryptedData;
    }

    /// <summary>The authenticated safe as read: Items, one SafeBagEntry per ContentInfo (other content types are skipped).</summary>
    internal partial class SafeBagCollection
    {
        public List<SafeBagEntry> Items = new List<SafeBagEntry>();
        internal void Read(byte[] der)
        {
            AuthenticatedSafe safe = new AuthenticatedSafe();
            safe.Decode(der);
            Items.Clear();
            for (int i = 0; i < safe.GetCount(); i++)
            {
                DerWriter2 info = (DerWriter2)safe.GetItem(i);
                SafeBagEntry entry = new SafeBagEntry();
                if (info.Contents.Value is OctetStringContent) entry.PlainData = ((OctetStringContent)info.Contents.Value).Data;
                else if (info.Contents.Value is EncryptedDataBag) entry.EncryptedData = (EncryptedDataBag)info.Contents.Value;
                else continue;
                Items.Add(entry);
            }
        }
    }

    /// <summary>CertBag: certId (CertId/CertType), [0] certValue (an OctetStringHolder once read).</summary>
    internal partial class CertBagSpec : Asn1Record
    {
        public EcAlgorithmId CertId = new EcAlgorithmId();
        public Asn1Wrapper CertValue = new Asn1Wrapper(160);
        public EcAlgorithmId CertType { get { return CertId; } }
        protected override Asn1StringElement[] Members() { return new Asn1StringElement[] { CertId, CertValue }; }
        protected override void OnDecoded() { CertValue.Retype(new OctetStringHolder()); }
    }

    /// <summary>SafeBag: bagId, [0] bagValue (Bag/BagValue, typed by bagId once read), bagAttributes (Attributes).</summary>
    internal partial class SafeBagInfo : Asn1Record
    {
        public EcAlgorithmId BagId = new EcAlgorithmId();
        public Asn1Wrapper BagValue = new Asn1Wrapper(160);
        public Asn1ElementList BagAttributes = new Asn1ElementList(49, () => new AttributeEntry()) { IsPresent = false };
        public Asn1Wrapper Bag { get { return BagValue; } }
        public Asn1ElementList Attributes { get { return BagAttributes; } }
        protected override Asn1StringElement[] Members() { return new Asn1StringElement[] { BagId, BagValue, BagAttributes }; }
        protected override bool IsOptional(Asn1StringElement member) { return member == BagAttributes; }
        protected override void OnDecoded()
        {
            switch (BagId.Oid)
            {
                case "1.2.840.113549.1.12.10.1.1": BagValue.Retype(new PrivateKeyBagInfo()); break;
                case "1.2.840.113549.1.12.10.1.2": BagValue.Retype(new EncryptedPrivateKeyInfo()); break;
                case "1.2.840.113549.1.12.10.1.3": BagValue.Retype(new CertBagSpec()); break;
            }
        }
    }

    /// <summary>SafeContents: SEQUENCE OF SafeBag.</summary>
    internal partial class SafeContentsDecoder : Asn1ElementList
    {
        public SafeContentsDecoder() : base(48, () => new SafeBagInfo()) { }
    }

    /// <summary>DigestInfo: digestAlgorithm, digest.</summary>
    internal class DigestInfoRecord : Asn1Record
    {
        public AlgorithmIdentifier DigestAlgorithm = new AlgorithmIdentifier();
        public Asn1StringElement Digest = new Asn1StringElement(4);
        protected override Asn1StringElement[] Members() { return new Asn1StringElement[] { DigestAlgorithm, Digest }; }
    }

    /// <summary>MacData: mac (DigestInfo), macSalt, iterations (default 1).</summary>
    internal partial class MacDataInfo : Asn1Record
    {
        public DigestInfoRecord DigestInfo = new DigestInfoRecord();
        public Asn1StringElement MacSalt = new Asn1StringElement(4);
        public Asn1Integer Iterations = new Asn1Integer() { IntValue = 1 };
        protected override Asn1StringElement[] Members() { return new Asn1StringElement[] { DigestInfo, MacSalt, Iterations }; }
        protected override bool IsOptional(Asn1StringElement member) { return member == Iterations; }
    }

    /// <summary>PFX: version, authSafe (ContentInfo), macData.</summary>
    internal partial class PfxDecoder : Asn1Record
    {
        public Asn1Integer Version = new Asn1Integer();
        public DerWriter2 AuthSafe = new DerWriter2();
        public MacDataInfo MacData = new MacDataInfo();
        protected override Asn1StringElement[] Members() { return new Asn1StringElement[] { Version, AuthSafe, MacData }; }
        protected override bool IsOptional(Asn1StringElement member) { return member == MacData; }
    }

    /// <summary>A certificate bag read from a PKCS#12 file with its pairing attributes.</summary>
    internal partial class CertificateRecord
    {
        public RawCertificate Certificate;
        public string LocalKeyId = "";
        public string FriendlyName = "";
    }
}
