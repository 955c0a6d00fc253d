using System;
using System.Numerics;
using Org.BouncyCastle.Crypto.Parameters;

namespace CertificateTools {
	// Edwards-curve point in extended coordinates (X:Y:Z:T), x = X/Z, y = Y/Z, T = XY/Z.
	internal class EdwardsPoint {
		internal BigInteger X, Y = BigInteger.One, Z = BigInteger.One, T;
		internal void Set(EdwardsPoint p) { X = p.X; Y = p.Y; Z = p.Z; T = p.T; }
	}
	// Ed25519 points (EccAlgorithm's working types: extended and projective form).
	internal class ScalarValue : EdwardsPoint { }
	internal class PointValue : EdwardsPoint { }
	// Ed448 points (point, accumulator, addend).
	internal class PointState : EdwardsPoint { }
	internal class FieldScalar : EdwardsPoint { }
	internal class ReducedValue : EdwardsPoint { }

	// Ed25519 / Ed448 scalar and point arithmetic (RFC 8032) EccAlgorithm signs and verifies with, and
	// the X25519 / X448 functions (RFC 7748, over BouncyCastle). Scalars are little-endian bytes
	// (Ed25519) or 14 little-endian 32-bit limbs (Ed448).
	internal class CurveMath {
		private class Curve {
			internal BigInteger P, D, A, L; internal int Size; internal EdwardsPoint B;
			internal BigInteger Mod(BigInteger v) { v %= P; return v.Sign < 0 ? v + P : v; }
			internal BigInteger Inv(BigInteger v) { return BigInteger.ModPow(Mod(v), P - 2, P); }
		}
		private static readonly Curve C25519 = MakeCurve(BigInteger.Pow(2, 255) - 19, -121665, 121666, -1,
			BigInteger.Pow(2, 252) + BigInteger.Parse("27742317777372353535851937790883648493"), 32,
			Enc(BigInteger.Parse("46316835694926478169428394003475163141307993866256225615783033603165251855960"), 32));
		private static readonly Curve C448 = MakeCurve(BigInteger.Pow(2, 448) - BigInteger.Pow(2, 224) - 1, -39081, 1, 1,
			BigInteger.Pow(2, 446) - BigInteger.Parse("13818066809895115352007386748515426880336692474882178609894547503885"), 57,
			Enc(BigInteger.Parse("298819210078481492676017930443930673437544040154080242095928241372331506189835876003536878655418784733982303233503462500531545062832660"), 57));

		private static byte[] Enc(BigInteger y, int size) { byte[] b = new byte[size]; ToLe(y, b, 0, size); return b; }

		private static Curve MakeCurve(BigInteger p, int dNum, int dDen, int a, BigInteger l, int size, byte[] baseY) {
			Curve c = new Curve { P = p, A = a, L = l, Size = size };
			c.D = c.Mod(dNum * c.Inv(dDen));
			c.B = new EdwardsPoint();
			if (!Decode(c, c.B, baseY)) throw new InvalidOperationException();
			return c;
		}

		private static BigInteger FromLe(byte[] b, int offset, int count) {
			byte[] t = new byte[count + 1];
			Array.Copy(b, offset, t, 0, count);
			return new BigInteger(t);
		}
		private static void ToLe(BigInteger v, byte[] dst, int offset, int count) {
			byte[] t = v.ToByteArray();
			Array.Clear(dst, offset, count);
			Array.Copy(t, 0, dst, offset, Math.Min(count, t.Length));
		}
		private static BigInteger FromLimbs(uint[] v) {
			byte[] b = new byte[v.Length * 4];
			for (int i = 0; i < v.Length; i++) BitConverter.GetBytes(v[i]).CopyTo(b, i * 4);
			return FromLe(b, 0, b.Length);
		}
		private static void ToLimbs(BigInteger v, uint[] dst) {
			byte[] b = new byte[dst.Length * 4];
			ToLe(v, b, 0, b.Length);
			for (int i = 0; i < dst.Length; i++) dst[i] = BitConverter.ToUInt32(b, i * 4);
		}

		private static void Add(Curve c, EdwardsPoint r, EdwardsPoint p, EdwardsPoint q) {
			BigInteger a = c.Mod(p.X * q.X), b = c.Mod(p.Y * q.Y), cc = c.Mod(c.D * p.T % c.P * q.T), d = c.Mod(p.Z * q.Z);
			BigInteger e = c.Mod((p.X + p.Y) * (q.X + q.Y) - a - b), f = d - cc, g = d + cc, h = b - c.A * a;
			r.X = c.Mod(e * f); r.Y = c.Mod(g * h); r.T = c.Mod(e * h); r.Z = c.Mod(f * g);
		}
		private static void Multiply(Curve c, EdwardsPoint r, EdwardsPoint p, BigInteger k) {
			EdwardsPoint acc = new EdwardsPoint(), q = new EdwardsPoint();
			q.Set(p);
			for (; k.Sign > 0; k >>= 1) {
				if (!k.IsEven) Add(c, acc, acc, q);
				Add(c, q, q, q);
			}
			r.Set(acc);
		}
		private static void Encode(Curve c, EdwardsPoint p, byte[] dst, int offset) {
			BigInteger zi = c.Inv(p.Z), x = c.Mod(p.X * zi), y = c.Mod(p.Y * zi);
			ToLe(y, dst, offset, c.Size);
			if (!x.IsEven) dst[offset + c.Size - 1] |= 0x80;
		}
		private static bool Decode(Curve c, EdwardsPoint r, byte[] src) {
			byte[] t = new byte[c.Size];
			Array.Copy(src, 0, t, 0, c.Size);
			bool sign = (t[c.Size - 1] & 0x80) != 0;
			t[c.Size - 1] &= 0x7F;
			BigInteger y = FromLe(t, 0, c.Size);
			if (y >= c.P) return false;
			// x^2 = (y^2 - 1) / (d y^2 - a)
			BigInteger u = c.Mod(y * y - 1), v = c.Mod(c.D * y * y - c.A), x2 = c.Mod(u * c.Inv(v)), x;
			if (c.Size == 32) {
				x = BigInteger.ModPow(x2, (c.P + 3) / 8, c.P);
				if (c.Mod(x * x - x2) != 0) x = c.Mod(x * BigInteger.ModPow(2, (c.P - 1) / 4, c.P));
			} else {
				x = BigInteger.ModPow(x2, (c.P + 1) / 4, c.P);
			}
			if (c.Mod(x * x - x2) != 0 || (x.IsZero && sign)) return false;
			if (x.IsEven == sign) x = c.P - x;
			r.X = c.Mod(x); r.Y = y; r.Z = BigInteger.One; r.T = c.Mod(r.X * y);
			return true;
		}

