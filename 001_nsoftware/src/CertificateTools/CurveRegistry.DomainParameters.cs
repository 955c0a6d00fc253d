namespace CertificateTools {
	// The curve table in the first-commit domain types (EcDomainParameters over EllipticCurve/PrimeField/EcPoint).
	internal partial class CurveRegistry {
		/// <summary>Domain parameters of a Weierstrass curve id.</summary>
		public static EcDomainParameters GetDomainParameters(int curveId) {
			CurveDomain d = new CurveParameters { CurveId = curveId }._4NF();
			if (d == null) throw new NativeException(283, "Unsupported ECC curve.");
			EllipticCurve curve = new EllipticCurve(new PrimeField(new BigIntValue(1, d._8PC)), new BigIntValue(1, d._JDF), new BigIntValue(1, d._dzB), null);
			return new EcDomainParameters(curve, new EcPoint(new BigIntValue(1, d._r0G), new BigIntValue(1, d._u5H)), new BigIntValue(1, d._cD), d._gdb);
		}

		/// <summary>Curve id of explicit domain parameters (matched on prime, generator and order).</summary>
		public static int FindCurve(EcDomainParameters domain) {
			for (int id = 0; id < 25; id++) {
				if (id >= 3 && id <= 6) continue;
				EcDomainParameters known = GetDomainParameters(id);
				if (known.GetOrder().Equals(domain.GetOrder()) && known.GetGenerator().Equals(domain.GetGenerator())
					&& known.GetCurve().GetField().Equals(domain.GetCurve().GetField())) return id;
			}
			throw new NativeException(283, "Unsupported ECC curve parameters.");
		}
		public static int _Uei(EcDomainParameters domain) { return FindCurve(domain); }
		public static int FromParameters(EcDomainParameters domain) { return FindCurve(domain); }
		public static int FromDomain(EcDomainParameters domain) { return FindCurve(domain); }

		/// <summary>Magnitude bytes of a big integer, without a sign byte.</summary>
		public static byte[] ToUnsigned(BigIntValue value) {
			byte[] b = value.ToByteArray();
			if (b.Length > 1 && b[0] == 0) { byte[] r = new byte[b.Length - 1]; System.Array.Copy(b, 1, r, 0, r.Length); return r; }
			return b;
		}
	}
}
