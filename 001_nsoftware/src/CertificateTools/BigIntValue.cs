using System;
using System.Numerics;

namespace CertificateTools {
	// Absent big integer of the key code, written from its callers over System.Numerics.BigInteger: built
	// from a sign and big-endian magnitude bytes, with the arithmetic the RSA/DSA/EC code calls.
	// ToByteArray gives the big-endian two's-complement form (a leading zero byte when the top bit is set),
	// as DER INTEGERs want.
	internal class BigIntValue : IComparable {
		private readonly BigInteger value;

		public static readonly BigIntValue _anJ = new BigIntValue(BigInteger.Zero);
		public static readonly BigIntValue One = new BigIntValue(BigInteger.One);
		public static readonly BigIntValue _nEb = One;

		private BigIntValue(BigInteger v) { value = v; }
		public BigIntValue(int signum, byte[] magnitude) {
			byte[] le = new byte[magnitude.Length + 1];
			for (int i = 0; i < magnitude.Length; i++) le[i] = magnitude[magnitude.Length - 1 - i];
			BigInteger v = new BigInteger(le);
			value = signum < 0 ? -v : v;
		}
		public static BigIntValue _zXi(long v) { return new BigIntValue(new BigInteger(v)); }

		public BigIntValue Add(BigIntValue o) { return new BigIntValue(value + o.value); }
		public BigIntValue Subtract(BigIntValue o) { return new BigIntValue(value - o.value); }
		public BigIntValue _00f(BigIntValue o) { return Subtract(o); }
		public BigIntValue Multiply(BigIntValue o) { return new BigIntValue(value * o.value); }
		// Non-negative remainder.
		public BigIntValue Mod(BigIntValue m) {
			BigInteger r = BigInteger.Remainder(value, m.value);
			return new BigIntValue(r.Sign < 0 ? r + m.value : r);
		}
		public BigIntValue _NlJ(BigIntValue m) { return Mod(m); }
		public BigIntValue ModPow(BigIntValue e, BigIntValue m) {
			if (e.value.Sign < 0) return ModInverse(m).ModPow(new BigIntValue(-e.value), m);
			return new BigIntValue(BigInteger.ModPow(Mod(m).value, e.value, m.value));
		}
		// Extended Euclid; no inverse exists when the values share a factor.
		public BigIntValue ModInverse(BigIntValue m) {
			BigInteger a = Mod(m).value, b = m.value, x0 = 1, x1 = 0;
			while (b != 0) {
				BigInteger q = BigInteger.Divide(a, b);
				BigInteger t = a - q * b; a = b; b = t;
				t = x0 - q * x1; x0 = x1; x1 = t;
			}
			if (a != 1) throw new ArithmeticException("BigInteger not invertible.");
			return new BigIntValue(x0).Mod(m);
		}
		public BigIntValue _7rD(BigIntValue m) { return ModInverse(m); }
		public BigIntValue _DvA(int n) { return new BigIntValue(value << n); }
		public BigIntValue _JXf(int n) { return new BigIntValue(BigInteger.Pow(value, n)); }

		public int _3yE() { return value.Sign; }
		public int _lrc(BigIntValue o) { return value.CompareTo(o.value); }
		public int CompareTo(object o) { return _lrc((BigIntValue)o); }
		public int _OGB() {
			BigInteger v = BigInteger.Abs(value);
			int bits = 0;
			while (v > 0) { v >>= 1; bits++; }
			return bits;
		}
		public int BitLength() { return _OGB(); }
		public int GetIntValue() { return (int)(value & uint.MaxValue); }

		public byte[] ToByteArray() {
			byte[] le = value.ToByteArray();
			Array.Reverse(le);
			return le;
		}
		public byte[] _gBg() { return ToByteArray(); }
		// Magnitude without the sign byte (RSAParameters/DSAParameters form).
		public byte[] ToUnsignedByteArray() {
			byte[] b = ToByteArray();
			if (b.Length > 1 && b[0] == 0) { byte[] r = new byte[b.Length - 1]; Array.Copy(b, 1, r, 0, r.Length); return r; }
			return b;
		}

		public override bool Equals(object o) { return o is BigIntValue && ((BigIntValue)o).value == value; }
		public override int GetHashCode() { return value.GetHashCode(); }
		public override string ToString() { return value.ToString(); }
	}
}
