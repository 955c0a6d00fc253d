using System;
using System.Security.Cryptography;
using System.Text;

namespace CertificateTools {
	// Absent record buffer, written from its callers: the TLS/DTLS handshake fields (big-endian integers of
	// 1, 2, 3, 4, 6 and 8 bytes) and the SSH key blobs (uint32-length-prefixed strings, blobs and mpints).
	// One position serves reads and writes, as in a memory stream: a new buffer writes at its end, a buffer
	// over given bytes reads from its start.
	internal class FrameBuffer {
		private byte[] data;
		private int length;
		private int position;

		public FrameBuffer() { data = new byte[64]; }
		public FrameBuffer(int capacity) { data = new byte[Math.Max(capacity, 16)]; }
		public FrameBuffer(byte[] bytes) : this(bytes, 0, bytes.Length) { }
		public FrameBuffer(byte[] bytes, int offset, int count) {
			data = new byte[Math.Max(count, 16)];
			Array.Copy(bytes, offset, data, 0, count);
			length = count;
		}

		// ---- state ----
		public int GetLength() { return length; }
		public int Length() { return length; }
		public int _cEf() { return length; }
		public int GetPosition() { return position; }
		public int _2ej() { return position; }
		public int GetRemaining() { return length - position; }
		public int _Scf() { return GetRemaining(); }
		public int Position() { return position; }
		public int Remaining() { return GetRemaining(); }
		public void Load(byte[] bytes) { _Yah(bytes, 0, bytes.Length); }
		public void Skip(int count) { Need(count); position += count; }
		public void Clear() { length = 0; position = 0; }
		public void Rewind() { position = 0; }
		public byte[] ReadRemaining() { return ReadBytes(GetRemaining()); }
		public int PeekByte(int index) { return data[index]; }
		public void _ESj() { Clear(); }
		// The capture readers' names: append at the end (the read position stays), load and rewind, seek, the bytes at
		// an offset, the content, and dropping a range (what is left starts at 0).
		public void _i1D(byte[] bytes, int offset, int count) { int p = position; position = length; WriteRange(bytes, offset, count); position = p; }
		public void _i0E(byte[] bytes) { Load(bytes); }
		public void _1ZI() { Rewind(); }
		public void _Wnj(int offset) { position = offset; }
		public byte[] _WNG(int offset, int count) { return GetRange(offset, count); }
		public byte[] _08i() { return ToArray(); }
		public void _6ee(int start, int end) {
			Array.Copy(data, end, data, start, length - end);
			length -= end - start;
			position = 0;
		}
		// Puts the bytes in place of the content, to be read from the start.
		public void _Yah(byte[] bytes, int offset, int count) {
			Clear();
			WriteRange(bytes, offset, count);
			position = 0;
		}
		public byte[] ToArray() {
			byte[] r = new byte[length];
			Array.Copy(data, 0, r, 0, length);
			return r;
		}
		public byte[] _u7I() { return ToArray(); }
		public byte[] GetRange(int offset, int count) {
			byte[] r = new byte[count];
			Array.Copy(data, offset, r, 0, count);
			return r;
		}

