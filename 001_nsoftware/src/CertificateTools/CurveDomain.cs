namespace CertificateTools {
	// Domain parameters of a Weierstrass curve as EccAlgorithm reads them: field type (24577 = GF(p),
	// 24578 = GF(2^m)), prime or reduction polynomial, a, b, base point, order, cofactor, flags.
	internal class CurveDomain {
		public const int PrimeField = 24577, BinaryField = 24578;
		public int _FlJ;      // field type
		public byte[] _8PC;   // prime / reduction polynomial
		public byte[] _JDF;   // a
		public byte[] _dzB;   // b
		public byte[] _r0G;   // base point x
		public byte[] _u5H;   // base point y
		public byte[] _cD;    // order
		public int _gdb = 1;  // cofactor
		public int _SgH;      // curve flags

		public CurveDomain() { }

		public CurveDomain(int fieldType, byte[] prime, byte[] a, byte[] b, byte[] gx, byte[] gy, byte[] order, int cofactor) {
			_FlJ = fieldType; _8PC = prime; _JDF = a; _dzB = b; _r0G = gx; _u5H = gy; _cD = order; _gdb = cofactor;
		}

		/// <summary>All parameters present and the field type known.</summary>
		public bool _E8I() {
			return (_FlJ == PrimeField || _FlJ == BinaryField) && Has(_8PC) && Has(_JDF) && Has(_dzB) && Has(_r0G) && Has(_u5H) && Has(_cD);
		}
		private static bool Has(byte[] b) { return b != null && b.Length > 0; }

		/// <summary>Field size in bits (the degree m for a binary field).</summary>
		public int _ucA() { return _FlJ == BinaryField ? _LSe(_8PC) - 1 : _LSe(_8PC); }

		/// <summary>Bit length of a big-endian unsigned value.</summary>
		public static int _LSe(byte[] value) { return FieldElement.BitLength(FieldElement.FromBytes(value, 0, value.Length)); }

		/// <summary>Loads a coordinate/coefficient given as big-endian bytes.</summary>
		public static void _iZA(byte[] value, FieldElement modulus, ref FieldElement dst) {
			if (dst == null) dst = new FieldElement();
			FieldElement._ixF(value, 0, value.Length, dst);
		}
	}
}
