using System;
using System.Numerics;
using System.Security.Cryptography;

namespace CertificateTools {
	// Unsigned multi-precision integer of the EC code (ECDSA over prime and binary fields): loads from
	// big-endian bytes, compares, reduces, multiplies, inverts. _d9h is its length in 32-bit words.
	internal class FieldElement {
		internal BigInteger V;

		public int _d9h { get { return V.IsZero ? 0 : (BitLength(V) + 31) >> 5; } }

		internal static int BitLength(BigInteger v) {
			if (v.Sign <= 0) return 0;
			byte[] b = v.ToByteArray(); // little-endian, maybe a trailing 0
			int i = b.Length - 1;
			while (i > 0 && b[i] == 0) i--;
			int bits = i * 8, top = b[i];
			while (top != 0) { bits++; top >>= 1; }
			return bits;
		}

		internal static BigInteger FromBytes(byte[] b, int offset, int length) {
			byte[] le = new byte[length + 1];
			for (int i = 0; i < length; i++) le[i] = b[offset + length - 1 - i];
			return new BigInteger(le);
		}

		/// <summary>Big-endian bytes, left-padded (or cut from the front) to length.</summary>
		internal static byte[] ToBytes(BigInteger v, int length) {
			byte[] le = v.ToByteArray();
			byte[] r = new byte[length];
			for (int i = 0; i < length && i < le.Length; i++) r[length - 1 - i] = le[i];
			return r;
		}

