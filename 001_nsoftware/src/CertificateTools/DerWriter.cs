using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CertificateTools {
	// Absent ASN.1 DER/BER codec, written from its callers, which use one class in three ways:
	// - a writer: elements (INTEGER, OID, OCTET/BIT STRING, NULL, BOOLEAN, ENUMERATED, tagged values,
	//   nested sequences) are appended; the result can be wrapped in a SEQUENCE, a SET or a given tag;
	// - a reader over one encoded element (or a run of elements, read as a sequence of them): its tag,
	//   content and children; child views answer for themselves (content, OID, integer), while a reader
	//   built from bytes also reads its children in turn (the key and curve decoders);
	// - a message buffer (LDAP): received bytes are appended and complete elements taken off the front.
	internal class DerWriter {
		// ---- reader state ----
		public int _MIg = 0x30;
		private byte[] content = new byte[0];
		private byte[] encoded;
		private List<DerWriter> children;
		private readonly bool elementView;
		private bool implicitSequence;
		private int cursor;
		private byte[] raw;
		private int rawPos;
		public byte[] _fKd;

		// ---- writer state ----
		private readonly Stack<KeyValuePair<int, MemoryStream>> open = new Stack<KeyValuePair<int, MemoryStream>>();
		private MemoryStream body = new MemoryStream();
		private bool wrapSequence;
		private bool writing = true;

		public DerWriter() { }

		public DerWriter(byte[] data) {
			writing = false;
			raw = data ?? new byte[0];
			int pos = 0, tag, start, len;
			if (raw.Length > 0 && ReadHeader(raw, ref pos, out tag, out start, out len) && start + len == raw.Length) {
				_MIg = tag;
				content = Sub(raw, start, len);
				encoded = raw;
			} else {
				_MIg = 0x30;
				content = raw;
				encoded = Tlv(0x30, raw);
				implicitSequence = true;
			}
		}

		private DerWriter(int tag, byte[] content, byte[] encoded) {
			writing = false;
			elementView = true;
			_MIg = tag;
			this.content = content;
			this.encoded = encoded;
			raw = encoded;
		}

		// ---- TLV helpers ----
		private static byte[] Sub(byte[] b, int offset, int count) { return StringUtil.CopyRange(b, offset, count); }

		private static bool ReadHeader(byte[] b, ref int pos, out int tag, out int start, out int length) {
			tag = 0; start = 0; length = 0;
			if (pos + 2 > b.Length) return false;
			tag = b[pos++];
			if ((tag & 0x1F) == 0x1F) {   // high tag numbers: kept as the first byte, the rest skipped
				while (pos < b.Length && (b[pos] & 0x80) != 0) pos++;
				pos++;
			}
			if (pos >= b.Length) return false;
			int first = b[pos++];
			if (first < 0x80) length = first;
			else {
				int n = first & 0x7F;
				if (n == 0 || n > 4 || pos + n > b.Length) return false;
				for (int i = 0; i < n; i++) length = (length << 8) | b[pos++];
			}
			start = pos;
			if (length < 0 || start + length > b.Length) return false;
			pos = start + length;
			return true;
		}

		private static byte[] Tlv(int tag, byte[] value) {
			MemoryStream m = new MemoryStream();
			m.WriteByte((byte)tag);
			int n = value.Length;
			if (n < 0x80) m.WriteByte((byte)n);
			else {
				int bytes = n > 0xFFFFFF ? 4 : n > 0xFFFF ? 3 : n > 0xFF ? 2 : 1;
				m.WriteByte((byte)(0x80 | bytes));
				for (int i = bytes - 1; i >= 0; i--) m.WriteByte((byte)(n >> (8 * i)));
			}
			m.Write(value, 0, value.Length);
			return m.ToArray();
		}

		private static List<DerWriter> Split(byte[] data) {
			List<DerWriter> list = new List<DerWriter>();
			int pos = 0;
			while (pos < data.Length) {
				int at = pos, tag, start, len;
				if (!ReadHeader(data, ref pos, out tag, out start, out len)) throw new NativeException(446, "CAsnParser: Invalid encoding for the element length.");
				list.Add(new DerWriter(tag, Sub(data, start, len), Sub(data, at, pos - at)));
			}
			return list;
		}

		public static bool IsValidDer(byte[] data) {
			if (data == null || data.Length == 0) return false;
			int pos = 0, tag, start, len;
			return ReadHeader(data, ref pos, out tag, out start, out len) && pos == data.Length;
		}

		// ---- value encodings ----
		private static byte[] IntegerBytes(long v) {
			List<byte> b = new List<byte>();
			do { b.Insert(0, (byte)v); v >>= 8; } while (v != 0 && v != -1);
			if (v == 0 && (b[0] & 0x80) != 0) b.Insert(0, 0);
			if (v == -1 && (b[0] & 0x80) == 0) b.Insert(0, 0xFF);
			return b.ToArray();
		}
		// An unsigned magnitude as a positive INTEGER: leading zeros dropped, one added for a set top bit.
		private static byte[] UnsignedBytes(byte[] magnitude) {
			int i = 0;
			while (i < magnitude.Length - 1 && magnitude[i] == 0) i++;
			byte[] m = Sub(magnitude, i, magnitude.Length - i);
			if (m.Length == 0) return new byte[] { 0 };
			return (m[0] & 0x80) != 0 ? StringUtil.Concat(new byte[] { 0 }, m) : m;
		}
		private static long ToLong(byte[] b) {
			if (b.Length == 0) return 0;
			long v = (b[0] & 0x80) != 0 ? -1 : 0;
			foreach (byte x in b) v = (v << 8) | x;
			return v;
		}
		private static byte[] OidBytes(string oid) {
			string[] parts = oid.Trim().Split('.');
			MemoryStream m = new MemoryStream();
			m.WriteByte((byte)(int.Parse(parts[0]) * 40 + int.Parse(parts[1])));
			for (int i = 2; i < parts.Length; i++) {
				long v = long.Parse(parts[i]);
				List<byte> b = new List<byte>();
				b.Add((byte)(v & 0x7F));
				for (v >>= 7; v > 0; v >>= 7) b.Insert(0, (byte)(0x80 | (v & 0x7F)));
				foreach (byte x in b) m.WriteByte(x);
			}
			return m.ToArray();
		}
		private static string OidString(byte[] b) {
			if (b.Length == 0) return "";
			StringBuilder sb = new StringBuilder();
			int first = b[0];
			sb.Append(first < 80 ? first / 40 : 2).Append('.').Append(first < 80 ? first % 40 : first - 80);
			long v = 0;
			for (int i = 1; i < b.Length; i++) {
				v = (v << 7) | (long)(b[i] & 0x7F);
				if ((b[i] & 0x80) == 0) { sb.Append('.').Append(v); v = 0; }
			}
			return sb.ToString();
		}

		// ---- writing ----
		private MemoryStream Target { get { return open.Count > 0 ? open.Peek().Value : body; } }
		private void Put(byte[] tlv) { Target.Write(tlv, 0, tlv.Length); }

		public void SetSequence() { wrapSequence = true; }
		public void StartSequence() { StartTag(0x30); }
		public void BeginSequence() { StartTag(0x30); }
		public void StartTag(int tag) { open.Push(new KeyValuePair<int, MemoryStream>(tag, new MemoryStream())); }
		public void BeginTagged(int tag) { StartTag(tag); }
		public void EndTag() {
			KeyValuePair<int, MemoryStream> top = open.Pop();
			Put(Tlv(top.Key, top.Value.ToArray()));
		}
		public void EndSequence() { EndTag(); }
		public void EndTagged() { EndTag(); }

		public void WritePrimitive(byte[] value, int tag) { Put(Tlv(tag, value ?? new byte[0])); }
		public void WriteTagged(byte[] value, int tag) { WritePrimitive(value, tag); }
		public void AddTagged(byte[] value, int tag) { WritePrimitive(value, tag); }
		public void WriteOctets(byte[] value, int tag) { WritePrimitive(value, tag); }
		public void _fji(byte[] value, int tag) { WritePrimitive(value, tag); }
		public void _gwB(byte[] value, int tag) { WritePrimitive(value, tag); }
		public void WriteOctetString(byte[] value) { WritePrimitive(value, 4); }
		public void WriteOctetString(byte[] value, int tag) { WritePrimitive(value, tag); }
		public void AddOctets(byte[] value) { WritePrimitive(value, 4); }
		public void _eYF(byte[] value) { WritePrimitive(value, 4); }
		public void WriteInteger(long value) { WritePrimitive(IntegerBytes(value), 2); }
		public void _8yg(long value) { WriteInteger(value); }
		public void _wWA(long value, int tag) { WritePrimitive(IntegerBytes(value), tag); }
		public void _GPI(int value) { WritePrimitive(IntegerBytes(value), 10); }
		public void WriteBigInteger(byte[] magnitude) { WritePrimitive(UnsignedBytes(magnitude), 2); }
		public void WriteBitString(byte[] value, int tag) { WritePrimitive(StringUtil.Concat(new byte[] { 0 }, value), tag); }
		public void WriteBits(byte[] value, int tag) { WriteBitString(value, tag); }
		public void WriteNull() { WritePrimitive(new byte[0], 5); }
		public void _7EA() { WriteNull(); }
		public void _tec(int tag) { WritePrimitive(new byte[0], tag); }
		public void WriteOid(string oid) { WritePrimitive(OidBytes(oid), 6); }
		public void _DUE(string oid) { WriteOid(oid); }
		public void _2kb(bool value) { WritePrimitive(new byte[] { (byte)(value ? 0xFF : 0) }, 1); }
		public void AddBoolean(bool value, int tag) { WritePrimitive(new byte[] { (byte)(value ? 0xFF : 0) }, tag); }
		public void _onC(bool value, int tag) { AddBoolean(value, tag); }
		public void WriteRaw(byte[] tlv) { Put(tlv); }
		public void _A6B(byte[] tlv) { Put(tlv); }
		public void _A6B(DerWriter other) { Put(other.GetBytes()); }
		public void Append(DerWriter other) { Put(other.GetBytes()); }
		public void AppendSequence(DerWriter other) { Put(other.GetBytes()); }
		public void AddChild(DerWriter other) { Put(other.GetBytes()); }
		// Wraps everything written so far in one element.
		public void Seal(int tag) {
			byte[] inner = body.ToArray();
			body = new MemoryStream();
			Put(Tlv(tag, inner));
		}
		public void _4I(int tag) { Seal(tag); }
		public void WrapSequence() { Seal(0x30); }
		public void _hRi() { Seal(0x30); }
		public void _4yB() { Seal(0x31); }

		// The encoding: what was written (wrapped when SetSequence was called), or the element read.
		public byte[] GetBytes() {
			if (!writing) return encoded;
			byte[] b = body.ToArray();
			return wrapSequence ? Tlv(0x30, b) : b;
		}
		public byte[] ToArray() { return GetBytes(); }
		public byte[] _Bag() { return GetBytes(); }
		public byte[] GetEncoded() { return GetBytes(); }

		// ---- reading: the element and its children ----
		private List<DerWriter> Children {
			get {
				if (children == null) children = writing ? Split(body.ToArray()) : (Constructed ? Split(content) : new List<DerWriter>());
				return children;
			}
		}
		private bool Constructed { get { return implicitSequence || (_MIg & 0x20) != 0; } }
		// Reads answer for the element itself when it is a child view or a primitive value.
		private bool Self { get { return elementView || !Constructed; } }
		public void Parse() { children = null; cursor = 0; var c = Children; }
		public void _ciD() { Parse(); }
		public void _xQc() { Parse(); }
		public void _3xj() { Parse(); }
		public int GetTag() { return _MIg; }
		public int _ibD() { return _MIg; }
		public byte[] Content { get { return writing ? body.ToArray() : content; } }
		public byte[] GetContent() { return Content; }
		// The content from the given offset on.
		public byte[] GetContent(int offset) { return StringUtil.SubArray(Content, offset, Content.Length - offset); }
		public int GetChildCount() { return Children.Count; }
		public int _45I() { return Children.Count; }
		// The element's tag as DirectoryClient tests it (response type, the BOOLEAN criticality of a control);
		// a writer with nothing written answers 0, so an unbuilt control reads as absent.
		public int _mZi() { return writing && body.Length == 0 && open.Count == 0 ? 0 : _MIg; }
		public DerWriter GetChild(int i) {
			if (i < 0 || i >= Children.Count) throw new NativeException(446, "CAsnParser: element " + i + " not present.");
			return Children[i];
		}
		public DerWriter _eFD(int i) { return GetChild(i); }
		public DerWriter _buH(int i) { return GetChild(i); }
		// A child, or null past the last one (447 reads any tag).
		public DerWriter _iWD(int i, int tag) { return i < Children.Count && (tag == 447 || Children[i]._MIg == tag) ? Children[i] : null; }
		public byte[] _cED(int i, int tag) { DerWriter c = _iWD(i, tag); return c == null ? null : c.content; }
		public byte[] _Gqh(int i) { return GetChild(i).content; }
		// The content read as an encoding of its own (an OCTET STRING that wraps DER).
		public DerWriter _pQD() { return new DerWriter(content); }
		public int _6b(int i) { return (int)ToLong(GetChild(i).content); }
		public int _1Mf(int i) { return _6b(i); }
		public string GetOidString(int i) { return OidString(GetChild(i).content); }
		public byte[] GetRaw(int i) { return GetChild(i).encoded; }

		// ---- reading in turn (a reader built from bytes); a child view answers for itself ----
		private DerWriter Next() {
			if (cursor >= Children.Count) throw new NativeException(446, "CAsnParser: no more elements.");
			return Children[cursor++];
		}
		public bool _WHe() { return cursor >= Children.Count; }
		public void _uSF() { Next(); }
		public byte[] ReadContent() { return Next().content; }
		public byte[] ReadOctetString() { return Self ? content : Next().content; }
		public int _qqc() { return (int)ToLong(Next().content); }
		public byte[] _WKg() { return Self ? content : Next().content; }
		public string _mvi() { return OidString(Self ? content : Next().content); }
		// A BIT STRING's bits, without the unused-bits byte.
		public byte[] _ufC() {
			byte[] c = Self ? content : Next().content;
			return c.Length == 0 ? c : Sub(c, 1, c.Length - 1);
		}
		// Over the raw input: skips whole elements and tells the byte position reached.
		public void Skip(int count) {
			for (int i = 0; i < count; i++) {
				int tag, start, len;
				if (!ReadHeader(raw, ref rawPos, out tag, out start, out len)) throw new NativeException(446, "CAsnParser: Invalid encoding for the element length.");
			}
		}
		public void ReadNext() { cursor = 0; }
		public int GetPosition() { return rawPos; }

		// ---- message buffer ----
		private readonly ByteBuffer2 incoming = new ByteBuffer2();
		public void _5bG(byte[] data) { incoming.Append(data); }
		public void _AQC() { incoming.Clear(); }
		public bool _Wr() {
			byte[] b = incoming.ToArray();
			int pos = 0, tag, start, len;
			return ReadHeader(b, ref pos, out tag, out start, out len);
		}
		public DerWriter _2NF() {
			byte[] b = incoming.ToArray();
			int pos = 0, tag, start, len;
			if (!ReadHeader(b, ref pos, out tag, out start, out len)) return null;
			incoming.Remove(0, pos);
			DerWriter e = new DerWriter(tag, Sub(b, start, len), Sub(b, 0, pos));
			e._fKd = e.encoded;
			return e;
		}
	}
}
