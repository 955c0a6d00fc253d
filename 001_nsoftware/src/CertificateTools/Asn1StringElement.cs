using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CertificateTools
{
    /// <summary>
    /// A DER element the key and certificate records are built of (written from its callers). Tag is the
    /// identifier octet (48 = SEQUENCE, 4 = OCTET STRING, 160 = [0] constructed…), -1 takes any tag. Data is
    /// the content octets; records override them with their members. An absent element encodes to nothing.
    /// </summary>
    internal partial class Asn1StringElement
    {
        private int tag;
        private bool present = true;
        private byte[] content;

        public Asn1StringElement() : this(-1) { }
        public Asn1StringElement(int tag) { this.tag = tag; }

        public int Tag { get { return tag; } set { tag = value; } }
        public bool IsPresent { get { return present; } set { present = value; } }
        public void SetPresent(bool value) { present = value; }
        public void SetTag(int value) { tag = value; }
        /// <summary>Explicit wrapping is what the wrapper elements do; a plain element is always implicit.</summary>
        public void SetExplicit(bool value) { }

        public byte[] Data { get { return GetContent(); } set { SetContent(value); present = true; } }
        public byte[] Bytes { get { return Data; } set { Data = value; } }
        public bool HasData() { byte[] d = GetContent(); return d != null && d.Length > 0; }

        protected virtual byte[] GetContent() { return content; }
        protected virtual void SetContent(byte[] value) { content = value; }
        /// <summary>Tag written when none is set: NULL.</summary>
        protected virtual int DefaultTag { get { return 5; } }

        public virtual byte[] Encode()
        {
            if (!present) return new byte[0];
            return Asn1Der.Tlv(tag < 0 ? DefaultTag : tag, GetContent() ?? new byte[0]);
        }
        public byte[] GetEncoded() { return Encode(); }
        public byte[] ToDer() { return Encode(); }
        public void EncodeTo(AsnBuilder builder) { builder.WriteRaw(Encode()); }
        public void Encode(AsnBuilder builder) { builder.WriteRaw(Encode()); }
        public void WriteTo(AsnBuilder builder) { builder.WriteRaw(Encode()); }

        public virtual void Decode(byte[] der)
        {
            if (der == null || der.Length == 0) throw new NativeException(271, "Invalid ASN.1 data.");
            int t, start, length;
            Asn1Der.ReadHeader(der, 0, out t, out start, out length);
            Load(t, Asn1Der.Slice(der, start, length));
        }
        public void LoadEncoded(byte[] der) { Decode(der); }
        public void SetEncoded(byte[] der) { Decode(der); }
        public void Parse(byte[] der) { Decode(der); }

        /// <summary>Takes one element read from its parent (tag and content octets).</summary>
        internal virtual void Load(int t, byte[] value)
        {
            // BER constructed form of a string type: the content is the concatenation of its pieces.
            if (tag >= 0 && (tag & 0x20) == 0 && t == (tag | 0x20))
            {
                List<byte[]> pieces = new List<byte[]>();
                foreach (KeyValuePair<int, byte[][]> piece in Asn1Der.Children(value)) pieces.Add(piece.Value[0]);
                value = Asn1Der.Concat(pieces);
                t = tag;
            }
            if (tag < 0 || (tag & 0xC0) == (t & 0xC0)) tag = t;
            SetContent(value);
            present = true;
        }
        internal virtual bool Accepts(int t) { return tag < 0 || tag == t || ((tag & 0x20) == 0 && t == (tag | 0x20)); }

        /// <summary>Short names of the X.500 attribute types a distinguished name is written with.</summary>
        public static readonly Dictionary<string, string> OidNames = new Dictionary<string, string> {
            { "2.5.4.3", "CN" }, { "2.5.4.4", "SN" }, { "2.5.4.5", "SERIALNUMBER" }, { "2.5.4.6", "C" },
            { "2.5.4.7", "L" }, { "2.5.4.8", "S" }, { "2.5.4.9", "STREET" }, { "2.5.4.10", "O" },
            { "2.5.4.11", "OU" }, { "2.5.4.12", "T" }, { "2.5.4.42", "G" }, { "2.5.4.43", "I" },
            { "2.5.4.46", "DNQ" }, { "1.2.840.113549.1.9.1", "E" }, { "0.9.2342.19200300.100.1.25", "DC" },
            { "0.9.2342.19200300.100.1.1", "UID" }
        };
        public static string GetOidName(string oid)
        {
            string name;
            return OidNames.TryGetValue(oid, out name) ? name : oid;
        }
    }

    /// <summary>DER length/tag reading and writing, OID and INTEGER content codecs.</summary>
    internal static class Asn1Der
    {
        public static byte[] Tlv(int tag, byte[] value)
        {
            MemoryStream ms = new MemoryStream();
            ms.WriteByte((byte)tag);
            int len = value.Length;
            if (len < 128) ms.WriteByte((byte)len);
            else
            {
                int n = 0;
                for (int l = len; l > 0; l >>= 8) n++;
                ms.WriteByte((byte)(0x80 | n));
                for (int i = n - 1; i >= 0; i--) ms.WriteByte((byte)(len >> (8 * i)));
            }
            ms.Write(value, 0, len);
            return ms.ToArray();
        }

        public static void ReadHeader(byte[] data, int offset, out int tag, out int start, out int length)
        {
            int end;
            ReadHeader(data, offset, out tag, out start, out length, out end);
        }

        /// <summary>
        /// Reads the identifier and length at offset. A BER indefinite length (0x80) is resolved to the content up
        /// to its end-of-contents octets; end is the offset after the whole element.
        /// </summary>
        public static void ReadHeader(byte[] data, int offset, out int tag, out int start, out int length, out int end)
        {
            if (offset + 2 > data.Length) throw new NativeException(271, "Invalid ASN.1 data: truncated element.");
            tag = data[offset];
            int pos = offset + 1;
            if ((tag & 0x1F) == 0x1F) throw new NativeException(271, "Invalid ASN.1 data: long tags are not supported.");
            int b = data[pos++];
            if (b == 0x80)
            {
                if ((tag & 0x20) == 0) throw new NativeException(271, "Invalid ASN.1 data: indefinite length on a primitive element.");
                int p = pos;
                while (true)
                {
                    if (p + 2 > data.Length) throw new NativeException(271, "Invalid ASN.1 data: missing end-of-contents.");
                    if (data[p] == 0 && data[p + 1] == 0) break;
                    int t2, s2, l2, e2;
                    ReadHeader(data, p, out t2, out s2, out l2, out e2);
                    p = e2;
                }
                start = pos;
                length = p - pos;
                end = p + 2;
                return;
            }
            if (b < 128) length = b;
            else
            {
                int n = b & 0x7F;
                if (n > 4) throw new NativeException(271, "Invalid ASN.1 data: bad length.");
                length = 0;
                for (int i = 0; i < n; i++)
                {
                    if (pos >= data.Length) throw new NativeException(271, "Invalid ASN.1 data: truncated length.");
                    length = (length << 8) | data[pos++];
                }
            }
            if (length < 0 || pos + length > data.Length) throw new NativeException(271, "Invalid ASN.1 data: length exceeds the data.");
            start = pos;
            end = pos + length;
        }

        /// <summary>Content octets of the element at the start of der.</summary>
        public static byte[] Content(byte[] der)
        {
            int t, start, length;
            ReadHeader(der, 0, out t, out start, out length);
            return Slice(der, start, length);
        }

        public static byte[] Slice(byte[] data, int start, int length)
        {
            byte[] r = new byte[length];
            Buffer.BlockCopy(data, start, r, 0, length);
            return r;
        }

        /// <summary>Splits content octets into (tag, content, full encoding) triples.</summary>
        public static List<KeyValuePair<int, byte[][]>> Children(byte[] content)
        {
            List<KeyValuePair<int, byte[][]>> list = new List<KeyValuePair<int, byte[][]>>();
            int pos = 0;
            while (content != null && pos < content.Length)
            {
                int t, start, length, end;
                ReadHeader(content, pos, out t, out start, out length, out end);
                list.Add(new KeyValuePair<int, byte[][]>(t, new byte[][] { Slice(content, start, length), Slice(content, pos, end - pos) }));
                pos = end;
            }
            return list;
        }

        public static byte[] Concat(IEnumerable<byte[]> parts)
        {
            MemoryStream ms = new MemoryStream();
            foreach (byte[] p in parts) if (p != null) ms.Write(p, 0, p.Length);
            return ms.ToArray();
        }

        public static byte[] OidBytes(string oid)
        {
            string[] parts = oid.Trim().Split('.');
            if (parts.Length < 2) throw new NativeException(271, "Invalid OID: " + oid);
            MemoryStream ms = new MemoryStream();
            WriteArc(ms, ulong.Parse(parts[0]) * 40 + ulong.Parse(parts[1]));
            for (int i = 2; i < parts.Length; i++) WriteArc(ms, ulong.Parse(parts[i]));
            return ms.ToArray();
        }
        private static void WriteArc(MemoryStream ms, ulong v)
        {
            byte[] tmp = new byte[10];
            int n = 0;
            do { tmp[n++] = (byte)(v & 0x7F); v >>= 7; } while (v != 0);
            for (int i = n - 1; i >= 0; i--) ms.WriteByte((byte)(tmp[i] | (i > 0 ? 0x80 : 0)));
        }
        public static string OidString(byte[] b)
        {
            if (b == null || b.Length == 0) return "";
            StringBuilder sb = new StringBuilder();
            ulong v = 0;
            bool first = true;
            foreach (byte x in b)
            {
                v = (v << 7) | (ulong)(x & 0x7F);
                if ((x & 0x80) != 0) continue;
                if (first)
                {
                    ulong a = v < 80 ? v / 40 : 2;
                    sb.Append(a).Append('.').Append(v - a * 40);
                    first = false;
                }
                else sb.Append('.').Append(v);
                v = 0;
            }
            return sb.ToString();
        }

        public static byte[] IntegerBytes(long value)
        {
            List<byte> bytes = new List<byte>();
            do { bytes.Insert(0, (byte)value); value >>= 8; }
            while (!((value == 0 && (bytes[0] & 0x80) == 0) || (value == -1 && (bytes[0] & 0x80) != 0)));
            return bytes.ToArray();
        }
        public static long IntegerValue(byte[] content)
        {
            if (content == null || content.Length == 0) return 0;
            long v = (sbyte)content[0];
            for (int i = 1; i < content.Length; i++) v = (v << 8) | content[i];
            return v;
        }
    }

    /// <summary>OBJECT IDENTIFIER. Oid/Value hold the dotted form.</summary>
    internal partial class EcAlgorithmId : Asn1StringElement
    {
        public EcAlgorithmId() : base(6) { }
        public string Oid { get; set; }
        public string Value { get { return Oid; } set { Oid = value; } }
        protected override byte[] GetContent() { return Oid == null ? new byte[0] : Asn1Der.OidBytes(Oid); }
        protected override void SetContent(byte[] value) { Oid = Asn1Der.OidString(value); }
        public override string ToString() { return Oid; }
    }

    /// <summary>INTEGER (two's complement content; IntValue/Value as an int).</summary>
    internal partial class Asn1Integer : Asn1StringElement
    {
        public Asn1Integer() : base(2) { Data = new byte[] { 0 }; }
        public int IntValue { get { return (int)Asn1Der.IntegerValue(Data); } set { Data = Asn1Der.IntegerBytes(value); } }
        public int Value { get { return IntValue; } set { IntValue = value; } }
    }

    /// <summary>OCTET STRING.</summary>
    internal partial class OctetStringHolder : Asn1StringElement
    {
        public OctetStringHolder() : base(4) { }
    }

    /// <summary>OCTET STRING (the data of a PKCS#7 ContentInfo).</summary>
    internal partial class OctetStringContent : Asn1StringElement
    {
        public OctetStringContent() : base(4) { }
    }

    /// <summary>OCTET STRING holding a key identifier (or other opaque value).</summary>
    internal partial class KeyIdentifierExtension : Asn1StringElement
    {
        public KeyIdentifierExtension() : base(4) { }
        public KeyIdentifierExtension(byte[] value) : base(4) { Data = value; }
        public byte[] Value { get { return Data; } set { Data = value; } }
    }

    /// <summary>
    /// BIT STRING. Data is the bit bytes without the unused-bits octet. Bits/Value take a usage mask as an
    /// integer (the key-usage extension): leading zero bytes are dropped and the unused bits counted.
    /// </summary>
    internal partial class KeyUsageExtension : Asn1StringElement
    {
        private byte unused;
        private byte[] bits = new byte[0];
        public KeyUsageExtension() : base(3) { }
        protected override byte[] GetContent() { return bits; }
        protected override void SetContent(byte[] value) { bits = value ?? new byte[0]; unused = 0; }
        public override byte[] Encode()
        {
            if (!IsPresent) return new byte[0];
            byte[] c = new byte[bits.Length + 1];
            c[0] = unused;
            Buffer.BlockCopy(bits, 0, c, 1, bits.Length);
            return Asn1Der.Tlv(Tag, c);
        }
        internal override void Load(int t, byte[] value)
        {
            if (value.Length == 0) throw new NativeException(271, "Invalid ASN.1 data: empty BIT STRING.");
            Tag = t;
            bits = Asn1Der.Slice(value, 1, value.Length - 1);
            unused = value[0];
            IsPresent = true;
        }
        public byte[] Bits
        {
            get { return Value; }
            set
            {
                int i = 0;
                while (i < value.Length - 1 && value[i] == 0) i++;
                bits = Asn1Der.Slice(value, i, value.Length - i);
                unused = 0;
                if (bits.Length == 1 && bits[0] == 0) bits = new byte[0];
                else if (bits.Length > 0)
                {
                    int last = bits[bits.Length - 1];
                    while ((last & 1) == 0) { unused++; last >>= 1; }
                }
                IsPresent = true;
            }
        }
        public byte[] Value { get { return bits; } set { Bits = value; } }
    }

    /// <summary>UTCTime (23) or GeneralizedTime (24). Text/Time hold the string, TimeType the tag.</summary>
    internal partial class HexEncoder : Asn1StringElement
    {
        public HexEncoder() : base(23) { }
        public string Text { get; set; }
        public string Time { get { return Text; } set { Text = value; } }
        public int TimeType { get { return Tag; } set { Tag = value; } }
        protected override byte[] GetContent() { return Encoding.ASCII.GetBytes(Text ?? ""); }
        protected override void SetContent(byte[] value) { Text = Encoding.ASCII.GetString(value); }
        internal override bool Accepts(int t) { return t == 23 || t == 24; }
    }

    /// <summary>
    /// An element whose content is one other element: an explicit tag ([n] wrapper) or an ANY field. Content,
    /// Inner and Value are the held element; a byte array set there is taken as its encoding.
    /// </summary>
    internal class Asn1Wrapper : Asn1StringElement
    {
        private object inner;
        public Asn1Wrapper(int tag) : base(tag) { }
        public object Content { get { return inner; } set { inner = value; IsPresent = true; } }
        public object Inner { get { return Content; } set { Content = value; } }
        public object Value { get { return Content; } set { Content = value; } }
        protected override byte[] GetContent()
        {
            if (inner is Asn1StringElement) return ((Asn1StringElement)inner).Encode();
            return inner as byte[] ?? new byte[0];
        }
        protected override void SetContent(byte[] value)
        {
            if (value == null || value.Length == 0) { inner = null; return; }
            Asn1StringElement e = inner as Asn1StringElement ?? new Asn1StringElement();
            e.Decode(value);
            inner = e;
        }
        /// <summary>Re-reads the held element as the given type (after its kind is known from a sibling OID).</summary>
        internal void Retype(Asn1StringElement typed)
        {
            if (inner is Asn1StringElement && inner.GetType() != typed.GetType())
            {
                typed.Decode(((Asn1StringElement)inner).Encode());
                inner = typed;
            }
        }
    }

    /// <summary>A SEQUENCE (or SET) of named members in order; absent optional members are skipped both ways.</summary>
    internal abstract class Asn1Record : Asn1StringElement
    {
        protected Asn1Record() : base(48) { }
        protected Asn1Record(int tag) : base(tag) { }
        /// <summary>The members in encoding order.</summary>
        protected abstract Asn1StringElement[] Members();
        /// <summary>Members that may be missing on input.</summary>
        protected virtual bool IsOptional(Asn1StringElement member) { return false; }
        /// <summary>Called after decoding, to give ANY members their type.</summary>
        protected virtual void OnDecoded() { }
        protected override byte[] GetContent()
        {
            List<byte[]> parts = new List<byte[]>();
            foreach (Asn1StringElement m in Members()) parts.Add(m.Encode());
            return Asn1Der.Concat(parts);
        }
        protected override void SetContent(byte[] value)
        {
            Asn1StringElement[] members = Members();
            int i = 0;
            foreach (KeyValuePair<int, byte[][]> child in Asn1Der.Children(value))
            {
                while (i < members.Length && !members[i].Accepts(child.Key))
                {
                    if (!IsOptional(members[i])) throw new NativeException(271, "Invalid ASN.1 data: unexpected tag " + child.Key + " in " + GetType().Name + ".");
                    members[i].IsPresent = false;
                    i++;
                }
                if (i == members.Length) throw new NativeException(271, "Invalid ASN.1 data: extra element in " + GetType().Name + ".");
                members[i].Load(child.Key, child.Value[0]);
                i++;
            }
            for (; i < members.Length; i++)
            {
                if (!IsOptional(members[i])) throw new NativeException(271, "Invalid ASN.1 data: " + GetType().Name + " is incomplete.");
                members[i].IsPresent = false;
            }
            OnDecoded();
        }
        internal override void Load(int t, byte[] value)
        {
            Tag = t;
            SetContent(value);
            IsPresent = true;
        }
    }

    /// <summary>SEQUENCE OF / SET OF items of one type (made by the factory on decode).</summary>
    internal class Asn1ElementList : Asn1StringElement
    {
        protected readonly Asn1Support.ObjectList items = new Asn1Support.ObjectList();
        private readonly Func<Asn1StringElement> factory;
        public Asn1ElementList(int tag, Func<Asn1StringElement> factory) : base(tag) { this.factory = factory; }
        public void Append(Asn1StringElement item) { items.Add(item); IsPresent = true; }
        public void Add(Asn1StringElement item) { Append(item); }
        public void AddValue(Asn1StringElement item) { Append(item); }
        public int GetCount() { return items.Count; }
        public int Count() { return items.Count; }
        public Asn1StringElement GetItem(int index) { return (Asn1StringElement)items[index]; }
        public Asn1Support.ObjectList Items { get { return items; } }
        protected override byte[] GetContent()
        {
            List<byte[]> parts = new List<byte[]>();
            foreach (Asn1StringElement m in items) parts.Add(m.Encode());
            if (Tag == 49 || Tag == 160 || Tag == 161)
                parts.Sort((a, b) => { for (int i = 0; i < Math.Min(a.Length, b.Length); i++) if (a[i] != b[i]) return a[i] - b[i]; return a.Length - b.Length; });
            return Asn1Der.Concat(parts);
        }
        protected override void SetContent(byte[] value)
        {
            items.Clear();
            foreach (KeyValuePair<int, byte[][]> child in Asn1Der.Children(value))
            {
                Asn1StringElement e = factory();
                e.Load(child.Key, child.Value[0]);
                items.Add(e);
            }
        }
        internal override void Load(int t, byte[] value) { Tag = t; SetContent(value); IsPresent = true; }
    }
}
