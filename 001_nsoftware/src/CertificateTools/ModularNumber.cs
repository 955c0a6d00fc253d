using System;

namespace CertificateTools {
	// Absent 64-bit word of the UMAC code, written from its callers: an unsigned value with wrap-around
	// (mod 2^64) add, subtract and multiply, shifts, AND/XOR, unsigned compare and big-endian byte forms.
	// Arithmetic returns a new word; _WG and _xqc change the word in place (the key tables keep theirs).
	internal class ModularNumber {
		private ulong value;

		public ModularNumber() { }
		public ModularNumber(ulong v) { value = v; }
		// Eight big-endian bytes at offset.
		public ModularNumber(byte[] data, int offset) : this(data, offset, 8) { }
		public ModularNumber(byte[] data, int offset, int count) {
			for (int i = 0; i < count; i++) value = (value << 8) | data[offset + i];
		}

		public ulong _foG() { return value; }
		public void _WG(byte[] data, int offset) { value = new ModularNumber(data, offset)._foG(); }
		public void _xqc() { value = 0; }
		public byte[] _1Qc() {
			byte[] r = new byte[8];
			ulong v = value;
			for (int i = 7; i >= 0; i--) { r[i] = (byte)v; v >>= 8; }
			return r;
		}

		public static ModularNumber _gAH(uint a, uint b) { return new ModularNumber((ulong)a * b); }
		public ModularNumber _xWH(ModularNumber o) { return new ModularNumber(unchecked(value + o.value)); }
		public ModularNumber _QVI(uint o) { return new ModularNumber(unchecked(value + o)); }
		public ModularNumber _YnE(uint o) { return new ModularNumber(unchecked(value - o)); }
		public ModularNumber _inF(ModularNumber o) { return new ModularNumber(unchecked(value - o.value)); }
		public ModularNumber _8FG(ModularNumber o) { return new ModularNumber(unchecked(value * o.value)); }
		public ModularNumber _QJD(uint o) { return new ModularNumber(unchecked(value * o)); }
		public ModularNumber _8ce(ModularNumber o) { return new ModularNumber(value % o.value); }
		public ModularNumber _7IE(int bits) { return new ModularNumber(value >> bits); }
		public ModularNumber _D7e(ModularNumber o) { return new ModularNumber(value & o.value); }
		public ModularNumber _SLF(ModularNumber o) { return new ModularNumber(value ^ o.value); }
		public int _gSF(ModularNumber o) { return value.CompareTo(o.value); }
	}

	// Absent UMAC running state, written from its callers: per stream the poly accumulators and keys, the
	// IP keys and translation pad, the message length, and the NH stage (key, key offset, buffered block
	// and sums).
	internal class UmacState {
		public ModularNumber[] _9Sj;
		public ModularNumber[] _lXF;
		public ModularNumber[] _Oeg;
		public byte[] _JzD;
		public int _csC;
		public readonly NhState _2Z;

		public UmacState(int streams) {
			_9Sj = new ModularNumber[streams];
			_lXF = new ModularNumber[streams];
			_Oeg = new ModularNumber[streams * 4];
			for (int i = 0; i < _Oeg.Length; i++) _Oeg[i] = new ModularNumber();
			_2Z = new NhState(streams);
		}

		internal class NhState {
			public byte[] _a3H;
			public int _zLA;
			public int _HQC;
			public byte[] _HZI = new byte[1024];
			public ModularNumber[] _Qyi;

			public NhState(int streams) {
				_Qyi = new ModularNumber[streams];
				for (int i = 0; i < streams; i++) _Qyi[i] = new ModularNumber();
			}
		}
	}
}
