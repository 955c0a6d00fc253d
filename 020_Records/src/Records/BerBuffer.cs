namespace Records {
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

// Written from its callers (SnmpMessageProcessor; absent from the repo): BER encoding and decoding of SNMP messages.
// Writing appends elements (integer, octet string, OID, others with a given tag, another buffer) and
// WrapSequence()/Wrap(tag) wraps what was written into one constructed element; ToArray() gives the bytes. Reading: a buffer
// made from bytes is parsed by Parse() (its tag is then GetTag()/GetParsedTag()) and element i is read with the Read
// members, or taken as a buffer of its own with GetElement(i)/FindElement(i). A malformed element gives error 446.
internal sealed class BerBuffer {
	private MemoryStream output = new MemoryStream();
	private byte[] data = ComponentSettings.f;
	private int tag;
	private int totalLength;
	private List<KeyValuePair<int, byte[]>> items;

	public BerBuffer() {}
	public BerBuffer(byte[] data) { this.data = data ?? ComponentSettings.f; }

	public void Reset() {
		output = new MemoryStream();
		data = ComponentSettings.f;
		items = null;
	}

	public byte[] ToArray() { return output.ToArray(); }

	public void WriteInteger(int value) { WriteSigned(value, 2); }
	public void WriteSigned(int value, int tag) { Append(tag, Signed(value)); }
	public void WriteUnsigned(int value, int tag) { Append(tag, Unsigned((uint) value)); }
	public void WriteUnsignedLong(long value, int tag) { Append(tag, Unsigned((ulong) value)); }
	public void WriteOctetString(byte[] value) { Append(4, value); }
	public void WriteBytes(byte[] value, int tag) { Append(tag, value); }
	public void WriteElement(byte[] content, int tag) { Append(tag, content); }
	public void WriteEmpty(int tag) { Append(tag, ComponentSettings.f); }
	public void WriteOid(string oid) { Append(6, EncodeOid(oid)); }

	public void WriteIpAddress(string address, int tag) {
		Append(tag, address == null || address.Length == 0 ? new byte[4] : IPAddress.Parse(address).GetAddressBytes());
	}

	public void WriteBuffer(BerBuffer other) {
		byte[] b = other.ToArray();
		output.Write(b, 0, b.Length);
	}

	public void WrapSequence() { Wrap(0x30); }

	public void Wrap(int tag) {
		byte[] content = output.ToArray();
		output = new MemoryStream();
		Append(tag, content);
	}

	// Parses the outer element: its tag and the elements inside it.
	public void Parse() {
		int pos = 0;
		byte[] content = ReadTlv(data, ref pos, out tag);
		data = content;
		items = null;
	}

	// Reads the header of the first element only (count is the number of headers, 1 here); GetTotalLength() is its full length.
	public void MeasureElements(int count) {
		int pos = 0;
		for (int n = 0; n < count; n++) {
			int t;
			ReadTlv(data, ref pos, out t);
		}
		totalLength = pos;
	}

	public int GetTotalLength() { return totalLength; }
	public int GetTag() { return tag; }
	public int GetParsedTag() { return tag; }

	public BerBuffer GetElement(int index) {
		BerBuffer element = FindElement(index);
		if (element == null) throw new EngineException(446, "Decoding error.");
		return element;
	}

	public BerBuffer FindElement(int index) {
		List<KeyValuePair<int, byte[]>> list = Items();
		if (index < 0 || index >= list.Count) return null;
		BerBuffer element = new BerBuffer(list[index].Value);
		element.tag = list[index].Key;
		return element;
	}

	public int GetItemTag(int index) { return Item(index).Key; }
	public byte[] ReadBytes(int index) { return ByteArrayHelper.A(Item(index).Value); }

	public int ReadInt(int index) {
		long value = 0;
		byte[] b = Item(index).Value;
		if (b.Length == 0 || b.Length > 8) throw new EngineException(446, "Decoding error.");
		value = (b[0] & 0x80) != 0 ? -1 : 0;
		foreach (byte x in b) value = (value << 8) | x;
		if (value < int.MinValue || value > int.MaxValue) throw new EngineException(446, "Decoding error.");
		return (int) value;
	}

	public long ReadUInt32(int index) {
		ulong value = ReadUnsigned(index);
		if (value > uint.MaxValue) throw new EngineException(446, "Decoding error.");
		return (long) value;
	}

	public long ReadCounter32(int index) { return (long) (ReadUnsigned(index) & uint.MaxValue); }
	public long ReadUInt64(int index) { return (long) ReadUnsigned(index); }

	public string ReadIpAddress(int index) {
		byte[] b = Item(index).Value;
		if (b.Length != 4) throw new EngineException(446, "Decoding error.");
		return new IPAddress(b).ToString();
	}

	public string ReadOid(int index) {
		byte[] b = Item(index).Value;
		if (b.Length == 0) return "";
		StringBuilder sb = new StringBuilder();
		int first = Math.Min(b[0] / 40, 2);
		sb.Append(first).Append('.').Append(b[0] - 40 * first);
		ulong arc = 0;
		for (int i = 1; i < b.Length; i++) {
			arc = (arc << 7) | (uint) (b[i] & 0x7F);
			if ((b[i] & 0x80) == 0) {
				sb.Append('.').Append(arc);
				arc = 0;
			}
		}
		return sb.ToString();
	}

	private ulong ReadUnsigned(int index) {
		byte[] b = Item(index).Value;
		int start = 0;
		while (start < b.Length - 1 && b[start] == 0) start++;
		if (b.Length == 0 || b.Length - start > 8) throw new EngineException(446, "Decoding error.");
		ulong value = 0;
		for (int i = start; i < b.Length; i++) value = (value << 8) | b[i];
		return value;
	}

	private KeyValuePair<int, byte[]> Item(int index) {
		List<KeyValuePair<int, byte[]>> list = Items();
		if (index < 0 || index >= list.Count) throw new EngineException(446, "Decoding error.");
		return list[index];
	}

	private List<KeyValuePair<int, byte[]>> Items() {
		if (items == null) {
			List<KeyValuePair<int, byte[]>> list = new List<KeyValuePair<int, byte[]>>();
			for (int pos = 0; pos < data.Length; ) {
				int t;
				byte[] content = ReadTlv(data, ref pos, out t);
				list.Add(new KeyValuePair<int, byte[]>(t, content));
			}
			items = list;
		}
		return items;
	}

	private static byte[] ReadTlv(byte[] b, ref int pos, out int tag) {
		if (pos + 2 > b.Length) throw new EngineException(446, "Decoding error.");
		tag = b[pos++];
		int length = b[pos++];
		if (length >= 0x80) {
			int n = length & 0x7F;
			if (n == 0 || n > 4 || pos + n > b.Length) throw new EngineException(446, "Decoding error.");
			length = 0;
			while (n-- > 0) length = (length << 8) | b[pos++];
		}
		if (length < 0 || pos + length > b.Length) throw new EngineException(446, "Decoding error.");
		byte[] content = new byte[length];
		Array.Copy(b, pos, content, 0, length);
		pos += length;
		return content;
	}

	private void Append(int tag, byte[] content) {
		if (content == null) content = ComponentSettings.f;
		output.WriteByte((byte) tag);
		if (content.Length < 0x80) {
			output.WriteByte((byte) content.Length);
		} else {
			int n = content.Length > 0xFFFFFF ? 4 : content.Length > 0xFFFF ? 3 : content.Length > 0xFF ? 2 : 1;
			output.WriteByte((byte) (0x80 | n));
			for (int shift = 8 * (n - 1); shift >= 0; shift -= 8) output.WriteByte((byte) (content.Length >> shift));
		}
		output.Write(content, 0, content.Length);
	}

	private static byte[] Signed(long value) {
		int n = 8;
		while (n > 1 && ((value >> (8 * (n - 1) - 1)) == 0 || (value >> (8 * (n - 1) - 1)) == -1)) n--;
		byte[] b = new byte[n];
		for (int i = n - 1; i >= 0; i--, value >>= 8) b[i] = (byte) value;
		return b;
	}

	private static byte[] Unsigned(ulong value) {
		int n = 1;
		while (n < 9 && (value >> (8 * n - 1)) != 0) n++;
		byte[] b = new byte[n];
		for (int i = n - 1; i >= 0; i--, value >>= 8) b[i] = (byte) value;
		return b;
	}

	private static byte[] EncodeOid(string oid) {
		if (oid == null || oid.Trim('.').Length == 0) return ComponentSettings.f;
		string[] arcs = oid.Trim('.').Split('.');
		try {
			MemoryStream m = new MemoryStream();
			ulong head = ulong.Parse(arcs[0]) * 40 + (arcs.Length > 1 ? ulong.Parse(arcs[1]) : 0);
			WriteArc(m, head);
			for (int i = 2; i < arcs.Length; i++) WriteArc(m, ulong.Parse(arcs[i]));
			return m.ToArray();
		} catch (FormatException) {
			throw new EngineException(303, "Invalid OID: " + oid);
		}
	}

	private static void WriteArc(MemoryStream m, ulong arc) {
		int shift = 63;
		while (shift > 0 && (arc >> shift) == 0) shift -= 7;
		shift -= shift % 7;
		for (; shift > 0; shift -= 7) m.WriteByte((byte) (0x80 | ((arc >> shift) & 0x7F)));
		m.WriteByte((byte) (arc & 0x7F));
	}
}
}