		// ---- writing ----
		private void Grow(int count) {
			if (position + count > data.Length) {
				byte[] n = new byte[Math.Max(data.Length * 2, position + count)];
				Array.Copy(data, 0, n, 0, length);
				data = n;
			}
		}
		public void WriteRange(byte[] bytes, int offset, int count) {
			Grow(count);
			Array.Copy(bytes, offset, data, position, count);
			position += count;
			if (position > length) length = position;
		}
		public void Write(byte[] bytes) { WriteRange(bytes, 0, bytes.Length); }
		public void WriteBytes(byte[] bytes) { Write(bytes); }
		public void WriteRaw(byte[] bytes) { Write(bytes); }
		public void _7ph(byte[] bytes) { Write(bytes); }
		public void AppendRaw(byte[] bytes, int offset, int count) { WriteRange(bytes, offset, count); }
		public void WriteZeros(int count) { Write(new byte[count]); }
		public void WriteRandom(int count) { byte[] r = new byte[count]; using (RandomNumberGenerator g = RandomNumberGenerator.Create()) g.GetBytes(r); Write(r); }
		protected virtual void WriteNumber(long value, int size) {
			byte[] b = new byte[size];
			for (int i = size - 1; i >= 0; i--) { b[i] = (byte)value; value >>= 8; }
			Write(b);
		}
		public void WriteByte(int value) { WriteNumber(value, 1); }
		public void WriteUInt8(int value) { WriteNumber(value, 1); }
		public void _Oyj(int value) { WriteNumber(value, 1); }
		public void _YEB(int value) { WriteNumber(value, 1); }
		public void WriteInt16(int value) { WriteNumber(value, 2); }
		public void WriteUInt16(int value) { WriteNumber(value, 2); }
		public void WriteVersion(int value) { WriteNumber(value, 2); }
		public void _USd(int value) { WriteNumber(value, 2); }
		public void WriteUInt24(int value) { WriteNumber(value, 3); }
		// Puts a 24-bit value at offset, leaving the write position as it is.
		public void _EqA(int offset, int value) { data[offset] = (byte)(value >> 16); data[offset + 1] = (byte)(value >> 8); data[offset + 2] = (byte)value; }
		public void _fnc(int value) { WriteNumber(value, 3); }
		public void WriteInt32(long value) { WriteNumber(value, 4); }
		public void WriteUInt32(long value) { WriteNumber(value, 4); }
		public void _SdB(long value) { WriteNumber(value, 4); }
		public void _MKF(long value) { WriteNumber(value, 4); }
		public void WriteInt48(long value) { WriteNumber(value, 6); }
		public void WriteUInt48(long value) { WriteNumber(value, 6); }
		public void WriteInt64(long value) { WriteNumber(value, 8); }
		// SSH forms: uint32 length, then the bytes.
		public void WriteBlob(byte[] bytes) { WriteUInt32(bytes.Length); Write(bytes); }
		public void _RFc(byte[] bytes) { WriteBlob(bytes); }
		public void WriteString(string text) { WriteBlob(Encoding.UTF8.GetBytes(text)); }
		public void _P4F(string text) { WriteString(text); }
		// SSH mpint: a positive number gets a leading zero byte when its top bit is set.
		public void WriteMpint(byte[] bytes, int offset, int count) {
			while (count > 0 && bytes[offset] == 0) { offset++; count--; }
			bool pad = count > 0 && (bytes[offset] & 0x80) != 0;
			WriteUInt32(count + (pad ? 1 : 0));
			if (pad) WriteByte(0);
			WriteRange(bytes, offset, count);
		}
		public void WriteNullTerminated(string text) { Write(Encoding.ASCII.GetBytes(text)); WriteByte(0); }
		// Patches a number already written at an absolute offset.
		protected virtual void SetNumber(int offset, long value, int size) {
			for (int i = size - 1; i >= 0; i--) { data[offset + i] = (byte)value; value >>= 8; }
		}
		public void SetUInt16(int offset, int value) { SetNumber(offset, value, 2); }
		public void _qri(int offset, int value) { SetNumber(offset, value, 2); }
		public void SetUInt24(int offset, int value) { SetNumber(offset, value, 3); }
		public void PatchUInt32(int offset, long value) { SetNumber(offset, value, 4); }

		// ---- reading ----
		private void Need(int count) {
			if (count < 0 || position + count > length) throw new NativeException(446, "Unexpected end of data.");
		}
		public byte[] ReadBytes(int count) {
			Need(count);
			byte[] r = GetRange(position, count);
			position += count;
			return r;
		}
		public byte[] _WE(int count) { return ReadBytes(count); }
		public virtual long ReadNumber(int size) {
			Need(size);
			long v = 0;
			for (int i = 0; i < size; i++) v = (v << 8) | data[position++];
			return v;
		}
		public byte ReadByte() { return (byte)ReadNumber(1); }
		public byte _ACc() { return (byte)ReadNumber(1); }
		public int ReadInt16() { return (int)ReadNumber(2); }
		public int ReadUInt16() { return (int)ReadNumber(2); }
		public int _I8i() { return (int)ReadNumber(2); }
		public int _gBE() { return (int)ReadNumber(2); }
		public int ReadUInt24() { return (int)ReadNumber(3); }
		public int _9RH() { return (int)ReadNumber(3); }
		public int _HnH() { return (int)ReadNumber(4); }
		public int _HDJ(int size) { return (int)ReadNumber(size); }
		public long ReadInt48() { return ReadNumber(6); }
		// SSH forms.
		public byte[] _6VB() { return ReadBytes(_HnH()); }
		public string _lSi() { return Encoding.UTF8.GetString(_6VB()); }
		// The SSH.com key form: a bit count, then the bytes that hold that many bits.
		public byte[] _m3h() { return ReadBytes((_HnH() + 7) / 8); }
		public string _WqC() {
			int end = Array.IndexOf(data, (byte)0, position, length - position);
			if (end < 0) throw new NativeException(446, "Unterminated string.");
			string s = Encoding.ASCII.GetString(data, position, end - position);
			position = end + 1;
			return s;
		}
	}
}