		// load
		public static void _ixF(byte[] b, int offset, int length, FieldElement dst) { dst.V = FromBytes(b, offset, length); }
		// copy
		public static void _GAA(ref FieldElement dst, FieldElement src) { if (dst == null) dst = new FieldElement(); dst.V = src.V; }
		// a >= b
		public static bool _Pig(FieldElement a, FieldElement b) { return a.V >= b.V; }
		// a == 0
		public static bool _F8G(FieldElement a) { return a.V.IsZero; }
		// a == b
		public static bool _qyj(FieldElement a, FieldElement b) { return a.V == b.V; }
		// bit length
		public static int _M3j(FieldElement a) { return BitLength(a.V); }
		// a >>= bits
		public static void _s2h(FieldElement a, int bits) { a.V >>= bits; }
		// r = a mod m
		public static void _oVG(FieldElement a, FieldElement m, ref FieldElement r) { if (r == null) r = new FieldElement(); r.V = BigInteger.Remainder(a.V, m.V); }
		// r = a * b
		public static void _c2D(FieldElement a, FieldElement b, ref FieldElement r) { if (r == null) r = new FieldElement(); r.V = a.V * b.V; }
		// dst = a + b
		public static void _1lI(FieldElement a, FieldElement b, FieldElement dst) { dst.V = a.V + b.V; }
		// dst = a + small
		public static void _thc(FieldElement a, uint small, FieldElement dst) { dst.V = a.V + small; }
		// inv = a^-1 mod m (m prime: Fermat)
		public static void _aAh(FieldElement a, FieldElement m, ref FieldElement temp, ref FieldElement inv) {
			if (inv == null) inv = new FieldElement();
			if (temp == null) temp = new FieldElement();
			temp.V = BigInteger.Remainder(a.V, m.V);
			inv.V = BigInteger.ModPow(temp.V, m.V - 2, m.V);
		}
		// random value of the given number of 32-bit words
		public static void _q3c(FieldElement a, int words) {
			byte[] b = new byte[words * 4];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) rng.GetBytes(b);
			a.V = FromBytes(b, 0, b.Length);
		}
	}

	// Affine point arithmetic on y^2 = x^3 + ax + b over GF(p) (field type 24577) and on
	// y^2 + xy = x^3 + ax^2 + b over GF(2^m) (24578, the modulus given as its reduction polynomial).
	// The point at infinity is (0, 0).
	internal static class PointArithmetic {
		// ---- GF(p) ----
		private static BigInteger Mod(BigInteger a, BigInteger p) { BigInteger r = BigInteger.Remainder(a, p); return r.Sign < 0 ? r + p : r; }
		private static BigInteger Inv(BigInteger a, BigInteger p) { return BigInteger.ModPow(Mod(a, p), p - 2, p); }

		private static void AddP(BigInteger x1, BigInteger y1, BigInteger x2, BigInteger y2, BigInteger p, BigInteger a, out BigInteger x3, out BigInteger y3) {
			if (x1.IsZero && y1.IsZero) { x3 = x2; y3 = y2; return; }
			if (x2.IsZero && y2.IsZero) { x3 = x1; y3 = y1; return; }
			BigInteger l;
			if (x1 == x2) {
				if (Mod(y1 + y2, p).IsZero) { x3 = 0; y3 = 0; return; }
				l = Mod((3 * x1 * x1 + a) * Inv(2 * y1, p), p);
			} else {
				l = Mod((y2 - y1) * Inv(x2 - x1, p), p);
			}
			x3 = Mod(l * l - x1 - x2, p);
			y3 = Mod(l * (x1 - x3) - y1, p);
		}

		// k * (x, y)
		public static void _Lti(FieldElement x, FieldElement y, FieldElement prime, FieldElement coefA, FieldElement k, int flags, ref FieldElement rx, ref FieldElement ry) {
			BigInteger p = prime.V, a = coefA.V, qx = 0, qy = 0, px = x.V, py = y.V;
			for (int i = FieldElement.BitLength(k.V) - 1; i >= 0; i--) {
				AddP(qx, qy, qx, qy, p, a, out qx, out qy);
				if (!(k.V >> i).IsEven) AddP(qx, qy, px, py, p, a, out qx, out qy);
			}
			Set(ref rx, qx); Set(ref ry, qy);
		}

		// (x1, y1) + (x2, y2)
		public static void _JLd(FieldElement x1, FieldElement y1, FieldElement x2, FieldElement y2, FieldElement prime, FieldElement coefA, int flags, ref FieldElement rx, ref FieldElement ry) {
			BigInteger x3, y3;
			AddP(x1.V, y1.V, x2.V, y2.V, prime.V, coefA.V, out x3, out y3);
			Set(ref rx, x3); Set(ref ry, y3);
		}

		// ---- GF(2^m) ----
		private static BigInteger MulB(BigInteger a, BigInteger b, BigInteger poly) {
			int m = FieldElement.BitLength(poly) - 1;
			BigInteger r = 0;
			for (int i = FieldElement.BitLength(b) - 1; i >= 0; i--) {
				r <<= 1;
				if (!(r >> m).IsZero) r ^= poly;
				if (!(b >> i).IsEven) r ^= a;
			}
			return r;
		}
		private static BigInteger InvB(BigInteger a, BigInteger poly) {
			// a^(2^m - 2)
			int m = FieldElement.BitLength(poly) - 1;
			BigInteger r = 1, s = a;
			for (int i = 1; i < m; i++) { s = MulB(s, s, poly); r = MulB(r, s, poly); }
			return r;
		}

		private static void AddB(BigInteger x1, BigInteger y1, BigInteger x2, BigInteger y2, BigInteger a, BigInteger poly, out BigInteger x3, out BigInteger y3) {
			if (x1.IsZero && y1.IsZero) { x3 = x2; y3 = y2; return; }
			if (x2.IsZero && y2.IsZero) { x3 = x1; y3 = y1; return; }
			BigInteger l;
			if (x1 == x2) {
				if (y1 != y2 || x1.IsZero) { x3 = 0; y3 = 0; return; }
				l = x1 ^ MulB(y1, InvB(x1, poly), poly);
				x3 = MulB(l, l, poly) ^ l ^ a;
				y3 = MulB(x1, x1, poly) ^ MulB(l ^ 1, x3, poly);
				return;
			}
			l = MulB(y1 ^ y2, InvB(x1 ^ x2, poly), poly);
			x3 = MulB(l, l, poly) ^ l ^ x1 ^ x2 ^ a;
			y3 = MulB(l, x1 ^ x3, poly) ^ x3 ^ y1;
		}

		// k * (x, y)
		public static void _vie(FieldElement x, FieldElement y, FieldElement coefA, FieldElement coefB, FieldElement poly, FieldElement k, int flags, ref FieldElement rx, ref FieldElement ry) {
			BigInteger qx = 0, qy = 0;
			for (int i = FieldElement.BitLength(k.V) - 1; i >= 0; i--) {
				AddB(qx, qy, qx, qy, coefA.V, poly.V, out qx, out qy);
				if (!(k.V >> i).IsEven) AddB(qx, qy, x.V, y.V, coefA.V, poly.V, out qx, out qy);
			}
			Set(ref rx, qx); Set(ref ry, qy);
		}

		// (x1, y1) + (x2, y2)
		public static void _8sD(FieldElement x1, FieldElement y1, FieldElement x2, FieldElement y2, FieldElement coefA, FieldElement poly, int flags, ref FieldElement rx, ref FieldElement ry) {
			BigInteger x3, y3;
			AddB(x1.V, y1.V, x2.V, y2.V, coefA.V, poly.V, out x3, out y3);
			Set(ref rx, x3); Set(ref ry, y3);
		}

		/// <summary>Big-endian bytes of a, left-padded to length.</summary>
		public static byte[] _Cah(FieldElement a, int length) { return FieldElement.ToBytes(a.V, length); }

		private static void Set(ref FieldElement f, BigInteger v) { if (f == null) f = new FieldElement(); f.V = v; }
	}
}
