using System;

namespace TlsHandshake {
	// Absent packet buffer of the asynchronous engines, written from its callers: bytes appended at the
	// end and read from a position, numbers big-endian (TFTP/DNS wire order).
	internal partial class ByteBuffer2 {
		private byte[] data = new byte[64];
		private int length;
		private int position;

		// ---- writing ----
		public void _GHB() { length = 0; position = 0; }
		public void _fTb(byte[] bytes) { _GHB(); _IhC(bytes); }
		public void _IhC(byte[] bytes) {
			Ensure(bytes.Length);
			Array.Copy(bytes, 0, data, length, bytes.Length);
			length += bytes.Length;
		}
		public void _1Ed(int value) { Ensure(1); data[length++] = (byte)value; }
		// Two bytes, big-endian.
		public void _AeF(int value) { _1Ed(value >> 8); _1Ed(value); }
		public byte[] _9RC() {
			byte[] r = new byte[length];
			Array.Copy(data, r, length);
			return r;
		}
		private void Ensure(int count) {
			if (length + count <= data.Length) return;
			byte[] bigger = new byte[Math.Max(data.Length * 2, length + count)];
			Array.Copy(data, bigger, length);
			data = bigger;
		}

		// ---- reading ----
		public void _4gH() { position = 0; }
		public int _7hf() { return position; }
		public int _xlf() { return length - position; }
		public int _fOB(int index) { return data[index]; }
		public void _dDf(int count) { position += count; }
		public long _4Fb(int count) {
			long r = 0;
			for (int i = 0; i < count; i++) r = (r << 8) | data[position++];
			return r;
		}
		public int _RgJ() { return (int)_4Fb(2); }
		public byte[] _dLf(int count) {
			byte[] r = new byte[count];
			Array.Copy(data, position, r, 0, count);
			position += count;
			return r;
		}
		public byte[] _tqC() { return _dLf(_xlf()); }
	}
}