		// ---- Ed25519 ----
		/// <summary>Reduces a 64-byte value mod L in place (result in the first 32 bytes).</summary>
		public static void _twC(byte[] s) {
			BigInteger v = FromLe(s, 0, 64) % C25519.L;
			ToLe(v, s, 0, 64);
		}
		/// <summary>h = a·B.</summary>
		public static void _lw(ref ScalarValue h, byte[] a) { Multiply(C25519, h, C25519.B, FromLe(a, 0, 32)); }
		public static void _LBD(byte[] s, ScalarValue h) { Encode(C25519, h, s, 0); }
		public static void _GSI(byte[] s, PointValue h) { Encode(C25519, h, s, 0); }
		/// <summary>s[offset..] = (a·b + c) mod L.</summary>
		public static void _54E(byte[] s, int offset, byte[] a, byte[] b, byte[] c) {
			BigInteger v = (FromLe(a, 0, 32) * FromLe(b, 0, 32) + FromLe(c, 0, 32)) % C25519.L;
			ToLe(v, s, offset, 32);
		}
		/// <summary>Decodes a point and negates it; false when it is not on the curve.</summary>
		public static bool _4ZE(ref ScalarValue h, byte[] s) {
			if (!Decode(C25519, h, s)) return false;
			h.X = C25519.Mod(-h.X); h.T = C25519.Mod(-h.T);
			return true;
		}
		/// <summary>r = a·A + b·B.</summary>
		public static void _rCc(ref PointValue r, byte[] a, ScalarValue A, byte[] b) {
			EdwardsPoint p = new EdwardsPoint(), q = new EdwardsPoint();
			Multiply(C25519, p, A, FromLe(a, 0, 32));
			Multiply(C25519, q, C25519.B, FromLe(b, 0, 32));
			Add(C25519, r, p, q);
		}

		// ---- Ed448 ----
		/// <summary>Reads 448 bits into 14 limbs; 0 when the value is not below L.</summary>
		public static int _RnG(ref uint[] r, byte[] s) {
			BigInteger v = FromLe(s, 0, 56);
			ToLimbs(v, r);
			return v < C448.L ? 1 : 0;
		}
		/// <summary>r = value of the first count bytes mod L.</summary>
		public static void _pkf(ref uint[] r, byte[] s, int count) { ToLimbs(FromLe(s, 0, count) % C448.L, r); }
		/// <summary>r = (r + a·b) mod L.</summary>
		public static void _oqH(ref uint[] r, int rLength, uint[] a, int aLength, uint[] b, int bLength, int mask) {
			ToLimbs((FromLimbs(r) + FromLimbs(a) * FromLimbs(b)) % C448.L, r);
		}
		public static void _a6h(ref byte[] s, uint[] v, int count) { ToLe(FromLimbs(v), s, 0, count); }
		public static void _jWG(PointState p, uint[] k) { Multiply(C448, p, C448.B, FromLimbs(k)); }
		public static void _Z9c(byte[] s, PointState p) { Encode(C448, p, s, 0); }
		public static bool _h6D(ref PointState p, byte[] s) { return Decode(C448, p, s); }
		public static void _iEf(ref FieldScalar r, uint[] k, int bits) { Multiply(C448, r, C448.B, FromLimbs(k)); }
		public static void _4yh(ref FieldScalar r, PointState p) { r.Set(p); }
		public static void _qSB(ref FieldScalar r, uint[] k) { Multiply(C448, r, r, FromLimbs(k)); }
		public static void _Weh(ref ReducedValue r, FieldScalar p) { r.Set(p); }
		public static void _mwG(ref FieldScalar r, ReducedValue q) { Add(C448, r, r, q); }
		/// <summary>Brings a point to Z = 1.</summary>
		public static void _que(FieldScalar p) {
			BigInteger zi = C448.Inv(p.Z);
			p.X = C448.Mod(p.X * zi); p.Y = C448.Mod(p.Y * zi); p.Z = BigInteger.One; p.T = C448.Mod(p.X * p.Y);
		}
		public static bool _E5f(FieldScalar p, FieldScalar q) { return p.X == q.X && p.Y == q.Y; }

		// ---- X25519 / X448 ----
		public static void _7Ne(byte[] privateKey, byte[] publicKey, byte[] secret) {
			new X25519PrivateKeyParameters(privateKey).GenerateSecret(new X25519PublicKeyParameters(publicKey), secret, 0);
		}
		public static void _gZG(byte[] privateKey, byte[] publicKey, byte[] secret) {
			new X448PrivateKeyParameters(privateKey).GenerateSecret(new X448PublicKeyParameters(publicKey), secret, 0);
		}
	}
}
